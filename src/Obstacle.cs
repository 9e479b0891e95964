/*
 * Handles what happens when the player runs into an obstacle, and puts the obstacle back in its
 * starting state between uses. A hit can arrive through a physics collision, a trigger, or a
 * direct CustomCollision call. Each path asks PlayerController.Kill whether the hit counts. If it
 * does, the obstacle plays its animation and sound and records itself as the death obstacle in
 * GameManager and in the active minigame manager. Soften swaps the materials of the object, its
 * children and grandchildren for alpha versions; Unsoften restores the materials cached in Start.
 * Reset, OnEnable and OnDisable restore position, renderers and animations, and the
 * isCollisionActive flag gates every hit handler.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {

	/// <summary>
	/// Chooses the collision clip in PlayCollisionSound. It also picks out L_BARCO_VAPOR for its
	/// STOP and IDLE animation handling.
	/// </summary>
	public obstacleName obsName = obstacleName.BARCA_ASTILLERO;
	public obstacleType type;

	/// <summary>
	/// Members after NONE take implicit values counting up from 0. Unity serializes enum fields by
	/// their integer value, so inserting or reordering names shifts the meaning of values already
	/// set on prefabs and scenes.
	/// </summary>
	public enum obstacleName
	{
		NONE,
		BARCA_ASTILLERO,
		BARCA_SUELO,
		CARTEL,
		CASETA_GUARDACOSTAS,
		CASTILLO_MURALLA,
		CASTILLO_PEQUE,
		CHIRINGUITO,
		CUBO_BASURA,
		HAMACA,
		MESA_CHIRINGUITO,
		NEVERA,
		PALMERA,
		PANCARTA,
		PELOTA,
		PIEDRA,
		RED_VOLLEY,
		SILLA_CHIRINGUITO,
		SILLA_SOCORRISTA,
		SOMBRILLA,
		TABLA_SURF,
		TORRE_ARC_CASTILLO,
		TORRE_CASTILLO,
		TORRE_COMPLETA,
		VESTUARIO,
		HOLE,
		ANCLA,
		BARCO_PESCADOR,
		BARRIL,
		BOYA,
		CAJA,
		CALAMAR,
		CATAMARAN,
		CONTENEDOR,
		CRUZ_NORMANDIA,
		DELFIN,
		FARO,
		LANCHA,
		MADERO,
		MEDUSA,
		MINA,
		NAUFRAGIO,
		PEZ_GLOBO,
		PLATAFORMA_PETROLIFERA,
		POSTE,
		PULPO,
		ROCA,
		ROCA_CORAL,
		SUBMARINO,
		TIBURON,
		TORTUGA,
		ALBATROSS,
		SUBMARINO_PEQUE,
		BARRIL_METAL,
		LANCHA_TOBOGAN,
		L_ARBOL,
		L_ARBUSTO,
		L_ARCO_TRIUNFO,
		L_AUTOBUS,
		L_BOCA_INCENDIOS,
		L_CABINA_TLF,
		L_CAMION,
		L_CARTEL,
		L_BUZON,
		L_PINTURA,
		L_FAROLA,
		L_GRUA,
		L_GRUA_EDIFICIO,
		L_HOTDOG,
		L_MINI,
		L_MONUMENTO,
		L_PALO_FOCO,
		L_PAPELERA,
		L_PARADA_BUS,
		L_PINO,
		L_POSTE,
		L_SEMAFORO,
		L_SENAL,
		L_TAXI,
		L_TUNEL,
		L_VALLA,
		L_VIGA,
		L_WC,
		L_PASONIVEL,
		L_CONO,
		L_COCODRILO,
		L_GENTLEPEZ,
		L_TUBERIA,
		L_BARCO_VAPOR,
		L_BARCA_VELA,
		L_BARCO_TURISTICO,
		J_BUDA,
		J_ORCA,
		J_ARBUSTO,
		J_BAMBOO,
		J_CABEZA_SAMURAI,
		J_CASETA,
		J_FAROLA,
		J_FAROLILLO,
		J_GONG,
		J_LAMPARA,
		J_MONO,
		J_PAPELERA,
		J_PIEDRAS,
		J_PUENTE,
		J_RAMEN,
		J_SAMURAI,
		J_TEMPLO_NARA,
		J_TEMPLO_SENSO,
		J_TORIGATE,
		J_PANCARTA,
		J_BARCAJAPONESA,
		J_BARCAPATO,
		J_TEMPLOAGUA,
		J_TENTACULO,
		M_OSO,
		M_ARBOL,
		M_TRINEO,
		M_MUNECO_NIEVE,
		M_CAMION,
		M_CARTEL,
		M_TIENDA_CAMPANA,
		M_PUENTE,
		M_CASETA_GUARDA,
		M_MATRIOSKA,
		M_PANCARTA,
		M_ICEBERG,
		M_ROMPE_HIELOS,
		M_BARCO,
		M_PLACA_HIELO,
		M_NARVAL,
		/// <summary>
		/// Pinned to 9999, so it keeps its value when names are added above it.
		/// </summary>
		PARED_T = 9999,
	}
	
	/// <summary>
	/// The values are explicit and non-contiguous, so new entries can be added without renumbering
	/// the existing ones. The type is passed to PlayerController.Kill and decides which handler and
	/// animation apply.
	/// </summary>
	public enum obstacleType 
	{
		REGULAR_OBSTACLE = 0, 
		DODGE_OBSTACLE = 1, 
		CROUCH_OBSTACLE = 2,
		WALL = 20,
		T_WALL = 21,
		HOLE = 22,
		FALLING = 23,
		VOLLEY_NET = 50,
		HAMMOCK = 51,
		MINE = 52,
		SHARK = 53,
		JELLYFISH = 54,
		OCTOPUS = 55,
		SQUID = 56,
		PUFFER_FISH = 57,
		VEHICLE = 58,
		PAINT_CANS = 59,
		CROCODILE = 60,
		TENTACLE = 61,
		ORCA = 62,
		NARVAL = 63,
		BEAR = 64,
		SURFACE = 100,
		BOMB = 101
	}


	/// <summary>
	/// Checked first by all four hit handlers. Reset clears it for one second; OnEnable and
	/// OnDisable set it back to true.
	/// </summary>
	private				bool 			isCollisionActive = true;
	/// <summary>
	/// Captured in Start. Vector3.zero is treated as "nothing captured", so an obstacle whose real
	/// local position is the origin is never repositioned by Reset or OnDisable.
	/// </summary>
	private				Vector3			initPos			= Vector3.zero;

	/// <summary>
	/// Normally this object's own transform. Unsoften points it at the parent for a moment when the
	/// type is SURFACE.
	/// </summary>
	[HideInInspector]
	public				Transform		mTransform;

	public				bool			isSoftened		= false;

	/// <summary>
	/// Start fills these three caches with the original shared materials. They start as empty
	/// arrays so that an Unsoften run before Start, from the first OnEnable, fails its Length
	/// checks and changes nothing.
	/// </summary>
	private				Material[]		shared			= new Material[]{};
	private				Material[][]	childShared		= new Material[][]{};
	/// <summary>
	/// A flat array holding the grandchildren of every child in hierarchy order. It is indexed by a
	/// running counter, not by child index.
	/// </summary>
	private				Material[][]	grandChildShared= new Material[][]{};
	
	/// <summary>
	/// The total number of grandchildren across all children, used only to size grandChildShared.
	/// Slots for grandchildren without a renderer stay unused at the end.
	/// </summary>
	private				int				countGrandchildrens;

	public				GameObject		hammockEffect;
	
	public				ParticleSystem	mineExplosion;
	public				ParticleSystem 	squidInkParticles;
	public				Animator[]		groupPaintCans;
	public				Animator[]		alonePaintCans;
	public				ParticleSystem	paintParticles;

	/// <summary>
	/// Taken from this object in Start and may be null. Reset and most PlayAnimation branches check
	/// it; the L_BARCO_VAPOR branch does not.
	/// </summary>
	internal			Animator		anim;

	
	/// <summary>
	/// Same outcome as the non-wall branch of OnCollisionEnter. In addition, it skips the hit while
	/// the player blinks or any GameManager invincibility or boost flag is set, and it takes the
	/// PlayerController directly instead of reading it from a collider.
	/// </summary>
	public void CustomCollision(PlayerController pc) {
		if (!this.isCollisionActive) {
			return;
		}

		if (pc.GetComponent<IntermittentEffect>().isIntermittent || GameManager.SharedInstance().ForcedInvincibility || GameManager.SharedInstance().isInitialBoostActive || GameManager.SharedInstance().isBombBoostActive) {
			return;
		}
		
		if (pc.mTransform.CompareTag("Player")) {
			if (!pc.isAlive) {
				return;
			}
			
			// Sent before Kill is consulted, so listeners hear about the contact even when Kill
			// returns false. Without a receiver this does nothing.
			SendMessage("KillObstacle", SendMessageOptions.DontRequireReceiver);
			
			if (pc.Kill(type)) {
				// A hit from the top leaves the object softened. Any other side restores its
				// opaque materials.
				if(pc.currentHitSide != PlayerController.hitSide.TOP) {
					Unsoften ();
				}
				
				this.PlayAnimation();
				this.PlayCollisionSound();
				
				// Only the four listed minigame types record the obstacle on their manager; any
				// other type leaves every manager untouched.
				switch (GameManager.SharedInstance().currentMinigameType) {
				case GameManager.minigameType.MINIGAME01:
					GameManager.SharedInstance().minigame01Manager.deathObstacle = this;
					break;
				case GameManager.minigameType.MINIGAME02:
					GameManager.SharedInstance().minigame02Manager.deathObstacle = this;
					break;	
				case GameManager.minigameType.MINIGAME03:
					GameManager.SharedInstance().minigame03Manager.deathObstacle = this;
					break;	
				case GameManager.minigameType.MINIGAME04:
					GameManager.SharedInstance().minigame04Manager.deathObstacle = this;
					break;	
				}
				
				// A SURFACE obstacle reports its parent's Obstacle as the global death obstacle,
				// so it needs a parent. It also raises minigame04Manager.buzoHolder by one unit,
				// whichever minigame is running.
				if (type == obstacleType.SURFACE) {
					GameManager.SharedInstance().minigame04Manager.buzoHolder.localPosition += Vector3.up;
					GameManager.SharedInstance().deathObstacle = mTransform.parent.GetComponent<Obstacle>();
				}
				else {
					GameManager.SharedInstance().deathObstacle = this;
				}
			}
		}
	}

	
	/// <summary>
	/// Walks this object, every child and every grandchild, but nothing deeper. Each shared
	/// material is replaced with MaterialManager's alpha version, and its _QOffset vector is copied
	/// onto that version. When no alpha version exists (null), the original is kept at that slot,
	/// so the array length and order match the originals.
	/// </summary>
	public void Soften(float softenValue) {
		// Without this guard, a second call would look up alpha versions of materials that are
		// already alpha ones.
		if (isSoftened) {
			return;
		}
		
		Material[] newMaterials;
		if (renderer != null) {
			newMaterials = new Material[renderer.sharedMaterials.Length];
			for (int i = 0; i < renderer.sharedMaterials.Length; i++) {
				Material softened = MaterialManager.Instance.GetAlphaMaterial(renderer.sharedMaterials[i]);
				
				if (softened != null) {
					softened.SetVector("_QOffset", renderer.sharedMaterials[i].GetVector("_QOffset"));
					newMaterials[i] = softened;
				}
				else {
					newMaterials[i] = renderer.sharedMaterials[i];
				}
			}
			// Assigning a new array is needed: changing elements of the array that sharedMaterials
			// returns would not reach the renderer.
			renderer.sharedMaterials = newMaterials;
		}
		
		for (int j = 0; j < mTransform.childCount; j++)	{
			if (mTransform.GetChild(j).renderer != null) {
				newMaterials = new Material[mTransform.GetChild(j).renderer.sharedMaterials.Length];
				for (int i = 0; i < mTransform.GetChild(j).renderer.sharedMaterials.Length; i++) {
					Material softened = MaterialManager.Instance.GetAlphaMaterial(mTransform.GetChild(j).renderer.sharedMaterials[i]);
					
					if (softened != null) {
						softened.SetVector("_QOffset", mTransform.GetChild(j).renderer.sharedMaterials[i].GetVector("_QOffset"));
						newMaterials[i] = softened;
					}
					else {
						newMaterials[i] = mTransform.GetChild(j).renderer.sharedMaterials[i];
					}
				}
				mTransform.GetChild(j).renderer.sharedMaterials = newMaterials;
			}

			for (int k = 0; k < mTransform.GetChild(j).childCount; k++)	{
				if (mTransform.GetChild(j).GetChild(k).renderer != null) {
					newMaterials = new Material[mTransform.GetChild(j).GetChild(k).renderer.sharedMaterials.Length];
					for (int i = 0; i < mTransform.GetChild(j).GetChild(k).renderer.sharedMaterials.Length; i++) {
						Material softened = MaterialManager.Instance.GetAlphaMaterial(mTransform.GetChild(j).GetChild(k).renderer.sharedMaterials[i]);
						
						if (softened != null) {
							softened.SetVector("_QOffset", mTransform.GetChild(j).GetChild(k).renderer.sharedMaterials[i].GetVector("_QOffset"));
							newMaterials[i] = softened;
						}
						else {
							newMaterials[i] = mTransform.GetChild(j).GetChild(k).renderer.sharedMaterials[i];
						}
					}
					mTransform.GetChild(j).GetChild(k).renderer.sharedMaterials = newMaterials;
				}
			}
		}
		
		isSoftened = true;
		
		// Turns any flare off while the object is softened. Objects with no ToggleFlare receiver
		// ignore it.
		SendMessage("ToggleFlare", false, SendMessageOptions.DontRequireReceiver);
	}
	
	
	/// <summary>
	/// Blocks hits for one second, moves the object back to its captured position, and restarts the
	/// idle or swim state for its type. It then re-enables renderers three levels deep, which
	/// undoes the hiding done by a MINE hit.
	/// </summary>
	public void Reset() {
		isCollisionActive = false;
		// The method is invoked by name, so renaming ResetCollisionActive would silently stop
		// collision from being re-enabled.
		Invoke("ResetCollisionActive", 1f);
		
		if (initPos != Vector3.zero) {
			mTransform.localPosition = initPos;
		}
		
		if (anim) {
			switch (type) {
			case obstacleType.REGULAR_OBSTACLE:
				// Among regular obstacles, only this one has animation state to reset. It matches
				// the STOP trigger fired in PlayAnimation.
				if (obsName == obstacleName.L_BARCO_VAPOR) {
					anim.Play("IDLE", 0, 0f);
				}
				break;
			case obstacleType.OCTOPUS:
			case obstacleType.PUFFER_FISH:
			case obstacleType.TENTACLE:
				anim.Play("IDLE", 0, 0f);
				break;
			case obstacleType.SQUID:
			case obstacleType.CROCODILE:
			case obstacleType.ORCA:
				anim.Play("SWIM", 0, 0f);
				break;
			case obstacleType.BEAR:
				anim.Play("BEAR_IDLE", 0, 0f);
				break;
			default:
				break;
			}
		}
		else if (type == obstacleType.PAINT_CANS) {
			for (int i = 0; i < groupPaintCans.Length; i++) {
				groupPaintCans[i].Play("EMPTY");
			}
			for (int i = 0; i < alonePaintCans.Length; i++) {
				alonePaintCans[i].Play("EMPTY");
			}
		}
		
		if (renderer) {
			renderer.enabled = true;
		}
		
		for (int j = 0; j < mTransform.childCount; j++) {
			if (mTransform.GetChild(j).renderer) {
				mTransform.GetChild(j).renderer.enabled = true;
			}
			
			for (int k = 0; k < mTransform.GetChild(j).childCount; k++) {
				if (mTransform.GetChild(j).GetChild(k).renderer) {
					mTransform.GetChild(j).GetChild(k).renderer.enabled = true;
				}
				
				// Goes one level deeper than the loops in Soften and PlayAnimation, so
				// great-grandchild renderers are also turned back on.
				for (int l = 0; l < mTransform.GetChild(j).GetChild(k).childCount; l++) {
					if (mTransform.GetChild(j).GetChild(k).GetChild(l).renderer) {
						mTransform.GetChild(j).GetChild(k).GetChild(l).renderer.enabled = true;
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Unity runs this after the first OnEnable. So that first OnEnable relies on its own
	/// mTransform fallback and on the empty caches.
	/// </summary>
	void Start () {
		mTransform = transform;
		anim = GetComponent<Animator>();
		initPos = mTransform.localPosition;
		if (renderer != null) {
			shared = renderer.sharedMaterials;
		}

		
		// One slot per child, indexed by child position. A child without a renderer leaves its
		// slot null.
		childShared = new Material[mTransform.childCount][];
		
		countGrandchildrens = 0;
		// Counts only grandchildren that have a renderer, so the stored entries are packed.
		// Unsoften walks children and grandchildren in the same order and advances its own counter
		// only on a match. Example: child A has two rendered grandchildren and child B has one.
		// Then A's go to slots 0 and 1 and B's to slot 2. This holds only if the hierarchy does
		// not change after Start.
		int k = 0;
		
		for (int i = 0; i < mTransform.childCount; i++) {
			countGrandchildrens += mTransform.GetChild(i).childCount;
		}
		
		grandChildShared = new Material[countGrandchildrens][];
		
		for (int i = 0; i < mTransform.childCount; i++) {
			if (mTransform.GetChild(i).renderer != null) {
				childShared[i] = mTransform.GetChild(i).renderer.sharedMaterials;
			}
			
			for (int j = 0; j < mTransform.GetChild(i).childCount; j++) {
				if (mTransform.GetChild(i).GetChild(j).renderer != null) {
					grandChildShared[k] = mTransform.GetChild(i).GetChild(j).renderer.sharedMaterials;
					k++;
				}
			}
		}
		
		// Hidden at start; PlayAnimation shows it on a HAMMOCK hit. Reset does not hide it again.
		if (hammockEffect) {
			hammockEffect.SetActive(false);
		}
		
		isSoftened = false;
	}
	
	
	/// <summary>
	/// Chooses the hit reaction from type. The listed types that do nothing, and any unlisted type,
	/// fall through with no effect.
	/// </summary>
	private void PlayAnimation() {	
		switch (type) {
		case obstacleType.REGULAR_OBSTACLE:
			if (obsName == obstacleName.L_BARCO_VAPOR) {
				anim.SetTrigger("STOP");
			}
			break;	
		case obstacleType.DODGE_OBSTACLE:
			break;
		case obstacleType.CROUCH_OBSTACLE:
			break;
		case obstacleType.WALL:
			break;
		case obstacleType.T_WALL:
			break;
		case obstacleType.HOLE:
			break;
		case obstacleType.FALLING:
			break;
		case obstacleType.VOLLEY_NET:
			if (anim) {
				anim.SetTrigger("BOUNCE");
			}
			break;
		case obstacleType.HAMMOCK:
			if (hammockEffect) {
				hammockEffect.SetActive(true);
			}
			if (anim) {
				anim.SetTrigger("TURN");
			}
			break;
		// Plays the explosion, then hides the renderers of this object, its children and its
		// grandchildren. Any object carrying a ParticleSystem is skipped, so the explosion itself
		// stays visible. mineExplosion has no null check and must be assigned. Reset shows the
		// hidden renderers again.
		case obstacleType.MINE:
			mineExplosion.Play(true);
			if (renderer) {
				renderer.enabled = false;
			}
			
			for (int i = 0; i < mTransform.childCount; i++) {
				if (mTransform.GetChild(i).renderer && !mTransform.GetChild(i).GetComponent<ParticleSystem>()) {
					mTransform.GetChild(i).renderer.enabled = false;
				}
				
				for (int j = 0; j < mTransform.GetChild(i).childCount; j++) {
					if (mTransform.GetChild(i).GetChild(j).renderer && !mTransform.GetChild(i).GetChild(j).GetComponent<ParticleSystem>()) {
						mTransform.GetChild(i).GetChild(j).renderer.enabled = false;
					}
				}
			}
			break;
		case obstacleType.OCTOPUS:
		case obstacleType.SQUID:
		case obstacleType.PUFFER_FISH:
		case obstacleType.CROCODILE:
		case obstacleType.TENTACLE:
		case obstacleType.ORCA:
			if (anim) {
				anim.Play("DEATH");
			}
			break;
		// Checks the lanes in the order LEFT, MIDDLE, RIGHT. The first lane with more than one
		// player gets the falling can at index 0, 1 or 2, and the other two shake. Example: one
		// player in LEFT and two in MIDDLE gives can 1 falling and particles at x = MG1LanesX.y,
		// height 3.41. If no lane holds two players, no group can moves, yet the particles still
		// play at their last position. groupPaintCans needs at least three entries.
		case obstacleType.PAINT_CANS:
			if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(PlayerController.lane.LEFT).Count > 1) {
				groupPaintCans[0].Play("GROUP_CAN_FALL", 0, 0f);
				groupPaintCans[1].Play("GROUP_CAN_SHAKE", 0, 0f);
				groupPaintCans[2].Play("GROUP_CAN_SHAKE", 0, 0f);
				paintParticles.transform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.x, 3.41f, 0f);
			}
			else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(PlayerController.lane.MIDDLE).Count > 1) {
				groupPaintCans[0].Play("GROUP_CAN_SHAKE", 0, 0f);
				groupPaintCans[1].Play("GROUP_CAN_FALL", 0, 0f);
				groupPaintCans[2].Play("GROUP_CAN_SHAKE", 0, 0f);
				paintParticles.transform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.y, 3.41f, 0f);
			}
			else if (GameManager.SharedInstance().minigame01Manager.GetPlayersInLane(PlayerController.lane.RIGHT).Count > 1) {
				groupPaintCans[0].Play("GROUP_CAN_SHAKE", 0, 0f);
				groupPaintCans[1].Play("GROUP_CAN_SHAKE", 0, 0f);
				groupPaintCans[2].Play("GROUP_CAN_FALL", 0, 0f);
				paintParticles.transform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.z, 3.41f, 0f);
			}
			paintParticles.Play(true);
			for (int i = 0; i < alonePaintCans.Length; i++) {
				alonePaintCans[i].Play("ALONE_CAN_SHAKE", 0, 0f);
			}
			break;
		case obstacleType.BEAR:
			if (anim) {
				anim.Play("BEAR_HIT");
			}
			break;
		default:
			break;
		}
	}
	
	
	/// <summary>
	/// Only reached through the Invoke call in Reset.
	/// </summary>
	private void ResetCollisionActive() {
		this.isCollisionActive = true;
	}

	/// <summary>
	/// Maps obsName to a clip by the obstacle's material. NONE, PELOTA and HOLE play nothing, and
	/// so does every unlisted name, such as MADERO, L_PINO, L_SEMAFORO, PARED_T and all J_ and M_
	/// names.
	/// </summary>
	private void PlayCollisionSound() {
		switch (obsName) {
		case obstacleName.NONE:
			break;
		case obstacleName.BARCA_ASTILLERO:
			// This case and the L_ wood group pass an extra 2f argument to PlayClip; all other
			// cases omit it.
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true, 2f);
			break;
		case obstacleName.BARCA_SUELO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CARTEL:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CASETA_GUARDACOSTAS:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CASTILLO_MURALLA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionSand, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CASTILLO_PEQUE:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionSand, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CHIRINGUITO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CUBO_BASURA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionPlastic, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.HAMACA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionHammock, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.MESA_CHIRINGUITO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.NEVERA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionPlastic, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.PALMERA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.PANCARTA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.PELOTA:
			break;
		case obstacleName.PIEDRA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionRocks, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.RED_VOLLEY:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionVolley, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.SILLA_CHIRINGUITO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.SILLA_SOCORRISTA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.SOMBRILLA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionPlastic, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.TABLA_SURF:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.TORRE_ARC_CASTILLO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionSand, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.TORRE_CASTILLO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionSand, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.TORRE_COMPLETA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionSand, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.VESTUARIO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.HOLE:
			break;
		case obstacleName.ANCLA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.BARCO_PESCADOR:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.BARRIL:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.BARRIL_METAL:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.BOYA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CAJA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CALAMAR:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionSquid, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CATAMARAN:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CONTENEDOR:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.CRUZ_NORMANDIA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.DELFIN:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionDolfin, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.FARO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.LANCHA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.LANCHA_TOBOGAN:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionPlastic, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.MEDUSA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMedusa, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.MINA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMine, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.NAUFRAGIO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.PEZ_GLOBO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionBlowfish, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.PLATAFORMA_PETROLIFERA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.POSTE:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.PULPO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionOctopuss, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.ROCA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionRocks, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.ROCA_CORAL:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionRocks, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.SUBMARINO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.TIBURON:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.TORTUGA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionTortoise, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.ALBATROSS:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionAlbatross, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.SUBMARINO_PEQUE:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.L_ARBOL:
		case obstacleName.L_ARBUSTO:
		case obstacleName.L_BARCO_VAPOR:
		case obstacleName.L_BARCA_VELA:
		case obstacleName.L_BARCO_TURISTICO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionWood, false, AudioManager.soundType.SFX, true, 2f);
			break;
		case obstacleName.L_ARCO_TRIUNFO:
		case obstacleName.L_GRUA_EDIFICIO:
		case obstacleName.L_MONUMENTO:
		case obstacleName.L_TUNEL:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionRocks, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.L_AUTOBUS:
		case obstacleName.L_BOCA_INCENDIOS:
		case obstacleName.L_CABINA_TLF:
		case obstacleName.L_CAMION:
		case obstacleName.L_BUZON:
		case obstacleName.L_PINTURA:
		case obstacleName.L_FAROLA:
		case obstacleName.L_GRUA:
		case obstacleName.L_MINI:
		case obstacleName.L_PAPELERA:
		case obstacleName.L_POSTE:
		case obstacleName.L_SENAL:
		case obstacleName.L_TAXI:
		case obstacleName.L_VALLA:
		case obstacleName.L_VIGA:
		case obstacleName.L_PASONIVEL:
		case obstacleName.L_TUBERIA:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionMetal, false, AudioManager.soundType.SFX, true);
			break;
		case obstacleName.L_HOTDOG:
		case obstacleName.L_PARADA_BUS:
		case obstacleName.L_WC:
		case obstacleName.L_CONO:
			AudioManager.Instance.PlayClip(AudioManager.Instance.obsCollisionPlastic, false, AudioManager.soundType.SFX, true);
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// Restores the materials cached in Start. For SURFACE, it borrows the parent's caches, writes
	/// them to the parent's hierarchy through sharedMaterials and then points mTransform back at
	/// this object. Its own cache fields keep the parent's arrays afterwards. Otherwise it writes
	/// its own caches through materials and reapplies AmbientManager parameters to each renderer it
	/// touches. Empty caches skip each step, and hidden renderers are not re-enabled.
	/// </summary>
	internal void Unsoften() {
		if (this.type == obstacleType.SURFACE) {
			this.mTransform = this.mTransform.parent;
			if (this.mTransform.GetComponent<Obstacle>()) {
				this.shared = this.mTransform.GetComponent<Obstacle>().shared;
				this.childShared = this.mTransform.GetComponent<Obstacle>().childShared;
				this.grandChildShared = this.mTransform.GetComponent<Obstacle>().grandChildShared;
				if (this.mTransform.renderer != null && this.shared.Length > 0) {
					this.mTransform.renderer.sharedMaterials = this.shared;
				}
				
				int k = 0;
				for (int j = 0; j < this.mTransform.childCount; j++)	{
					// An empty childShared, as before Start, skips the child assignment entirely.
					if (this.mTransform.GetChild(j).renderer != null && this.childShared.Length > 0 && this.childShared[j].Length > 0) {
						this.mTransform.GetChild(j).renderer.sharedMaterials = this.childShared[j];
					}

					for (int l = 0; l < this.mTransform.GetChild(j).childCount; l++) {
						// k advances only when a grandchild is actually restored, matching the
						// packed order in which Start stored the entries.
						if (this.mTransform.GetChild(j).GetChild(l).renderer != null && this.grandChildShared != null && this.grandChildShared.Length > 0 && this.grandChildShared[k] != null && this.grandChildShared[k].Length > 0) {
							this.mTransform.GetChild(j).GetChild(l).renderer.sharedMaterials = this.grandChildShared[k];
							k++;
						}
					}
				}
			}
			// Must run before any later call uses mTransform, or this object would keep acting on
			// its parent.
			this.mTransform = this.transform;
		}
		else {
			if (this.mTransform.renderer != null && this.shared.Length > 0) {
				this.mTransform.renderer.materials = this.shared;
				AmbientManager.Instance.SetParameters(this.mTransform.renderer);
			}
			
			int k = 0;
			for (int j = 0; j < this.mTransform.childCount; j++)	{
				if (this.mTransform.GetChild(j).renderer != null && this.childShared.Length > 0 && this.childShared[j].Length > 0) {
					this.mTransform.GetChild(j).renderer.materials = this.childShared[j];
					AmbientManager.Instance.SetParameters(this.mTransform.GetChild(j).renderer);
				}

				for (int l = 0; l < this.mTransform.GetChild(j).childCount; l++) {
					if (this.mTransform.GetChild(j).GetChild(l).renderer != null && this.grandChildShared != null && this.grandChildShared.Length > 0 && this.grandChildShared[k] != null && this.grandChildShared[k].Length > 0) {
						this.mTransform.GetChild(j).GetChild(l).renderer.materials = this.grandChildShared[k];
						AmbientManager.Instance.SetParameters(this.mTransform.GetChild(j).GetChild(l).renderer);
						k++;
					}
				}
			}
		}
		
		this.isSoftened = false;
	}

	/// <summary>
	/// Runs before Start on the first activation, so mTransform may not be set yet. The Unsoften
	/// here then finds empty caches and does nothing.
	/// </summary>
	public void OnEnable() {
		if (!this.mTransform) {
			this.mTransform = this.transform;
		}
		
		this.Unsoften();
		
		this.SendMessage("ToggleFlare", false, SendMessageOptions.DontRequireReceiver);
		this.isCollisionActive = true;
	}

	/// <summary>
	/// Restores the captured position and materials while the object is deactivated. It also sets
	/// collision active, so the next activation starts hittable even if a Reset delay was still
	/// pending.
	/// </summary>
	public void OnDisable() {
		if (!this.mTransform) {
			this.mTransform = this.transform;
		}

		if (this.initPos != Vector3.zero) {
			this.mTransform.localPosition = this.initPos;
		}
		
		this.Unsoften();
		
		this.SendMessage("ToggleFlare", false, SendMessageOptions.DontRequireReceiver);
		this.isCollisionActive = true;
	}

	
	/// <summary>
	/// A WALL kills only when the last trampoline is not golden; a golden trampoline reports
	/// WallThrough instead. The wall path does not check isAlive and sends no KillObstacle. Every
	/// other type follows the same steps as CustomCollision, without its invincibility checks.
	/// </summary>
	public void OnCollisionEnter(Collision col) {
		if (!this.isCollisionActive) {
			return;
		}
		
		if (col.transform.CompareTag("Player")) {
		
			if (type == obstacleType.WALL) {
				if (!GameManager.SharedInstance().LastTrampoline.IsGolden) {
					if (col.transform.GetComponent<PlayerController>().Kill(type)) {
						GameManager.SharedInstance().minigame03Manager.HitAgainstWall(GetComponent<Shape>());
						// Moves the player to 0.5 units before the first contact point on z and
						// keeps x and y. Example: a contact at z = 12 puts the player at z = 11.5.
						col.transform.position = new Vector3(col.transform.position.x, col.transform.position.y, col.contacts[0].point.z - 0.5f);
					}
				}
				else {
					GameManager.SharedInstance().minigame03Manager.WallThrough(GetComponent<Shape>());
				}
			}
			
			else {
				if (!col.transform.GetComponent<PlayerController>().isAlive) {
					return;
				}
				
				SendMessage("KillObstacle", SendMessageOptions.DontRequireReceiver);
				
				if (col.transform.GetComponent<PlayerController>().Kill(type)) {
					if(col.transform.GetComponent<PlayerController>().currentHitSide != PlayerController.hitSide.TOP) {
						Unsoften ();
					}
					
					this.PlayAnimation();
					PlayCollisionSound();
					
					switch (GameManager.SharedInstance().currentMinigameType) {
					case GameManager.minigameType.MINIGAME01:
						GameManager.SharedInstance().minigame01Manager.deathObstacle = this;
						break;
					case GameManager.minigameType.MINIGAME02:
						GameManager.SharedInstance().minigame02Manager.deathObstacle = this;
						break;	
					case GameManager.minigameType.MINIGAME03:
						GameManager.SharedInstance().minigame03Manager.deathObstacle = this;
						break;	
					case GameManager.minigameType.MINIGAME04:
						GameManager.SharedInstance().minigame04Manager.deathObstacle = this;
						break;	
					}
					
					if (type == obstacleType.SURFACE) {
						GameManager.SharedInstance().minigame04Manager.buzoHolder.localPosition += Vector3.up;
						GameManager.SharedInstance().deathObstacle = mTransform.parent.GetComponent<Obstacle>();
					}
					else {
						GameManager.SharedInstance().deathObstacle = this;
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Ignores WALL obstacles, and unlike the collision paths it neither checks isAlive nor sends
	/// KillObstacle. For SURFACE, buzoHolder is raised only while MINIGAME04 is active, but the
	/// parent is still recorded as the global death obstacle.
	/// </summary>
	public void OnTriggerEnter(Collider col) {
		if (!this.isCollisionActive) {
			return;
		}
		
		if (col.transform.CompareTag("Player") && type != obstacleType.WALL) {
			if (col.transform.GetComponent<PlayerController>().Kill(type)) {
				if(col.transform.GetComponent<PlayerController>().currentHitSide != PlayerController.hitSide.TOP) {
					Unsoften ();
				}
				
				this.PlayAnimation();
				PlayCollisionSound();
				
				switch (GameManager.SharedInstance().currentMinigameType) {
				case GameManager.minigameType.MINIGAME01:
					GameManager.SharedInstance().minigame01Manager.deathObstacle = this;
					break;
				case GameManager.minigameType.MINIGAME02:
					GameManager.SharedInstance().minigame02Manager.deathObstacle = this;
					break;	
				case GameManager.minigameType.MINIGAME03:
					GameManager.SharedInstance().minigame03Manager.deathObstacle = this;
					break;
				case GameManager.minigameType.MINIGAME04:
					GameManager.SharedInstance().minigame04Manager.deathObstacle = this;
					break;	
				}
				
				
				if (type == obstacleType.SURFACE) {
					if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04) {
						GameManager.SharedInstance().minigame04Manager.buzoHolder.localPosition += Vector3.up;
					}
					GameManager.SharedInstance().deathObstacle = mTransform.parent.GetComponent<Obstacle>();
				}
				else {
					GameManager.SharedInstance().deathObstacle = this;
				}
			}
		}
	}

	
	/// <summary>
	/// Acts only for HOLE, on every physics step that a living player stays inside the trigger.
	/// hitSide is set to BOTTOM before Kill so the hit is judged from below. Kill's result is
	/// ignored here: no animation or sound plays and no death obstacle is recorded.
	/// </summary>
	public void OnTriggerStay(Collider col) {
		if (!this.isCollisionActive) {
			return;
		}
		
		if (type != obstacleType.HOLE) { 
			return;
		}
		
		if (col.transform.CompareTag("Player")) {
			if (col.transform.GetComponent<PlayerController>().isAlive) {
				col.transform.GetComponent<PlayerController>().currentHitSide = PlayerController.hitSide.BOTTOM;
				col.transform.GetComponent<PlayerController>().Kill(type);
			}		
		}
	}

}
