/*
 * Holds references to particle, image and spin components for one cube's visuals; it has no
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Cube3D
{
	public ParticleSystem rayParticle1;
	public ParticleSystem rayParticle2;
	public ParticleSystem circleParticle1;
	public ParticleSystem circleParticle2;
	public Image backgroundCube;
	public SpriteRenderer centerLight;
	public RandomSpin2 randomSpin;
}
