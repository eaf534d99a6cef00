// Stand-in for UnityStandardAssets.ImageEffects (Unity's standard camera effects, not available here): components that are only switched on and off; they draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour { }

	public class SunShafts : MonoBehaviour { }
}
