/*
 * Mounts mesh accessories on a player rig. It takes a pooled "MechAccessory" object, parents it
 * under the head, chest or arm bones of the child PlayerRigManager, and gives it the accessory's
 * mesh, material and scale. Any pooled object already under the target bone is despawned first, so
 * each mount point holds one accessory. Wrist accessories are duplicated onto both arms.
 */
using UnityEngine;

public class AccessoryManager : MonoBehaviour
{
	private PlayerRigManager rigManager;
	
	private void Awake()
	{
		rigManager = GetComponentInChildren<PlayerRigManager>();
	}
	
	public void MountAccessory(MechAccessoryInfo accessory)
	{
		GameObject instance = Singleton<PoolManager>.Instance.Spawn("MechAccessory", Vector3.zero);
		// A mount point not handled here leaves the instance unparented at the world origin,
		// though it still gets the mesh and material below.
		switch (accessory.mountPoint)
		{
			case MechAccessoryMountPoint.Head:
				//If the head already has something mounted, destroy it
				if (rigManager.Head.GetComponentInChildren<PoolObject>() != null)
					Singleton<PoolManager>.Instance.Despawn(rigManager.Head.GetComponentInChildren<PoolObject>().gameObject);
				
				instance.transform.SetParent(rigManager.Head, false);
				break;
			case MechAccessoryMountPoint.Back:
				//If the chest already has something mounted, destroy it
				if (rigManager.Chest.GetComponentInChildren<PoolObject>() != null)
					Singleton<PoolManager>.Instance.Despawn(rigManager.Chest.GetComponentInChildren<PoolObject>().gameObject);
				
				instance.transform.SetParent(rigManager.Chest, false);
				break;
			case MechAccessoryMountPoint.Wrists:
				//If the arms already have something mounted, destroy it
				if (rigManager.LeftArm.GetComponentInChildren<PoolObject>() != null)
				{
					Singleton<PoolManager>.Instance.Despawn(rigManager.LeftArm.GetComponentInChildren<PoolObject>().gameObject);
					Singleton<PoolManager>.Instance.Despawn(rigManager.RightArm.GetComponentInChildren<PoolObject>().gameObject);
				}
				
				instance.transform.SetParent(rigManager.RightArm, false);
				
				//Actually spawn two instances so we can dupe the accessory on the left arm as well as on the right
				GameObject secondInstance = Singleton<PoolManager>.Instance.Spawn("MechAccessory", Vector3.zero);
				secondInstance.transform.SetParent(rigManager.LeftArm, false);
				secondInstance.GetComponent<MeshRenderer>().material = accessory.material;
				secondInstance.GetComponent<MeshFilter>().mesh = accessory.mesh;
				secondInstance.transform.localScale = accessory.ingameScale * Vector3.one;
				// The left-arm copy is turned 180° about Y so it mirrors the right one, whose
				// rotation is reset to identity below.
				secondInstance.transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
				break;
		}
		
		// These settings are applied after parenting with worldPositionStays false, so scale and
		// rotation are relative to the bone.
		instance.GetComponent<MeshRenderer>().material = accessory.material;
		instance.GetComponent<MeshFilter>().mesh = accessory.mesh;
		instance.transform.localScale = accessory.ingameScale * Vector3.one;
		instance.transform.localRotation = Quaternion.identity;
	}
	
	public void ClearAccessories()
	{
		// Despawns every active PoolObject anywhere under this object, not only the ones placed by
		// MountAccessory.
		foreach (PoolObject oj in GetComponentsInChildren<PoolObject>())
			Singleton<PoolManager>.Instance.Despawn(oj.gameObject);
	}
}
