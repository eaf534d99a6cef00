/*
 * Scrolls a material's texture in one of four screen directions at a fixed speed, optionally
 * starting from a random offset.
 */
using UnityEngine;

public class OrthoBackground : MonoBehaviour
{

	public enum ScrollDirection
	{
		Up,
		Down,
		Left,
		Right
	}

	private Material myMat;

	public bool randomizeStartOffset;

	public ScrollDirection scrollDirection = ScrollDirection.Right;
	public float scrollSpeed = 1.0f;

	private Vector2 direction = Vector2.zero;

	private void Awake()
	{
		myMat = GetComponent<Renderer>().material;

		if (randomizeStartOffset)
		{
			// The Vector3 is converted to Vector2, so only the two random components are used.
			myMat.mainTextureOffset = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		}
	}

	private void Start()
	{
		// Only the x tiling scales the speed, even for vertical scrolling.
		scrollSpeed *= myMat.mainTextureScale.x;
		DefineScrollDirection();
	}

	private void DefineScrollDirection()
	{
		// Each direction is the opposite of the offset change, because raising the offset moves
		// the image the other way. Up therefore uses -Vector2.up.
		switch (scrollDirection)
		{
			case ScrollDirection.Up:
				{
					direction = -Vector2.up;
					break;
				}
			case ScrollDirection.Down:
				{
					direction = Vector2.up;
					break;
				}
			case ScrollDirection.Left:
				{
					direction = Vector2.right;
					break;
				}
			case ScrollDirection.Right:
				{
					direction = -Vector2.right;
					break;
				}
		}
	}

	private void Update()
	{
		myMat.mainTextureOffset += direction * scrollSpeed * 0.1f * Time.deltaTime;
	}
}
