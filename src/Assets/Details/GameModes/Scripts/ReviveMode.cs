public enum ReviveMode
{
    TemporaryDeath,
    StageEnd,
    Players,
    NoRevive
}
