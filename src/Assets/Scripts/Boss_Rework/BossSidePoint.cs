using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class BossSidePoint : MonoBehaviour
{
	public enum Type
	{
		Engine,
		Gun
	}

	public Type type;

	public void SetupAsEngine()
	{
		GetComponent<MeshFilter>().mesh = BossManager.Instance.RandomEngineMesh;
		GetComponent<Renderer>().enabled = true;
	}
}
