// Stand-in for UnityEngine.Mesh, MeshFilter, Material, Texture, Sprite, Font and the Renderer family (Unity engine, not available here): they keep their data and values; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];
		internal Bounds m_Bounds;
		internal Object m_Owner;

		public Mesh() { }

		internal Mesh Copy()
		{
			Mesh m = new Mesh();
			m.m_Vertices = m_Vertices;
			m.m_Normals = m_Normals;
			m.m_Uv = m_Uv;
			m.m_Colors = m_Colors;
			m.m_Triangles = m_Triangles;
			m.m_Bounds = m_Bounds;
			m.name = name;
			return m;
		}

		static T[] Of<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Of(m_Vertices); } set { m_Vertices = Of(value); } }
		public Vector3[] normals { get { return Of(m_Normals); } set { m_Normals = Of(value); } }
		public Vector2[] uv { get { return Of(m_Uv); } set { m_Uv = Of(value); } }
		public Color[] colors { get { return Of(m_Colors); } set { m_Colors = Of(value); } }
		public int[] triangles { get { return Of(m_Triangles); } set { m_Triangles = Of(value); RecalculateBounds(); } }
		public int vertexCount { get { return m_Vertices.Length; } }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Uv = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_Bounds = new Bounds((min + max) / 2f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		// Like Unity, reading mesh gives this filter its own copy of a mesh it does not own yet.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				if (m_Mesh.m_Owner != this)
				{
					m_Mesh = m_Mesh.Copy();
					m_Mesh.m_Owner = this;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}

		internal Mesh sharedMesh { get { return m_Mesh; } }
	}

	public class Texture : Object
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Sprite : Object { }

	public sealed class Font : Object { }

	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>(), m_Scales = new Dictionary<string, Vector2>();
		internal Object m_Owner;

		public Material() { }

		internal Material(Material source)
		{
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
			renderQueue = source.renderQueue;
			name = source.name;
		}

		static V Get<V>(Dictionary<string, V> d, string name, V fallback) { V v; return d.TryGetValue(name, out v) ? v : fallback; }

		public int renderQueue { get; set; } = 2000;

		public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
		public Color GetColor(string propertyName) { return Get(m_Colors, propertyName, new Color(0f, 0f, 0f, 0f)); }
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
		public Texture mainTexture { get { return Get(m_Textures, "_MainTex", null); } }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(m_Offsets, propertyName, Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return Get(m_Scales, "_MainTex", Vector2.one); } set { SetTextureScale("_MainTex", value); } }
	}

	public class Renderer : Component
	{
		Material m_Material;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		// Like Unity, reading material gives this renderer its own copy of a material it does not own yet.
		public Material material
		{
			get
			{
				if (m_Material != null && m_Material.m_Owner != this)
				{
					m_Material = new Material(m_Material);
					m_Material.m_Owner = this;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}

		internal virtual Mesh BoundsMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f == null ? null : f.sharedMesh; } }

		public Bounds bounds
		{
			get
			{
				Mesh m = BoundsMesh;
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				Vector3 c = m.m_Bounds.center, e = m.m_Bounds.extents;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds((min + max) / 2f, max - min);
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		Mesh m_SharedMesh;

		public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }

		internal override Mesh BoundsMesh { get { return m_SharedMesh; } }

		// No bones are animated here, so the baked pose is the shared mesh itself.
		public void BakeMesh(Mesh mesh)
		{
			mesh.Clear();
			if (m_SharedMesh == null) return;
			mesh.vertices = m_SharedMesh.vertices;
			mesh.normals = m_SharedMesh.normals;
			mesh.uv = m_SharedMesh.uv;
			mesh.colors = m_SharedMesh.colors;
			mesh.triangles = m_SharedMesh.triangles;
		}
	}

	public sealed class LineRenderer : Renderer
	{
		public bool useWorldSpace { get; set; } = true;

		// Points, colours and widths would only be drawn.
		public void SetPosition(int index, Vector3 position) { }
		public void SetColors(Color start, Color end) { }
		public void SetWidth(float start, float end) { }
	}
}
