public partial class ScrapperBehaviour
{
	public enum AllWeaponSystems
	{
		Main,
		Backward,
		Swing,
		Magnet
	}
}
