public class RoundStats {
    public enum ScoreOrigin {
        Death,
        ReviveTap
    }
}
