public enum Tutorials {
}
