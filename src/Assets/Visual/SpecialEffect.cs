using UnityEngine;

/// <summary>
/// A full-screen super effect; State runs from 0 (off) to 1 (full).
/// </summary>
public class SpecialEffect : MonoBehaviour
{
	private float state;

	public float State
	{
		get { return state; }
		set
		{
			state = value;
			foreach (Renderer rend in GetComponentsInChildren<Renderer>())
			{
				rend.enabled = state > 0f;
			}
		}
	}
}
