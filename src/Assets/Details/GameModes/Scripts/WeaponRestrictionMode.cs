public enum WeaponRestrictionMode
{
    AllAvailable,
    PrimaryAndSecondary,
    PrimaryAndMelee,
    SecondaryAndMelee,
    PrimaryOnly,
    SecondaryOnly,
    MeleeOnly
}
