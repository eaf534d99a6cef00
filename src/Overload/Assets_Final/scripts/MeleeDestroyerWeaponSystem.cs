/// <summary>
/// The weapon system an EnemyMeleeDestroyer fires while a player is in its zone.
/// </summary>
public class MeleeDestroyerWeaponSystem : WeaponSystem
{
}
