using UnityEngine;

public class BossTurretPoint : MonoBehaviour
{
	public bool isFilled;

	void OnDisable()
	{
		isFilled = false;
	}
}
