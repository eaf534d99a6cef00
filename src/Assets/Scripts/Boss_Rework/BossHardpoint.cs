/*
 * Marks a slot on a boss part that can be filled once: either with a pooled boss piece from
 * BossManager, or with a random wing mesh shown on its own renderer. The state field keeps each
 * slot single-use until the object is disabled, which clears the mesh and returns the slot to
 * Empty.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BossHardpoint : MonoBehaviour
{
	public enum State
	{
		Empty,
		Piece,
		Wing
	}

	private MeshFilter meshFilter;
	private Transform myTrans;
	private State state = State.Empty;
	private Renderer myRend;
	public bool isFront;
	public bool isBack;

	void Awake()
	{
		myRend = GetComponent<Renderer>();
		myRend.enabled = false;
		meshFilter = GetComponent<MeshFilter>();
		myTrans = transform;
	}

	void OnDisable()
	{
		meshFilter.mesh = null;
		state = State.Empty;
	}

	/// <summary>
	/// Sets up a boss piece using the integrated pooling system.
	/// </summary>
	public BossPiece SetupAsPiece(float direction = 1)
	{
		// A slot that is already used returns null, so the caller gets no piece.
		if (state != State.Empty)
		{
			return null;
		}

		myRend.enabled = false;
		state = State.Piece;
		return BossManager.Instance.CreateBossPiece(myTrans, direction);
	}

	public void SetupAsDecoration(float direction = 1)
	{
		if (state != State.Empty)
		{
			return;
		}
		
		myRend.enabled = true;
		meshFilter.mesh = BossManager.Instance.GetRandomWingMesh(direction);
		state = State.Wing;
	}
}
