/*
 * Pulls every rigidbody whose collider is inside this object's trigger toward this object's
 * position on each physics step. Bodies are tracked in a list that gains an entry on trigger enter
 * and loses it on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Attractor : MonoBehaviour
{
	[SerializeField]
	private float strength;
	private Transform myTrans;
	private List<Rigidbody2D> objects = new List<Rigidbody2D>();

	void Start()
	{
		myTrans = transform;
	}
	
	void FixedUpdate()
	{
		foreach (Rigidbody2D body in objects)
		{
			body.AddForce((body.transform.position - myTrans.position).normalized * -strength * Time.fixedDeltaTime);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		objects.Add(other.attachedRigidbody);
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		objects.Remove(other.attachedRigidbody);
	}
}
