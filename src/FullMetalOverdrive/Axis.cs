public enum Axis
{
	X,
	Y,
	Z
}
