/*
 * Base for animation components; it caches its Transform lazily and plays named sounds at that
 * position.
 */
using UnityEngine;

public abstract class AnimationManager : MonoBehaviour
{
	private Transform privateTrans;
	public Transform myTrans
	{
		get
		{
			if (privateTrans == null)
			{
				privateTrans = transform;
			}
			return privateTrans;
		}
	}

	public void PlaySound(string soundbankName)
	{
		Utility.PlaySoundAt(soundbankName, myTrans.position);
	}
}
