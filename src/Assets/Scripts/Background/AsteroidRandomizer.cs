/*
 * Gives each asteroid a random mesh at Start, using the alternate material for indices above the
 * midpoint.
 */
using UnityEngine;

public class AsteroidRandomizer : MonoBehaviour
{
    public Mesh[] myMeshes;
    public Material myAltMat;

    private void Start()
    {
        int i = Random.Range(0, myMeshes.Length);
        GetComponent<MeshFilter>().mesh = myMeshes[i];

        // With 5 meshes, 5 / 2 = 2, so indices 3 and 4 get the alternate material.
        if (i > myMeshes.Length / 2)
        {
            GetComponent<Renderer>().material = myAltMat;
        }
    }
}
