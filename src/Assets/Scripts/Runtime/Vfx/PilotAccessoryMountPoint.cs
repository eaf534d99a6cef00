public enum PilotAccessoryMountPoint
{
}
