/*
 * Stores a core's hardpoint count and a health multiplier that Setup raises by 0.05 per piece.
 */
using UnityEngine;

public class BossCore : MonoBehaviour
{
	[Header("Manually input the number of hardpoints on this core here.")]
	public int hardpointCount;
	public float healthMultiplier = 1;

	public void Setup(int pieceCount)
	{
		healthMultiplier += 0.05f * pieceCount;
	}
}
