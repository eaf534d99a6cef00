public partial class TurretAsteroidBehaviour
{
	public enum AllWeaponSystems
	{
		Cannon,
		Missiles
	}
}
