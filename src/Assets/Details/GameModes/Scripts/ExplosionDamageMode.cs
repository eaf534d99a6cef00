public enum ExplosionDamageMode
{
}
