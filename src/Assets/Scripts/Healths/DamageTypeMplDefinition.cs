[System.Serializable]
public class DamageTypeMplDefinition
{
	public DamageType damageType;
	public float multiplier = 1f;
}
