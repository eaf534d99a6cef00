/*
 * Spins the missile model about its up axis at 180 degrees per second; Setup restores the
 * rotations saved in Awake so each use starts from the same pose.
 */
using UnityEngine;

public class MissileVisual : MonoBehaviour
{
	[SerializeField]
	private Transform myModel;

	private Transform myTrans;

	private Quaternion modelRot;

	private void Awake()
	{
		myTrans = base.transform;
		modelRot = myModel.localRotation;
	}

	public void Setup()
	{
		myTrans.localRotation = Quaternion.identity;
		myModel.localRotation = modelRot;
	}

	private void Update()
	{
		myModel.Rotate(Vector3.up, 180f * Time.deltaTime);
	}
}
