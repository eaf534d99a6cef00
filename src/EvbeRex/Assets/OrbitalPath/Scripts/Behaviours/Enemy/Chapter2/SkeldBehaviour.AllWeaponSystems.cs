public partial class SkeldBehaviour
{
	public enum AllWeaponSystems
	{
		Main,
		Spin,
		PlasmaMissile,
		FanCannon
	}
}
