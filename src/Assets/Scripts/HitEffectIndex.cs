// Indices into VisualManager's mobileVFXs and directionalVFXs.
public static class HitEffectIndex {
    public const int Gunfire = 0;
    public const int OnHit = 1;
    public const int Fire = 3;
    public const int LightBlast = (int)VisualManager.DirectionalVFXType.OverlayGlow;
    public const int Mining = (int)VisualManager.DirectionalVFXType.HitSparks;
}
