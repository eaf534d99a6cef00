/*
 * Turns the reflection camera on while the Loadout menu is shown, and lets callers toggle each
 * player's MirrorCamera by index.
 */
using UnityEngine;

public class MenuReflectionManager : MonoBehaviour
{
	[SerializeField]
	private Camera reflectionCamera;

	[SerializeField]
	private Camera[] playerCameras;

	private MirrorCamera[] mirrorCameraScripts;

	private void Awake()
	{
		// mirrorCameraScripts lines up with playerCameras, so an index valid for one is valid for
		// the other.
		mirrorCameraScripts = new MirrorCamera[playerCameras.Length];
		for (int i = 0; i < playerCameras.Length; i++)
		{
			mirrorCameraScripts[i] = playerCameras[i].GetComponent<MirrorCamera>();
		}
	}

	private void OnDisable()
	{
		NewMenuManager.MenuChanged -= HandleMenuChanged;
	}

	private void OnEnable()
	{
		NewMenuManager.MenuChanged += HandleMenuChanged;
	}

	private void HandleMenuChanged(NewMenuManager.Menu from, NewMenuManager.Menu to)
	{
		// Only changes into or out of Loadout affect the camera; other menu changes leave it as it
		// is.
		if (to == NewMenuManager.Menu.Loadout)
		{
			reflectionCamera.enabled = true;
		}
		else if (from == NewMenuManager.Menu.Loadout)
		{
			reflectionCamera.enabled = false;
		}
	}

	public void SetReflectionState(bool state, int cameraIndex)
	{
		mirrorCameraScripts[cameraIndex].enabled = state;
	}
}
