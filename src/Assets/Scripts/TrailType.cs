public enum TrailType {
    None,
    Smoke,
    Sparkle
}
