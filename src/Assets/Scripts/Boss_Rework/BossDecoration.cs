/*
 * Gives the required MeshFilter one mesh picked at random from the serialized list when Setup runs
 * after Awake.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class BossDecoration : MonoBehaviour
{
	[SerializeField]
	private Mesh[] meshes;

	private MeshFilter meshFilter;

	void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
	}

	public void Setup()
	{
		meshFilter.mesh = meshes[Random.Range(0, meshes.Length)];
	}
}
