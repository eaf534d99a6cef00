/*
 * Moves this room left at a fixed 8 units per second. Its x offset from the main camera is checked
 * against two distances to decide when to spawn the next room and when to despawn.
 */
using UnityEngine;

public class RobotFactoryRoom : MonoBehaviour
{
	public float spawnDistance;
	public float despawnDistance;
	public Transform spawnConnector;

	private Transform myTrans;
	
	public bool ShouldDespawn()
	{
		// A room counts as passed once it sits more than the distance to the left of the camera on
		// x.
		return (transform.position - CameraManager.MainCamera.transform.position).x < -despawnDistance;
	}
	
	public bool ShouldSpawnNextRoom()
	{
		return (transform.position - CameraManager.MainCamera.transform.position).x < -spawnDistance;
	}
	
	void OnEnable()
	{
		myTrans = transform;
	}
	
	void Update()
	{
		myTrans.Translate(Vector3.left * 8f * Time.deltaTime);
	}
}
