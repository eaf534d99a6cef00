/*
 * Water splash that follows one linked transform. While the target is within maxDistance above the
 * splash height, it plays particles and a 3D sound that follows the splash, with emission rising
 * as the target gets closer. It stops when the target is too far away or its object is inactive.
 * Setup must run before Start, which reads the linked transform.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WaterSplash : MonoBehaviour {


    [SerializeField]
    private ParticleSystem mainSplash;
    [SerializeField]
    private float splashAmount = 32f;
    private float maxDistance = 4f;
    private Transform linkedTransform;
    private GameObject linkedObject;
    private Transform myTrans;
    private Vector3 offSet;
    private PlaySoundResult mySound;




	// Use this for initialization
	void Awake () {
        myTrans = transform;
        ((ParticleSystem)mainSplash).GetComponent<Renderer>().material.renderQueue = 20200; // Render queue on the particle material
	}
	
    void Start()
    {
        offSet = myTrans.position - linkedTransform.position;
        // The x component is zeroed, so the splash later sits exactly at the target's x.
        offSet = new Vector3(0, offSet.y, offSet.z);
    }

	// Update is called once per frame
	void Update () {
	
        // Case for already configured instances
        if (linkedTransform != null && linkedObject.activeSelf)
        {
            // Height of the target above the splash; it is negative when the target is below,
            // which still counts as in range.
            float distance = linkedTransform.position.y - myTrans.position.y;
            // In range, emission is splashAmount × (2 − distance/maxDistance), e.g. 32 at distance
            // 4 and 64 at distance 0 or below, since Max clamps negative distances.
            if (distance <= maxDistance)
            {
                // Play particle if necessary
                if (!mainSplash.isPlaying)
                {
                    // Plays only on the first in-range frame after a stop, so the sound and
                    // particles start once per approach.
                    mainSplash.Play();
                    Utility.PlaySoundAt("water_splash", myTrans.position);
                    mySound = MasterAudio.PlaySound3DFollowTransform("Water Scoot", myTrans);
                }
                // Control particle number
                mainSplash.emissionRate = splashAmount + ((1f - (Mathf.Max(distance, 0f) / maxDistance)) * splashAmount);
            }
            else
            { // Distance too high
                Disable();
            }

            // Adjust position
            if (distance <= maxDistance)
            {
                // z is forced to 0 and y is left as it is; only x follows the target.
                myTrans.position = new Vector3(linkedTransform.position.x + offSet.x, myTrans.position.y, 0f);
            }
        }

        // Case for instances that need to be recycled
        if (!linkedObject.activeSelf)
        {
            // An inactive target stops the splash; it starts again if the target returns within
            // range.
            Disable();
        }
	}


    void Disable()
    {
        // Stops only if the particles are playing, so repeated calls are harmless and the sound
        // stops together with the particles.
        if (mainSplash.isPlaying)
        {
            mainSplash.Stop();
            if (mySound != null)
            {
                mySound.ActingVariation.Stop(false);
            }
        }
    }


	public void Setup(Transform linkedTrans)
	{
        linkedTransform = linkedTrans;
        linkedObject = linkedTrans.gameObject;
	}
}
