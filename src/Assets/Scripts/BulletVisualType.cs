public enum BulletVisualType {
    None,
    Teardrop,
    Chaingun,
    Pellet,
    Flare,
    Grenade,
    Missile,
    Rocket,
    Torpedo,
    Needle
}
