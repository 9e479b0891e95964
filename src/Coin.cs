using UnityEngine;

/// <summary>
/// A coin or diamond. A coin counts as taken while its renderer is disabled, which is also how
/// the pool and the magnet tell a free coin from one in use.
/// </summary>
public class Coin : MonoBehaviour {
	public enum coinType{
		COIN,
		DIAMOND,
	}

	public coinType type = coinType.COIN;
	[HideInInspector]
	public Transform mTransform;
	public MeshFilter coinMesh;
	public Renderer coinRenderer;
	public Transform glow;
	[HideInInspector]
	public bool firstInPath;
	[HideInInspector]
	public PlayerController.lane lane = PlayerController.lane.NONE;

	// The place the coin was laid on its track, so a coin pulled away by the magnet goes back
	// there when the track is shown again.
	Vector3 startPosition;

	public PlayerController.lane Lane {
		get { return lane; }
		set { lane = value; }
	}

	/// <summary>
	/// Track calls this by hand for coins whose Start has not run yet; only the first call counts.
	/// </summary>
	public void Start(){
		if(!mTransform){
			mTransform = transform;
			startPosition = mTransform.localPosition;
		}
	}

	/// <summary>
	/// true shows the coin for a new use, false hides it and frees it for the pool.
	/// </summary>
	public void Reset(bool show){
		if(show && mTransform){
			mTransform.localPosition = startPosition;
		}
		if(coinRenderer){
			coinRenderer.enabled = show;
		}
		if(glow){
			glow.gameObject.SetActive(show);
		}
	}

	public void OnTriggerEnter(Collider col){
		if(!col.CompareTag("Player") || !coinRenderer || !coinRenderer.enabled){
			return;
		}
		coinRenderer.enabled = false;
		if(glow){
			glow.gameObject.SetActive(false);
		}
		// The player reads the value as a ParticleEffects.color and counts a DIAMOND itself.
		if(type == coinType.DIAMOND){
			col.SendMessage("PickUp", (int)ParticleEffects.color.DIAMOND, SendMessageOptions.DontRequireReceiver);
		}
		else{
			col.SendMessage("PickUp", (int)ParticleEffects.color.COIN_YELLOW, SendMessageOptions.DontRequireReceiver);
			// Each coin of a streak sounds a little higher, until AudioManager lets the streak lapse.
			AudioManager.Instance.AcumCoinPitchTime = 0;
			AudioManager.Instance.coinPitch = Mathf.Clamp(AudioManager.Instance.coinPitch + AudioManager.Instance.coinPitchIncrease, AudioManager.Instance.coinPitchMinMax.x, AudioManager.Instance.coinPitchMinMax.y);
			AudioManager.Instance.PlayClip(AudioManager.Instance.coinPickup, false, AudioManager.soundType.SFX, false, null, AudioManager.Instance.coinPitch);
			// Reaches the Track holding the coin, or the CoinPath for a boost coin.
			SendMessageUpwards("AddCoins", 1, SendMessageOptions.DontRequireReceiver);
		}
	}
}
