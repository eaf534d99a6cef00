/*
 * Fills the view with a nebula mesh whose texture gets a random offset and mirroring, then scrolls
 * sideways at a speed based on depth.
 */
using UnityEngine;

public class Nebula : MonoBehaviour
{
	[SerializeField]
	private float scale = 1.0f;

	private Transform myTrans;
	private Mesh myMesh;
	private Material myMat;
	private float mfScrollSpeed;

	private void Awake()
	{
		myTrans = transform;
		myMat = GetComponent<Renderer>().material;
		// With z = 8 the speed is 0.5, and with z = -8 it is 0, so nearer layers scroll slower.
		mfScrollSpeed = (myTrans.localPosition.z + 8) / 32.0f;

		// The fixed order of -15000 keeps the nebula behind ordinary sprites.
		GetComponent<Renderer>().sortingOrder = -15000;
	}

	private void Start()
	{
		Utility.ScaleMeshToFillView(myTrans, scale);

		// The random offset spans up to one texture scale in each direction.
		myMat.mainTextureOffset = new Vector2(Random.Range(-1.0f, 1.0f) * myMat.mainTextureScale.x, Random.Range(-1.0f, 1.0f) * myMat.mainTextureScale.y);
		myMat.mainTextureScale = new Vector2(Mathf.Sign(Random.Range(-1.0f, 1.0f)) * myMat.mainTextureScale.x, Mathf.Sign(Random.Range(-1.0f, 1.0f)) * myMat.mainTextureScale.y);

		// Multiplying by the signed x scale makes the on-screen scroll speed independent of the
		// tiling and keeps mirrored textures moving the same way.
		mfScrollSpeed *= myMat.mainTextureScale.x;
	}

	private void Update()
	{
		myMat.mainTextureOffset += Vector2.right * mfScrollSpeed * 0.1f * Time.deltaTime;
	}
}
