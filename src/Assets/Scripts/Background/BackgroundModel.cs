/*
 * Scrolls a model left at a fixed speed and moves it back past the right screen edge once it
 * leaves view, so it loops.
 */
using UnityEngine;

public class BackgroundModel : MonoBehaviour
{
	public float speed;

	private Transform myTrans;

	private Renderer myRend;
	private bool isActive;

	private void Awake()
	{
		myTrans = transform;
		myRend = GetComponent<Renderer>();
	}

	private void Update()
	{
		if (speed != 0.0f)
		{
			myTrans.Translate(-Vector3.right * speed * Time.deltaTime);
		}
	}

	private void OnBecameVisible()
	{
		// isActive is only set after the first time the model is seen, so a model that starts off
		// screen is not moved by an early invisibility event.
		if (!isActive)
		{
			isActive = true;
		}
	}

	private void OnBecameInvisible()
	{
		if (isActive && myTrans.gameObject.activeSelf && Camera.main != null)
		{
			myTrans.position = Utility.MovePositionJustOutsideScreenRightBorder(myTrans, myRend);
		}
	}
}
