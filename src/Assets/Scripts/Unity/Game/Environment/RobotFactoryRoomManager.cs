/*
 * Scrolls each room left in world space every frame and recycles any room whose local x reaches
 * -720 by moving it 535 units along its own right axis.
 */
using UnityEngine;

public class RobotFactoryRoomManager : MonoBehaviour
{
	[SerializeField]
	private float scrollSpeed;
	[SerializeField]
	private Transform[] rooms;

	void Awake()
	{
	}
	
	void Update()
	{
		foreach (Transform room in rooms)
		{
			room.Translate(-Vector3.right * scrollSpeed * Time.deltaTime, Space.World);
			
			if (room.transform.localPosition.x <= -720)
				room.Translate(Vector3.right * 535, Space.Self);
		}
	}		
}
