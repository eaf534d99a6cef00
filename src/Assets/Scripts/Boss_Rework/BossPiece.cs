using UnityEngine;

public class BossPiece : MonoBehaviour
{
	public void Setup()
	{
		foreach (BossDecoration decoration in GetComponentsInChildren<BossDecoration>())
		{
			decoration.Setup();
		}
	}
}
