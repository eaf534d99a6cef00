using UnityEngine;

/// <summary>
/// A burst of particles from one particle system, sized, coloured and timed per call.
/// </summary>
[System.Serializable]
public class ParticleBurst {
	public ParticleSystem particleSystem;
	public int count = 1;
	public float size = 1f;
	public float lifetime = 1f;
	public Color colour = Color.white;

	public void Emit() {
		Emit(colour, 1f, 1f);
	}
	public void Emit(float sizeMultiplier) {
		Emit(colour, sizeMultiplier, 1f);
	}
	public void Emit(Color colour, float sizeMultiplier, float lifetimeMultiplier) {
		particleSystem.startColor = colour;
		particleSystem.startSize = size * sizeMultiplier;
		particleSystem.startLifetime = lifetime * lifetimeMultiplier;
		particleSystem.Emit(count);
	}
}
