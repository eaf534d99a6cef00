public enum WaveType
{
    None,
    Boss
}
