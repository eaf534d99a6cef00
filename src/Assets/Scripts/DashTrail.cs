/*
 * Animates a pooled streak left by a dash, optionally with a flash cone at a given point. Setup
 * stretches the streak between two points, tints its mesh and starts a pulse. Update slides the
 * streak forward and scrolls its texture until the pulse ends, then despawns the object. The
 * mesh's vertex colours are saved in Awake and restored in OnDisable, so each reuse tints from the
 * original colours.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
public class DashTrail : MonoBehaviour {
	private GameObject myObj;
	private Transform myTrans;
	private Transform flashTrans;
	private Renderer myRend;
	private Renderer flashRend;
	private Material myMat;
	private Pulse myPulse;
	private float duration;
	private MeshFilter meshFilter;
	private MeshFilter flashMeshFilter;
	private Color[] originalMeshColours;
	private Vector3 flashScale;
	[SerializeField]
	private AnimationCurve flashCurve;
	[SerializeField]
	private AnimationCurve coneSizeCurve;
	private void Awake() {
		myObj = gameObject;
		myTrans = transform;
		myRend = GetComponent<MeshRenderer>();
		meshFilter = GetComponent<MeshFilter>();
		originalMeshColours = meshFilter.mesh.colors;
		flashTrans = myTrans.GetChild(0);
		flashRend = flashTrans.GetComponent<MeshRenderer>();
		flashMeshFilter = flashTrans.GetComponent<MeshFilter>();
	}
	private void Update() {
		if (myPulse != null) {
			if (myPulse.IsDone) {
				myPulse = null;
				PoolManager.Instance.Despawn(myObj);
			}
			else {
				Vector3 translateVector = Vector3.forward * Time.deltaTime * (1f - myPulse.Value) * 32f;
				myTrans.Translate(translateVector);
				myMat.mainTextureOffset = new Vector2(-myPulse.Value, 0f);
				if (flashRend.enabled) {
					// The cone plays only in the first quarter of the pulse. Multiplying
					// TimeFactor by 4 maps that quarter onto 0–1 for both curves, and the cone's
					// renderer is turned off afterwards.
					if (myPulse.TimeFactor <= 0.25f) {
						float sizeFactor = coneSizeCurve.Evaluate(myPulse.TimeFactor * 4f);
						// Moves the cone back by the same local vector the trail just moved.
						flashTrans.Translate(-translateVector);
						// Depth follows the fourth power of the size factor, so the cone shortens
						// faster than it narrows.
						flashTrans.localScale = new Vector3(flashScale.x * sizeFactor, flashScale.y * sizeFactor, flashScale.z * Mathf.Pow(sizeFactor, 4f));
						Utility.ColourizeMesh(ref flashMeshFilter, Color.Lerp(Color.black, Color.white, Curves.Instance.steepFalloffCurve.Evaluate(myPulse.TimeFactor * 4f)));
					}
					else flashRend.enabled = false;
				}
			}
		}
	}
	private void OnDisable() {
		meshFilter.mesh.colors = originalMeshColours;
	}
	public void Setup(Vector3 startPosition, Vector3 endPosition, Vector3 direction, Color flashColour, float flashWidth, float flashDuration) {
		myMat = myRend.material;
		duration = flashDuration;
		Utility.TintMesh(ref meshFilter, flashColour);
		myTrans.position = endPosition;
		myTrans.forward = direction;
		myTrans.localScale = new Vector3(1f, flashWidth, Vector3.Distance(startPosition, endPosition));
		flashRend.enabled = false;
		myPulse = new Pulse(duration, flashCurve, false);
	}
	public void Setup(Vector3 startPosition, Vector3 endPosition, Vector3 direction, Color flashColour, float flashWidth, float flashDuration, Vector3 flashPosition) {
		// The base overload disables the cone renderer, so it must run before the cone is enabled
		// here.
		Setup(startPosition, endPosition, direction, flashColour, flashWidth, flashDuration);
		flashRend.enabled = true;
		flashTrans.position = flashPosition;
		// Divides out the parent's Y and Z scale so the cone keeps a 12-unit size. For width 0.5
		// and distance 10, flashScale is (12, 24, 1.2), which under the parent's (1, 0.5, 10)
		// gives 12 on each axis.
		flashScale = new Vector3(1f, 1f / flashWidth, 1f / Vector3.Distance(startPosition, endPosition)) * 12f;
		flashTrans.localScale = flashScale;
	}
}
