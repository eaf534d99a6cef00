using UnityEngine;

public class WaterMask : MonoBehaviour {

    Renderer myRend;

	// Use this for initialization
	protected void Awake () {
        myRend = GetComponent<Renderer>();
        myRend.enabled = true;
        // Set on this renderer's material instance; WaterSplash gives its particles 20200.
        myRend.material.renderQueue = 20000;
	}
}
