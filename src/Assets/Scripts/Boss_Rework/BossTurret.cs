using UnityEngine;

public class BossTurret : MonoBehaviour
{
	public void Setup()
	{
		foreach (BossWeaponMount mount in GetComponentsInChildren<BossWeaponMount>())
		{
			mount.Initialize();
		}
	}
}
