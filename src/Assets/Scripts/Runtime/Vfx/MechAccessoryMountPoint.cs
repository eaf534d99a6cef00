public enum MechAccessoryMountPoint
{
	Head,
	Back,
	Wrists
}
