/*
 * Marks an obstacle with the shape the player must match, its difficulty and its jump settings,
 * and puts it back for reuse. The transform and collider are cached in Start. SetColliderTrigger
 * and Reset call Start themselves when the cache is empty, so both work on a pooled object that
 * has not started yet.
 */
using UnityEngine;

[RequireComponent(typeof(Obstacle))]
[RequireComponent(typeof(BoxCollider))]
public class Shape : MonoBehaviour {
	/// <summary>
	/// Each mirrored value is its base value times 100; for example, C = 2 gives CMIRROR = 200.
	/// Shapes such as ARC, CIRCLE, M and U have no mirror.
	/// </summary>
	public enum shape{
		RUN = 0,
		UNKNOWN = 99,
		ARC = 1,
		C = 2,
		CIRCLE = 3,
		FLEXION = 4,
		HANDSTAND = 5,
		HORIZONTALLINE = 6,
		L = 7,
		LAYINGL = 8,
		LAYINGS = 9,
		LIGHTNING = 10,
		M = 11,
		MORETHAN = 12,
		ONE = 13,
		QUESTIONMARK = 14,
		ROUNDCORNER = 15,
		S = 16,
		SICKLE = 17,
		SLASH = 18,
		SLIDE = 19,
		TETRIS = 20,
		U = 21,
		UMBRELLA = 22,
		VERTICALLINE = 23,
		W = 24,
		Z = 25,
		ZLONG = 26,

		CMIRROR = 200,
		FLEXIONMIRROR = 400,
		HANDSTANDMIRROR = 500,
		LAYINGLMIRROR = 800,
		LAYINGSMIRROR = 900,
		LMIRROR = 700,
		LIGHTNINGMIRROR = 1000,
		MORETHANMIRROR = 1200,
		ONEMIRROR = 1300,
		QUESTIONMARKMIRROR = 1400,
		ROUNDCORNERMIRROR = 1500,
		SMIRROR = 1600,
		SICKLEMIRROR = 1700,
		SLASHMIRROR = 1800,
		SLIDEMIRROR = 1900,
		TETRISMIRROR = 2000,
		UMBRELLAMIRROR = 2200,
		ZLONGMIRROR = 2600,
		ZMIRROR = 2500
	}

	public Track.trackDifficulty currentDifficulty;
	
	[HideInInspector]
	public Transform mTransform;
	
	public shape currentShape = shape.ARC;
	public float requiredJumpForce = 15f;
	public float rewardThreshold = 0.65f;
	
	/// <summary>
	/// Rotation that Reset restores. It is set from outside through InitRot.
	/// </summary>
	private Vector3 initRot;
	public Vector3 InitRot {
		get { return initRot; }
		set { initRot = value; }
	}
	private BoxCollider boxCollider;

	public bool canBeReversed;
	public bool isReverse;
	public Animator courtain;

	public void SetColliderTrigger(bool isTrigger){
		if(!boxCollider){
			Start();
		}
		boxCollider.isTrigger = isTrigger;
	}
	
	/// <summary>
	/// Puts the shape back at the origin with its stored rotation and a solid collider, then hides
	/// it for reuse from the pool. Like SetColliderTrigger, it can run before Start.
	/// </summary>
	public void Reset(){
		if(!mTransform){
			Start();
		}
		// Position is set to the world origin, while the rotation is applied locally.
		mTransform.position = Vector3.zero;
		mTransform.localEulerAngles = initRot;
		isReverse = false;
		SetColliderTrigger(false);
		gameObject.SetActive(false);
	}
	
	void Start(){
		boxCollider = GetComponent<BoxCollider>();
		mTransform = transform;
	}
}
