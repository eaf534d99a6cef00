/*
 * Adds a coroutine form of Animation.Play that runs a callback when the clip ends, with the option
 * of ignoring Time.timeScale.
 */
using System;
using System.Collections;
using UnityEngine;

public static class AnimationExtensions
{
	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, Action onComplete)
	{
		// Without time scale, the clip is stepped by hand from real-time deltas: normalizedTime
		// comes from the accumulated seconds, and Sample applies the pose each frame, so the clip
		// still moves when timeScale is 0. A looping clip restarts its count from zero and never
		// reaches onComplete.
		if (!useTimeScale)
		{
			//Use unscaledTimeScale
			AnimationState _currState = animation[clipName];
			bool isPlaying = true;
			float _progressTime = 0.0f;
			float _timeAtLastFrame = 0.0f;
			float _timeAtCurrentFrame = 0.0f;
			float deltaTime = 0.0f;
			
			animation.Play(clipName);
			_timeAtLastFrame = Time.realtimeSinceStartup;
			while (isPlaying)
			{
				_timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = _timeAtCurrentFrame - _timeAtLastFrame;
				_timeAtLastFrame = _timeAtCurrentFrame;
				
				_progressTime += deltaTime;
				_currState.normalizedTime = _progressTime / _currState.length;
				animation.Sample();
				
				if (_progressTime >= _currState.length)
				{
					if (_currState.wrapMode != WrapMode.Loop)
					{
						isPlaying = false;
					}
					else
					{
						_progressTime = 0.0f;
					}
				}
				yield return new WaitForEndOfFrame();
			}
			yield return null;
			
			if (onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			animation.Play(clipName);
			// WaitForSeconds uses scaled time, so slow motion delays the callback.
			yield return new WaitForSeconds(animation.GetClip(clipName).length);
			yield return new WaitForEndOfFrame();

			if (onComplete != null)
			{
				onComplete();
			}
		}
	}
}
