public enum GameMode {
    None = 0,
    Gauntlet = 0,
    Campaign,
    Challenge,
    Hardcore,
    Online
}
