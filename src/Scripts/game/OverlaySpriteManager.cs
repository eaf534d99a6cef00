/*
 * Shows one sprite across all the overlay images and, when given a speed, scrolls them
 * horizontally as an endless strip. SetSprite sets the sprite, visibility and starting layout.
 * Update then moves each rect by speed per second and wraps it by twice its width once it leaves a
 * band of plus or minus its width. The layout code indexes rects 0 and 1, so at least two images
 * are needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlaySpriteManager : Singleton<OverlaySpriteManager>
{
	[SerializeField] private Image[] images;
	
	private float scrollSpeed;
	private RectTransform[] rects;
	
	private void Awake()
	{
		rects = new RectTransform[images.Length];
		for (int i = 0; i < rects.Length; i++)
			rects[i] = images[i].rectTransform;
	}
	
	private void Update()
	{
		if (scrollSpeed != 0f)
			foreach (RectTransform rect in rects)
			{
				rect.localPosition += Vector3.right * scrollSpeed * Time.deltaTime;
				if (scrollSpeed < 0f)
				{
					// Example: with a width of 100 scrolling left, a rect reaching x = -100 jumps
					// to +100, which places it behind the other rect.
					if (rect.localPosition.x <= -rect.sizeDelta.x)
					{
						rect.localPosition += Vector3.right * (rect.sizeDelta.x * 2f);
						continue;
					}
				}
				if (rect.localPosition.x > rect.sizeDelta.x)
					rect.localPosition -= Vector3.right * (rect.sizeDelta.x * 2f);
			}
	}
	
	public void SetSprite(Sprite sprite, float speed)
	{
		Color colour = sprite == null ? Color.clear : Color.white;
		foreach (Image image in images)
		{
			image.color = colour;
			image.sprite = sprite;
			image.gameObject.SetActive(sprite != null);
		}
		
		scrollSpeed = speed;
		if (scrollSpeed == 0f)
		{
			rects[0].localPosition = Vector3.zero;
			rects[1].localPosition = Vector3.right * rects[1].sizeDelta.x;
		}
		else
		{
			rects[0].localPosition = -Vector3.right * rects[0].sizeDelta.x/2f;
			rects[1].localPosition = Vector3.right * rects[1].sizeDelta.x/2f;
		}
	}
	public void SetSprite(Sprite sprite = null)
	{
		SetSprite(sprite, 0f);
	}
}
