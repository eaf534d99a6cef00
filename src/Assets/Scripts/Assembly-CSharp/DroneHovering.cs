/*
 * Makes an object trail its parent with smoothing while bobbing on a small sine path, keeping the
 * offset from the parent that was measured in Awake.
 */
using UnityEngine;

public class DroneHovering : MonoBehaviour
{
    public Renderer glowRenderer;

    private Transform myTrans;
    private Transform parentTrans;
    private Vector3 anchorPosition;

    private Vector3 offset;

    void Awake()
    {
        myTrans = transform;

        parentTrans = myTrans.parent;

        offset = myTrans.position - parentTrans.position;

        anchorPosition = parentTrans.position;
    }

    void Update()
    {
        // Each frame moves a quarter of the way toward the parent's position plus the offset, so
        // the object lags behind quick parent moves.
        anchorPosition = Vector3.Slerp(anchorPosition, parentTrans.position + offset, 0.25f);

        // The bob is scaled per axis: vertical motion is twice the x motion and four times the z
        // motion.
        myTrans.position = anchorPosition + (new Vector3(0.125f, 0.25f, 0.0625f) * Utility.TimeSine(3f, 0f));

        glowRenderer.material.SetColor("_TintColor", Color.green);
    }
}
