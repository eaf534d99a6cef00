public partial class SporeHostBehaviour
{
	public enum AllWeaponSystems
	{
		Main,
		SpinRocket
	}
}
