/*
 * Animates a sun surface across four texture layers. Each layer gets a random start offset, then
 * scrolls at its own slow rate, and two layers also pulse in scale. Each frame the object turns so
 * its forward points away from the main camera.
 */
using UnityEngine;

public class UnstableSun : MonoBehaviour
{
	private Material myMat;
	private Transform myTrans;
	private Transform mainCam;
	
	void Awake ()
	{
		myMat = GetComponent<Renderer>().material;
		
		RandomizeTexture("_MainTex");
		RandomizeTexture("_SecondaryTex");
		RandomizeTexture("_DetailTexA");
		RandomizeTexture("_DetailTexB");
		
		myTrans = transform;
		// Camera.main is read once, so later camera changes are not followed.
		mainCam = Camera.main.transform;
	}
	
	void Update ()
	{
		ScrollTexture("_MainTex", new Vector2(2f, 0.5f) * Time.deltaTime / 512f);
		ScrollTexture("_SecondaryTex", new Vector2(0.6f, 1f) * Time.deltaTime / 256f);
		ScrollTexture("_DetailTexA", new Vector2(1.5f, 0.8f) * Time.deltaTime / 600f);
		ScrollTexture("_DetailTexB", new Vector2(0.7f, 1.2f) * Time.deltaTime / 800f);
		
		ScaleTexture("_MainTex", 1f + (Utility.TimeSine(9f) / 128f));
		// A scale near -2 mirrors the secondary layer and tiles it about twice.
		ScaleTexture("_SecondaryTex", -2f + (Utility.TimeSine(13f) / 128f));
		
		// Forward is set to the camera-to-sun vector, so the object faces along the line away from
		// the camera.
		myTrans.forward = myTrans.position - mainCam.position;
	}
	
	void RandomizeTexture(string texName)
	{
		myMat.SetTextureOffset(texName, new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)));
	}
	
	void ScrollTexture(string texName, Vector2 scroll)
	{
		// Offsets accumulate, so each call adds to the offset the previous frames built up.
		myMat.SetTextureOffset(texName, myMat.GetTextureOffset(texName) + scroll);
	}
	
	void ScaleTexture(string texName, float scale)
	{
		myMat.SetTextureScale(texName, Vector2.one * scale);
	}
}
