using UnityEngine;

public class BostonMenuAtmoManager : Singleton<BostonMenuAtmoManager> {
	public Color AmbientColorInLoadout;
}
