public enum Scene {
    Bootstrapper = 1,
    Menu = 2,
    InGame,
    Credits,
    Challenge
}
