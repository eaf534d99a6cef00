public enum DialogueCharacter
{
}
