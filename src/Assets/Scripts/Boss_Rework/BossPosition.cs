public enum BossPosition
{
	FrontUpper,
	RearUpper,
	FrontLower,
	RearLower
}
