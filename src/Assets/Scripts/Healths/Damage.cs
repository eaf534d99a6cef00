using UnityEngine;

/// <summary>
/// One hit: how much, from whom, of what kind, where. A value type, so every target gets its own copy.
/// </summary>
public struct Damage
{
	private float amount;
	private PlayerType origin;
	private Vector3 position;
	private Vector3 direction;
	private Color colour;
	private float inflictedAmount;

	public DamageType Type;
	public bool IsCrit;
	public bool ShowDamageNumber;
	public float ShieldMultiplier;
	public float ArmorMultiplier;

	public Damage(float amount, PlayerType origin, DamageType type, bool isCrit, Vector3 position)
	{
		this.amount = amount;
		this.origin = origin;
		this.position = position;
		direction = Vector3.zero;
		colour = Color.white;
		inflictedAmount = 0f;
		Type = type;
		IsCrit = isCrit;
		ShowDamageNumber = true;
		ShieldMultiplier = 1f;
		ArmorMultiplier = 1f;
	}

	public Damage(float amount, PlayerType origin) : this(amount, origin, DamageType.General, false, Vector3.zero)
	{
	}

	public Damage(float amount, PlayerType origin, DamageType type, bool isCrit, float shieldMultiplier, float armorMultiplier) : this(amount, origin, type, isCrit, Vector3.zero)
	{
		ShieldMultiplier = shieldMultiplier;
		ArmorMultiplier = armorMultiplier;
	}

	public Damage(Damage damage, Vector3 position)
	{
		this = damage;
		this.position = position;
	}

	public float Amount { get { return amount; } }
	public PlayerType Origin { get { return origin; } }
	public Vector3 Position { get { return position; } }
	public Vector3 Direction { get { return direction; } }
	public Color Colour { get { return colour; } }
	public float InflictedAmount { get { return inflictedAmount; } }
	public bool IsPlayerDamage { get { return origin != PlayerType.Enemy; } }

	/// <summary>
	/// The layers this damage can hit, as a bullet of its origin would.
	/// </summary>
	public int BitMask {
		get { return Utility.GetBulletLayerMask(LayerMask.NameToLayer(IsPlayerDamage ? "PlayerBullets" : "EnemyBullets")); }
	}

	public void Multiply(float multiplier)
	{
		amount *= multiplier;
	}

	public void SetOrigin(PlayerType origin)
	{
		this.origin = origin;
	}

	public void SetPosition(Vector3 position)
	{
		this.position = position;
	}

	public void SetDirection(Vector3 direction)
	{
		this.direction = direction;
	}

	public void SetColour(Color colour)
	{
		this.colour = colour;
	}

	public void SetInflictedAmount(float amount)
	{
		inflictedAmount = amount;
	}

	/// <summary>
	/// Melee and impact hits have no projectile to sound them, so the damage does.
	/// </summary>
	public void PlayDamageSound()
	{
		if (Type == DamageType.Melee || Type == DamageType.Impact) {
			Utility.PlaySoundAt("hit", position);
		}
	}
}
