public class WeaponAudioData
{
    // The sounds a weapon has; Weapon keeps a sound bank name for each.
    public enum WeaponSoundType
    {
        FiringLoop,
        StartFiring,
        StopFiring,
        ProjectileLoop,
        Hit,
        AoE
    }
}
