/*
 * Each LateUpdate, faces the object along lookPosition, used as a direction offset rather than a
 * world point.
 */
using UnityEngine;

public class LookAtWorldPosition : MonoBehaviour
{
    public Vector3 lookPosition;

    private Transform myTrans;

    private void Awake()
    {
        myTrans = transform;
    }

	private void LateUpdate ()
    {
        myTrans.LookAt(myTrans.position + lookPosition);
    }
}
