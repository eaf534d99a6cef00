public enum CollectibleType
{
    Booster,
    SuperWeaponCharge,
    HealthCharge,
    FullHealth
}
