/*
 * Animates one piece on a looping track. Progress advances by speed per second and wraps at 1.
 * Each cycle slides the piece down from trackLength to -trackLength, turns its child anchor 180°
 * at the bottom, slides it back up and turns it back at the top, while the anchor also gets a
 * piston offset from pistonCurve five times per cycle.
 */
using System;
using UnityEngine;

public class ScrapBossTrackPiece : MonoBehaviour 
{
    [SerializeField] private float trackLength;
    [SerializeField, Range(0f, 1f)] private float progress;

    private Transform rotationAnchor;

    [SerializeField] private AnimationCurve pistonCurve;

    private void Awake ()
    {
        rotationAnchor = transform.GetChild(0);
    }

    [SerializeField] private float speed = 0.1f;

    private void Update ()
    {
        progress += Time.deltaTime * speed;
        
        // A loop rather than a single subtraction keeps progress in [0, 1) even if one frame's
        // step passes 1 more than once.
        while (progress >= 1f)
        {
            progress -= 1f;
        }

        float segmentProgress;

        // The cycle is 30% down, 20% turn, 30% up, 20% turn; e.g. progress 0.4 is halfway through
        // the bottom turn, at -90°.
        if (progress <= 0.3f)
        {
            segmentProgress = progress / 0.3f;
            transform.localPosition = Vector3.up * Mathf.Lerp(trackLength, -trackLength, segmentProgress);
            rotationAnchor.localEulerAngles = Vector3.zero;
        }
        else if (progress <= 0.5f)
        {
            segmentProgress = (progress - 0.3f) / 0.2f;
            //rotate bottom
            transform.localPosition = Vector3.up * -trackLength;
            rotationAnchor.localEulerAngles = Vector3.forward * segmentProgress * -180f;
        }
        else if (progress <= 0.8f)
        {
            segmentProgress = (progress - 0.5f) / 0.3f;
            transform.localPosition = Vector3.up * Mathf.Lerp(-trackLength, trackLength, segmentProgress);
            rotationAnchor.localEulerAngles = Vector3.forward * 180f;
        }
        else if (progress <= 1f)
        {
            segmentProgress = (progress - 0.8f) / 0.2f;
            //rotate top
            transform.localPosition = Vector3.up * trackLength;
            rotationAnchor.localEulerAngles = Vector3.forward * (1f - segmentProgress) * 180f;
        }


        // progress × 5 % 1 repeats the curve every 0.2 of progress; e.g. 0.46 → 2.3 → 0.3.
        rotationAnchor.localPosition = Vector3.right * pistonCurve.Evaluate(((progress * 5f) % 1f));
    }
}
