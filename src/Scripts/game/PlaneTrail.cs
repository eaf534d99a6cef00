/*
 * Builds a ribbon mesh behind a moving object from recent positions of two emitter points. Each
 * Update while emitting shifts the segment history one slot and records the current
 * emitterStart/emitterEnd pair at index 0, growing to durationInFrames segments. When emission
 * stops, one segment is dropped per frame until the trail is cleared. UpdateMesh rebuilds the
 * whole mesh from the history every time.
 */
using UnityEngine;

[System.Serializable]
public struct VectorPair
{
	public Vector3 a, b;
	
	public VectorPair(Vector3 pointA, Vector3 pointB)
	{
		a = pointA;
		b = pointB;
	}
}

public class PlaneTrail : MonoBehaviour
{
	public int durationInFrames = 32;
	
	public bool isEmitting;
	public Transform emitterEnd;
	public Transform emitterStart;
	
	private Transform myTrans;
	private VectorPair[] segments;
	private int currentSegmentCount;
	private int segmentCount;
	private Mesh myMesh;
	
	private void Awake()
	{
		// The history length is fixed here. Changing durationInFrames after Awake does not resize
		// the array, since Clear reuses segmentCount.
		segmentCount = durationInFrames;
		myTrans = transform;
		myMesh = GetComponent<MeshFilter>().mesh;
		
		Clear();
	}
	
	private void Update()
	{
		if (isEmitting)
		{
			if (currentSegmentCount < segmentCount)
				currentSegmentCount++;
			
			for (int i = currentSegmentCount - 1; i >= 1; i--)
				segments[i] = segments[i-1];
			
			segments[0] = new VectorPair(emitterStart.position, emitterEnd.position);
			
			UpdateMesh();
		}
		else
		{
			// While not emitting, segment 0 is not refreshed, so the shift copies it back along
			// the trail and the ribbon collapses toward its last recorded pair as the count
			// shrinks.
			if (currentSegmentCount <= 1)
				Clear();
			else
			{
				currentSegmentCount--;
				for (int i = currentSegmentCount - 1; i >= 1; i--)
					segments[i] = segments[i-1];

				UpdateMesh();
			}
		}
	}

	public void Clear()
	{
		currentSegmentCount = 0;
		
		segments = new VectorPair[segmentCount];
		for (int i = 0; i < segments.Length; i++)
			segments[i] = new VectorPair(emitterStart.position, emitterEnd.position);
		
		myMesh.Clear();
	}
	
	private void UpdateMesh()
	{
		// Each segment gives two vertices, and each pair of neighbouring segments gives one quad.
		// For example, 3 segments give 6 vertices, 2 quads and 12 triangle indices; a single
		// segment leaves the triangle array empty.
		Vector3[] vertices = new Vector3[currentSegmentCount * 2];
		Vector2[] uvs = new Vector2[vertices.Length];
		int[] tris = new int[Mathf.Max(vertices.Length - 2, 0) * 3];
		
		for (int i = 0; i < currentSegmentCount; i++)
		{
			vertices[i*2] = myTrans.worldToLocalMatrix.MultiplyPoint(segments[i].a);
			vertices[i*2+1] = myTrans.worldToLocalMatrix.MultiplyPoint(segments[i].b);
			
			// U runs from 0 at the newest segment to (n-1)/n at the oldest. V is 0 along
			// emitterStart's path and 1 along emitterEnd's.
			uvs[i*2] = new Vector2((float)i/(float)(currentSegmentCount), 0f);
			uvs[i*2+1] = new Vector2((float)i/(float)(currentSegmentCount), 1f);
		}
		
		//               (v+2) ___ (v+3)        
		//                   /| /|              
		//                  / |/ |              
		//                 /   |  |               
		//                /   /|  |            
		//               /|  / | /            
		//              / | /  |/             
		//     (v)  ___/  |/ __/ (v+1)        
		
		for (int j = 0; j < vertices.Length - 2; j += 2)
		{
			// j is a vertex index stepping by two, so j*3 advances six slots per quad and exactly
			// fills tris.
			tris[j*3] = j;
			tris[j*3+1] = j+1;
			tris[j*3+2] = j+3;
			tris[j*3+3] = j;
			tris[j*3+4] = j+3;
			tris[j*3+5] = j+2;
		}

		myMesh.Clear();
		myMesh.vertices = vertices;
		myMesh.uv = uvs;
		myMesh.triangles = tris;

		myMesh.RecalculateNormals();
	}

}
