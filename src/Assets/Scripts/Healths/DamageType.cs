public enum DamageType
{
	General,
	Healing,
	Melee,
	Impact,
	AoE,
	SpecialAbility
}
