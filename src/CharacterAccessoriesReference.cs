using UnityEngine;

/// <summary>
/// What a cosmetic prefab carries besides its model: the renderers that blink with the
/// intermittence effect, the materials tinted by the world, and its optional attachments.
/// </summary>
public class CharacterAccessoriesReference : MonoBehaviour {
	public MeshRenderer[] mRenderers;
	public SkinnedMeshRenderer[] smRenderers;
	public Material[] materials;

	public GameObject magnetBackpack;
	public GameObject megaphone;
	public GameObject shield;
	public GameObject glasses;
	public Renderer shadow;
	// Stars of a bike crash.
	public ParticleSystem star;
	// The cosmetic's own effect, e.g. sparkles of a special suit.
	public ParticleSystem particle;

	public MeshRenderer[] GetMRenderers(){
		return mRenderers;
	}

	public SkinnedMeshRenderer[] GetSMRenderers(){
		return smRenderers;
	}

	/// <summary>
	/// Also sent by name to the animator's object by the minigame animation controllers.
	/// </summary>
	public void SetGlasses(bool on){
		if(glasses){
			glasses.SetActive(on);
		}
	}

	/// <summary>
	/// The player wearing this cosmetic shows its crash stars as its STAR effect.
	/// </summary>
	public void SetParticles(PlayerController player){
		if(star){
			player.ParticleEffects.star = star;
		}
	}

	/// <summary>
	/// A passenger plays its own stars (MG02AnimController plays them), so only its effect is
	/// moved to world space, to trail behind the moving bike.
	/// </summary>
	public void SetParticlesPassenger(PlayerController player){
		if(particle){
			particle.simulationSpace = ParticleSystemSimulationSpace.World;
		}
	}
}
