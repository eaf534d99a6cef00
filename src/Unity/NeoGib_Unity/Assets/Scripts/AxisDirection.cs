public enum AxisDirection
{
    Both,
    Positive,
    Negative
}
