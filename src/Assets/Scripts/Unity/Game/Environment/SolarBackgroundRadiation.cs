/*
 * Blends the attached light between its starting colour and alternateColour along a shared flicker
 * curve that repeats every frequency seconds.
 */
using UnityEngine;

public class SolarBackgroundRadiation : MonoBehaviour
{
	public Color alternateColour;
	public float frequency = 2f;
	
	private Color startColour;
	private Light myLight;
	
	void Awake()
	{
		myLight = GetComponent<Light>();
		startColour = myLight.color;
	}
	
	void Update()
	{
		myLight.color = Color.Lerp(startColour, alternateColour, Curves.Instance.sunFlickerCurve.Evaluate((Time.time % frequency) / frequency));
	}
}
