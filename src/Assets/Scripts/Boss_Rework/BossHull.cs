/*
 * Emits a coloured muzzle-flash burst on request. On Setup, it asks BossManager to spawn one
 * random quadrant under this hull for each of the four positions.
 */
using UnityEngine;

public class BossHull : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem muzzleFlash;
	private Transform myTrans;

	void Awake()
	{
		myTrans = transform;
	}

	public void DoMuzzleFlash(Vector3 position, Vector3 direction, Color colour, float scale = 1)
	{
		if (muzzleFlash != null)
		{
			// With scale clamped to 1..2, the size runs from 6 to 12 and the lifetime from 0.2 to
			// 0.4 seconds.
			float clampedScale = Mathf.Clamp(scale, 1, 2);
			muzzleFlash.Emit(position, direction * 3, 6 * clampedScale, 0.2f * clampedScale, colour);
		}
	}

	public void Setup()
	{
		BossManager.Instance.SetupBossPiece(BossPosition.FrontUpper, myTrans);
		BossManager.Instance.SetupBossPiece(BossPosition.RearUpper, myTrans);
		BossManager.Instance.SetupBossPiece(BossPosition.FrontLower, myTrans);
		BossManager.Instance.SetupBossPiece(BossPosition.RearLower, myTrans);
	}
}
