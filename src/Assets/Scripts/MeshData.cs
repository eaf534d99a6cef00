using UnityEngine;

/// <summary>
/// A copy of a mesh's data, applied to mesh filters with new vertex colours.
/// </summary>
public class MeshData
{
    private Vector3[] vertices;
    private Vector3[] normals;
    private Vector2[] uvs;
    private int[] triangles;
    private Color[] colours;

    public MeshData(Mesh mesh)
    {
        vertices = mesh.vertices;
        normals = mesh.normals;
        uvs = mesh.uv;
        triangles = mesh.triangles;
        colours = mesh.colors;
    }

    // Vertex colours times the tint.
    public void Apply(ref MeshFilter meshFilter, Color tint)
    {
        Color[] newColours = new Color[colours.Length];
        for (int i = 0; i < colours.Length; i++)
        {
            newColours[i] = colours[i] * tint;
        }
        SetMesh(meshFilter, newColours);
    }

    // The vertex colour's red picks between the base colour (0) and the detail colour (1).
    public void ApplyWithTint(ref MeshFilter meshFilter, Color detailColour, Color baseColour)
    {
        Color[] newColours = new Color[colours.Length];
        for (int i = 0; i < colours.Length; i++)
        {
            newColours[i] = Color.Lerp(baseColour, detailColour, colours[i].r);
        }
        SetMesh(meshFilter, newColours);
    }

    private void SetMesh(MeshFilter meshFilter, Color[] newColours)
    {
        Mesh mesh = meshFilter.mesh;
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.colors = newColours;
    }
}
