/*
 * Loads scene index 1 asynchronously when no GameManager instance exists yet.
 */
using UnityEngine;

public class LoadBootstrapperFirst : MonoBehaviour
{
	private void Awake()
	{
		if (GameManager.Instance == null)
			Application.LoadLevelAsync(1);
	}
}
