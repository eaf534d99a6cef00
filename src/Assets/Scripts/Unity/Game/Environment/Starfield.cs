/*
 * Scrolls a starfield texture sideways, with tint and speed scaled down by the layer's depth.
 */
using UnityEngine;

public class Starfield : MonoBehaviour
{
	private Material myMat;
	private Transform myTrans;
	private float speed = 96f;
	private float startDistance = 8f;
	private float distance = 16f;
	
	void Awake()
	{
		myMat = GetComponent<Renderer>().material;
		myTrans = transform;
	}
	
	void Start()
	{
		myMat.mainTextureOffset = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f));
		// The depth factor is 1 at z = 8 and 0 at z = 24, so z = 16 halves the tint.
		myMat.SetColor ("_TintColor", myMat.GetColor ("_TintColor") * (1f - (myTrans.position.z - startDistance) / distance));
		// Half the base speed is kept and the other half is scaled by the depth factor; z = 16
		// gives 48 + 24 = 72.
		speed = speed * 0.5f + speed * 0.5f * (1f - (myTrans.position.z - startDistance) / distance);
		
		// A random sign on the y scale flips the texture vertically on about half the layers.
		myMat.mainTextureScale = new Vector2(myMat.mainTextureScale.x, Mathf.Sign(Random.Range(-1f, 1f)) * myMat.mainTextureScale.y);
	}
	
	void Update()
	{
		myMat.mainTextureOffset += Vector2.right * 0.01f * speed * Time.deltaTime;
	}
}
