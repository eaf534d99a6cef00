public enum DialogueEmotion
{
}
