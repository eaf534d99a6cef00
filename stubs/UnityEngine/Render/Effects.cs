// Stand-in for UnityEngine.ParticleSystem, Light, Canvas, CanvasGroup, Gizmos, GL, QualitySettings, RenderSettings, StaticBatchingUtility and the rendering enums (Unity engine, not available here): they keep their values; nothing is drawn.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Color32 color { get; set; }
			public float lifetime { get; set; }
			public float size { get; set; }
			public float startLifetime { get; set; }
		}

		bool m_Playing;

		public float duration { get; set; } = 5f;
		public float emissionRate { get; set; } = 10f;
		public Color startColor { get; set; } = Color.white;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public bool isPlaying { get { return m_Playing; } }

		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_Playing = false; }

		// Emitted particles would only be drawn.
		public void Emit(int count) { }
		public void Emit(Particle particle) { }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }
	}

	public enum LightShadows { None, Hard }

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public LightShadows shadows { get; set; }
	}

	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	public sealed class GL
	{
		// Face culling only matters to drawing.
		public static void SetRevertBackfacing(bool revertBackFaces) { }
	}

	public enum AnisotropicFiltering { Disable, Enable }

	public sealed class QualitySettings : Object
	{
		public static AnisotropicFiltering anisotropicFiltering { get; set; }
		public static int antiAliasing { get; set; }
		public static int masterTextureLimit { get; set; }
		public static int shadowCascades { get; set; }
		public static int vSyncCount { get; set; }
		// The level only changes how things are drawn.
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public sealed class RenderSettings : Object
	{
		public static Color ambientEquatorColor { get; set; }
		public static Color ambientGroundColor { get; set; }
		public static Color ambientLight { get; set; }
		public static Color ambientSkyColor { get; set; }
		public static Rendering.AmbientMode ambientMode { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static Material skybox { get; set; }
	}

	public sealed class StaticBatchingUtility
	{
		// Batching only speeds up drawing.
		public static void Combine(GameObject staticBatchRoot) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum AmbientMode { Flat }
}
