/*
 * Plays a pooled melee arc. Setup copies the parent's scale and rotation, tints the material, and
 * starts scale and texture-offset pulses of equal duration. Update grows the arc and scrolls its
 * texture until the scale pulse ends, then hides the arc and despawns it.
 */
using UnityEngine;

[RequireComponent(typeof(PoolObject))]
public class MeleeArc : MonoBehaviour
{
	[SerializeField]
	private AnimationCurve scaleCurve;

	[SerializeField]
	private AnimationCurve colourCurve;

	private GameObject myObj;

	private Transform myTrans;

	private Renderer myRend;

	private Material myMat;

	private Pulse scalePulse;

	private Pulse colourPulse;

	private float dir;

	private Vector3 scale;

	private bool isChild;

	private Color colour;

	private void Awake()
	{
		myObj = base.gameObject;
		myRend = GetComponent<MeshRenderer>();
		myMat = myRend.material;
		myTrans = base.transform;
	}

	private void Update()
	{
		if (scalePulse != null)
		{
			// When parented, localScale is already relative to the parent, so the arc pulses
			// around a unit scale instead of the copied one.
			if (isChild)
			{
				myTrans.localScale = Vector3.one * (1f + scalePulse.Value);
			}
			else
			{
				myTrans.localScale = scale * (1f + scalePulse.Value);
			}
			// Setup creates colourPulse alongside scalePulse, so it is set whenever this branch
			// runs.
			myMat.mainTextureOffset = new Vector2(colourPulse.Value, 0f);
			if (scalePulse.IsDone)
			{
				myRend.enabled = false;
				scalePulse = null;
				Singleton<PoolManager>.Instance.Despawn(myObj, false);
			}
		}
	}

	public void Setup(float duration, Transform parent, Color colour, bool setParent = false)
	{
		scale = parent.localScale;
		myTrans.localRotation = parent.rotation;
		myTrans.localScale = scale;
		this.colour = colour;
		if (setParent)
		{
			isChild = true;
			myTrans.parent = parent;
		}
		else
		{
			isChild = false;
		}
		myMat.SetColor("_TintColor", colour);
		myRend.enabled = true;
		scalePulse = new Pulse(duration, scaleCurve);
		colourPulse = new Pulse(duration, colourCurve);
	}
}
