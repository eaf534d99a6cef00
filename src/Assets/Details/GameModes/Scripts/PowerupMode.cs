public enum PowerupMode
{
    Stack,
    ReplaceCurrent,
    DisableAttraction
}
