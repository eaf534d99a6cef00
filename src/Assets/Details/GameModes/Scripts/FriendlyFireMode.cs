public enum FriendlyFireMode
{
    None,
    Enemies,
    Players,
    Both
}
