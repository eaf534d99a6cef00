using UnityEngine;

/// <summary>
/// Scrolls its renderer's main texture sideways by xSpeed per second.
/// </summary>
public class UVScroll : MonoBehaviour
{
	public float xSpeed;

	Renderer myRend;
	Vector2 offset;

	void Awake()
	{
		myRend = GetComponent<Renderer>();
	}

	void Update()
	{
		offset.x += xSpeed * Time.deltaTime;
		myRend.material.mainTextureOffset = offset;
	}

	public void SetXSpeed(float speed)
	{
		xSpeed = speed;
	}

	public void StartAnimation()
	{
		offset = Vector2.zero;
		myRend.material.mainTextureOffset = offset;
	}
}
