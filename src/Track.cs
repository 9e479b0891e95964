/*
 * Manages a pooled track segment. Awake caches its length, holders and coins. Show then refills
 * coins, rows, powerups and diamonds from the pools and activates the segment. Reset hands the
 * pickups back and deactivates it. While the game is PLAYING, Update checks every 30th frame
 * whether the player has left the segment behind, and if so it goes back through the level
 * manager's DisableTrack. On T segments, Update also opens a swipe window near the pivot and
 * drives the minigame02 manager's 90-degree rotation. CheckPosition clears isInit when it disables
 * the track, so the next Show runs Awake again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Track : MonoBehaviour
{
	public enum loops
	{
		L3, L6, L9, L12, L15, L18, L24, L30, L36, T, L_L, L_R
	}

	public enum trackContent
	{
		OBSTACLE = 0, HOLE = 1, PLAIN = 3, WATER = 5, CANNON = 6
	}

	public enum trackDifficulty
	{
		EASY, HARD, TUTORIAL
	}

	public enum trackSpecial
	{
		STRAIGHT, T, SWITCH, RESPAWN
	}

	public enum Ldirection
	{
		RIGHT, LEFT
	}

	public loops trackLoops;
	public trackDifficulty difficulty;
	public trackSpecial special;
	public trackContent content;

	/// <summary>
	/// Cached in Awake, and filled again in Show and Reset if it is still missing.
	/// </summary>
	[HideInInspector]
	public Transform mTransform;
	/// <summary>
	/// If left at 0, Awake sets it to the distance from the origin to ends[0], plus 107 for T
	/// specials; for example, ends[0] 40 units away on a T gives 147.
	/// </summary>
	public float length ;
	public float probability;

	/// <summary>
	/// Show overwrites this flag: it clears it and sets it again only when it places at least one
	/// powerup, so Reset returns powerups only after such a Show.
	/// </summary>
	public bool hasPowerups;
	public bool hasDiamonds;
	public List<MovingObstacle> movingObstacles;
	public List<CoinRow> coinRows = new List<CoinRow>();
	public Transform minigameSwitchTrigger;

	public Track previousTrack;

	public Transform leftEnd;
	public Transform rightEnd;
	public Transform rotatingPivot;

	public bool isL;
	public Ldirection LDir;

	public Transform wallHolder;
	public Shape wall;
	public Animator courtain;
	/// <summary>
	/// Show spawns new powerups into the PowerupSpots children only while this is true.
	/// </summary>
	public bool canContainPowerups = true;

	public Transform trampolineHolder;

	public Plane plane;

	public List<Tide> tideObjects = new List<Tide>();
	public List<FlareMeshSheet> flareObstacles = new List<FlareMeshSheet>();
	/// <summary>
	/// CheckPosition tests the first and last entries against the player, so this list needs at
	/// least one element.
	/// </summary>
	public List<Transform> ends = new List<Transform>(); // distance evaluators
	public GameManager.minigameType minigame = GameManager.minigameType.RANDOM;
	public GameManager.minigameType switchFrom;
	public GameManager.minigameType switchTo;
	List<Track> children = new List<Track>();
	/// <summary>
	/// Guards Awake against running twice; CheckPosition clears it so the next Show runs Awake
	/// again.
	/// </summary>
	bool isInit;
	internal GameObject decoration;

	/// <summary>
	/// Set when this T track starts a rotation, so later frames skip it; Reset clears it.
	/// </summary>
	internal bool hasRotated;
	/// <summary>
	/// True only when a child named Coins exists and has children.
	/// </summary>
	bool hasCoins;

	Transform coinHolder;
	internal Transform powerupHolder;
	Transform diamondHolder;

	/// <summary>
	/// Serialized so it can come pre-filled; Awake collects coins only while the list is empty,
	/// which keeps a repeated Awake from adding duplicates.
	/// </summary>
	[SerializeField]
	List<Coin> coinList = new List<Coin>();
	[SerializeField]
	List<Powerup> powerupList = new List<Powerup>();
	[SerializeField]
	List<Coin> diamondList = new List<Coin>();
	List<Trampoline> trampolineList = new List<Trampoline>();

    /// <summary>
    /// The first track to call this claims the level manager's soft-landing slot, and later callers
    /// leave it alone while it stays set.
    /// </summary>
    public void PrepareForSoftLanding()
    {
        if (GameManager.SharedInstance().levelManager.SoftLandingHitTrack == null)
        {
            GameManager.SharedInstance().levelManager.SoftLandingHitTrack = this;
        }
            
    }
    /// <summary>
    /// Registers this track as the WallTrack of the minigame03 manager.
    /// </summary>
    public void GetTrack()
    {
        GameManager.SharedInstance().minigame03Manager.WallTrack = this;
    }
	WaterTrigger wTrigger;

	//track getters
	public List<Track> Children {
		get {
			return children;
		}
		set {
			children = value;
		}
	}
	public List<Powerup> PowerupList {
		get {
			return powerupList;
		}
	}
	public Transform CoinHolder {
		get {
			return coinHolder;
		}
	}
	public List<Coin> CoinList {
		get {
			return coinList;
		}
	}
    /// <summary>
    /// Forwards the amount to GameManager.AddCoins with its flag set to true.
    /// </summary>
    public void AddCoins(int coinValue)
    {
        GameManager.SharedInstance().AddCoins(coinValue, true);
    }
	public List<Trampoline> TrampolineList {
		get {
			return trampolineList;
		}
	}

	// init
	public void Awake()
	{
		// Show calls Awake by hand when isInit is false, so this guard keeps Unity's own call and
		// that manual call from both running the setup.
		if (isInit) {
			return;
		}

		mTransform = transform;

		if(length == 0)
		{
			length = Vector3.Distance(mTransform.position, ends[0].position);
			if(special == trackSpecial.T)
				length += 107 ;
		}

		// Transform.Find with a plain name searches direct children only.
		coinHolder = mTransform.Find("Coins");

		if(coinHolder && coinHolder.childCount > 0)
			hasCoins = true;
		else
			hasCoins = false;

		if(hasPowerups)
			powerupHolder = mTransform.Find("PowerupSpots");
		if(hasDiamonds)
			diamondHolder = mTransform.Find("DiamondSpots");

		if (hasCoins)
		{
			// Coins are gathered two levels deep. A Coin-tagged child is added directly. Any other
			// child is treated as a group, and its Coin-tagged children are added. Deeper nesting
			// is not scanned.
			if(coinList.Count < 1)
			{
				Coin coinRef = null ;

				for (int i = 0 ; i < coinHolder.childCount ; i++)
				{
					if(coinHolder.GetChild(i).CompareTag("Coin")) // single coin
					{
						coinRef = coinHolder.GetChild(i).GetComponent<Coin>();
						// Runs the coin's Start by hand while its mTransform is still unset, so
						// the coin is prepared before it goes into the list.
						if(!coinRef.mTransform)
							coinRef.Start();
						coinList.Add(coinRef);
					}
					else // if coin is holder
					{
						for (int j = 0 ; j < coinHolder.GetChild(i).childCount; j++)
						{
							if(coinHolder.GetChild(i).GetChild(j).CompareTag("Coin"))
							{
							    coinRef = coinHolder.GetChild(i).GetChild(j).GetComponent<Coin>();
							    if(!coinRef.mTransform)
								coinRef.Start();
							    coinList.Add(coinRef);
							}
						}
					}
				}
			}
		}

		if(hasDiamonds)
			diamondHolder = mTransform.Find("DiamondSpots");
		isInit = true;

	}

	/// <summary>
	/// Gives the signed distance along the player's facing axis from the minigame02 manager's
	/// transform to this track. For example, facing forward with the track at z 120 and the manager
	/// at z 100 gives 20. Any facing that is not exactly axis-aligned returns Int32.MaxValue, which
	/// never falls inside the swipe window.
	/// </summary>
	float GetDistanceToTPivot (Vector3 forward) {
		
		if(forward == Vector3.forward)
			return mTransform.position.z - GameManager.SharedInstance().minigame02Manager.mTransform.position.z;
		if(forward == Vector3.back)
			return -mTransform.position.z + GameManager.SharedInstance().minigame02Manager.mTransform.position.z;
		if(forward == Vector3.right)
			return mTransform.position.x - GameManager.SharedInstance().minigame02Manager.mTransform.position.x;
		if(forward == Vector3.left)
			return -mTransform.position.x + GameManager.SharedInstance().minigame02Manager.mTransform.position.x;
		return Int32.MaxValue;
	}

	/// <summary>
	/// Only the first two entries of the level manager's trackList can pass. For them, the track's
	/// position plus a lateral correction must lie behind the manager's position along the current
	/// axis. For example, FRONT with track z 100 and manager z 100.5 passes.
	/// </summary>
	bool GetRequirement () {

		// check for track order if it is intro
		if(GameManager.SharedInstance().levelManager.trackList[0] != this && GameManager.SharedInstance().levelManager.trackList[1] != this)
			return false;

		// Stays 0 for non-L tracks. On L tracks it takes the player's local lateral offset, with
		// its sign set by the L direction and the axis. For example, RIGHT L on FRONT with local x
		// 1 gives corr -1.
		float corr = 0;

		if(isL)
		{
			switch (LDir) {
			case Ldirection.RIGHT:
				switch (GameManager.SharedInstance().minigame02Manager.currentAxis) {
				case Minigame02Manager.Axis.FRONT:
					corr = -GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.x;
					break;
				case Minigame02Manager.Axis.RIGHT:
					corr = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.z;
					break;
				case Minigame02Manager.Axis.LEFT:
					corr = -GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.z;
					break;
				case Minigame02Manager.Axis.BACK:
					corr = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.x;
					break;
				}
				break;

			case Ldirection.LEFT:
				switch (GameManager.SharedInstance().minigame02Manager.currentAxis) {
				case Minigame02Manager.Axis.FRONT:
					corr = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.x;
					break;
				case Minigame02Manager.Axis.RIGHT:
					corr = -GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.z;
					break;
				case Minigame02Manager.Axis.LEFT:
					corr = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.z;
					break;
				case Minigame02Manager.Axis.BACK:
					corr = -GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.x;
					break;
				}
				break;
			}
		}
		
		// FRONT and RIGHT need the track's coordinate to be below the manager's, while BACK and
		// LEFT need it to be above.
		if(GameManager.SharedInstance().minigame02Manager.currentAxis == Minigame02Manager.Axis.FRONT)
		{	// z forward
			if(mTransform.position.z + corr < GameManager.SharedInstance().minigame02Manager.mTransform.position.z)
				return true;
			return false;
		}
		if(GameManager.SharedInstance().minigame02Manager.currentAxis == Minigame02Manager.Axis.BACK)
		{	// z backward
			if(mTransform.position.z + corr > GameManager.SharedInstance().minigame02Manager.mTransform.position.z)
				return true;
			return false;
		}
		if(GameManager.SharedInstance().minigame02Manager.currentAxis == Minigame02Manager.Axis.RIGHT)
		{	// x forward
			if(mTransform.position.x + corr < GameManager.SharedInstance().minigame02Manager.mTransform.position.x)
				return true;
			return false;

		}
		if(GameManager.SharedInstance().minigame02Manager.currentAxis == Minigame02Manager.Axis.LEFT)
		{	// x backward
			if(mTransform.position.x + corr > GameManager.SharedInstance().minigame02Manager.mTransform.position.x)
				return true;
			return false;
		}
		return false;

	}

	void Update()
	{
		if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING) {
			return;
		}
		// Throttles the pass check to frames whose count is a multiple of 30.
		if (Time.frameCount % 30 == 0)
			CheckPosition (GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.forward);
		
		if (special == trackSpecial.T && gameObject.activeSelf)
		{
			if(hasRotated)	// do not rotate twice on the track
				return;
			// Only T segments that are still active and have not yet rotated get this far.
			float distanceTrackA = GetDistanceToTPivot (GameManager.SharedInstance().minigame02Manager.players [0].mTransform.forward);
			
			// The window is the absolute distance up to swipeDistance, doubled during the tutorial
			// (15 becomes 30). It also needs the manager to be neither rotated nor mid-rotation.
			if (Mathf.Abs (distanceTrackA) <= GameManager.SharedInstance().levelManager.swipeDistance * (GameManager.SharedInstance().isTutorialActive ? 2 : 1) && !GameManager.SharedInstance().minigame02Manager.hasRotated && !GameManager.SharedInstance().minigame02Manager.isRotating) {
				// we're at the swipe area
				if(GameManager.SharedInstance().minigame02Manager.players[0].currentTurnDirection == PlayerController.turn.NONE)
				{
					// Runs only while the player has not picked a turn. Jump and crouch stay
					// locked until CheckPosition restores them after the track is passed.
					GameManager.SharedInstance().minigame02Manager.ActivateSwipe();

					// no jump
					GameManager.SharedInstance().minigame02Manager.players[0].canJump = false;
					// no crouch
					GameManager.SharedInstance().minigame02Manager.players[0].canCrouch = false;

					// increase hardness; lastSensitivity keeps the player's own (0 when none is kept)
					// until the turn gives it back
					if(Accelerometer.Instance.lastSensitivity == 0)
					{
						Accelerometer.Instance.lastSensitivity = Accelerometer.Instance.sensitivity;
						Accelerometer.Instance.sensitivity = 10;
					}
					
					// set last necessary direction to the right turn
					if(GameManager.SharedInstance().minigame02Manager.allowedDirections.Count < 1)
					{
						if(isL)
						{
							switch (LDir)
							{
								case Ldirection.RIGHT: GameManager.SharedInstance().minigame02Manager.allowedDirections.Add(PlayerController.turn.RIGHT); break;
								case Ldirection.LEFT: GameManager.SharedInstance().minigame02Manager.allowedDirections.Add(PlayerController.turn.LEFT); break;
							}
						}
						else
						{
							GameManager.SharedInstance().minigame02Manager.allowedDirections.Add(PlayerController.turn.RIGHT);
							GameManager.SharedInstance().minigame02Manager.allowedDirections.Add(PlayerController.turn.LEFT);
						}
					}
				}

				bool requirementMet = GetRequirement();

				// Rotation fires once the distance is within rotationDistance and under 10 and
				// GetRequirement passes. Negative distances also satisfy the first two tests.
				if(distanceTrackA <= GameManager.SharedInstance().levelManager.rotationDistance 
					&& distanceTrackA < 10
					&& requirementMet)
				{
					// inside the swipe area
					GameManager.SharedInstance().minigame02Manager.TtrackPivot = this;
					// Set before rotating, so the early return above stops a second rotation on
					// later frames.
					hasRotated = true;

					// A RIGHT turn gives +90 and a LEFT turn gives -90. On an L track, a turn
					// against the L's side is flipped to the L's side only under Invincibility.
					switch (GameManager.SharedInstance().minigame02Manager.players[0].currentTurnDirection)
					{
						case PlayerController.turn.RIGHT:
							if(isL)
							{
								if(LDir == Ldirection.RIGHT)
								{
									GameManager.SharedInstance().minigame02Manager.Rotate(+90);
								}
								else
								{
									if(GameManager.SharedInstance().Invincibility)
										GameManager.SharedInstance().minigame02Manager.Rotate(-90);
									else
										GameManager.SharedInstance().minigame02Manager.Rotate(+90);
								}
							}
							else
								GameManager.SharedInstance().minigame02Manager.Rotate(+90);
							break;
						case PlayerController.turn.LEFT:
							if(isL)
							{
								if(LDir == Ldirection.LEFT)
								{
									GameManager.SharedInstance().minigame02Manager.Rotate(-90);
								}
								else 
								{
									if(GameManager.SharedInstance().Invincibility)
										GameManager.SharedInstance().minigame02Manager.Rotate(+90);
									else
										GameManager.SharedInstance().minigame02Manager.Rotate(-90);
								}
							}
							else
								GameManager.SharedInstance().minigame02Manager.Rotate(-90);
							break;
						// With no turn chosen and none of the four boost or invincibility flags
						// set, no rotation happens.
						case PlayerController.turn.NONE:
							//if invincibility set throws you one L or R otherwise in straight direction
							if (GameManager.SharedInstance().Invincibility || GameManager.SharedInstance().ForcedInvincibility
								|| GameManager.SharedInstance().isBombBoostActive || GameManager.SharedInstance().isInitialBoostActive
								) 
							{
								if (isL)
								{
									if(LDir == Ldirection.RIGHT)
									{
										GameManager.SharedInstance().minigame02Manager.Rotate (90);
									}
									else if(LDir == Ldirection.LEFT)
									{
										GameManager.SharedInstance().minigame02Manager.Rotate (-90);
									}
									
								}
								else
								{
									// Picks the side from the player's lateral local offset, with
									// the sign flipped for each facing, and 0 or more gives +90.
									// For example, facing back with local x -0.5 gives correction
									// 0.5, so +90.
									float correction = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.x;
									if(GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward == Vector3.back)
										correction = -correction;
									else if(GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward == Vector3.right)
										correction = -GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.z;
									else if(GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward == Vector3.left)
										correction = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.localPosition.z;
									
									GameManager.SharedInstance().minigame02Manager.Rotate (correction >= 0 ? 90 : -90);
								}
							}
							
							break;
					}
					
					// Consumes the turn so that the next T starts without a pending direction.
					GameManager.SharedInstance().minigame02Manager.players[0].currentTurnDirection = PlayerController.turn.NONE;
				}
			}
		}
	}

	/// <summary>
	/// The track counts as passed once both its first and last ends are more than 25 units behind
	/// the player along the travel axis and it is active. For example, FRONT with the player at z
	/// 200 and ends at 160 and 174 passes, since both are below 175. Minigame types not listed here
	/// never pass.
	/// </summary>
	void CheckPosition(Vector3 forward)
	{
		bool requirement = false;

		switch (GameManager.SharedInstance().currentMinigameType)
		{
			case GameManager.minigameType.MINIGAME01:
			case GameManager.minigameType.MINIGAME04:
			{
				// MINIGAME01 and MINIGAME04 always measure along z, as FRONT does.
				if(ends[0].position.z < GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.z - 25f)
				{
					if(ends[ends.Count-1].position.z < GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.z - 25f && gameObject.activeSelf)
					{
						requirement = true;
					}
				}
			}break;
			case GameManager.minigameType.MINIGAME02:
			{
			switch (GameManager.SharedInstance().minigame02Manager.currentAxis)
			{
				case  Minigame02Manager.Axis.FRONT:
				{
					if(ends[0].position.z < GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.z - 25f)
					{
						if(ends[ends.Count-1].position.z < GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.z - 25f && gameObject.activeSelf)
						{
							requirement = true;
						}
					}
				}break;
				case Minigame02Manager.Axis.RIGHT:
				{
					if(ends[0].position.x < GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.x - 25f)
					{
						if(ends[ends.Count-1].position.x < GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.x - 25f && gameObject.activeSelf)
						{
							requirement = true;
						}
					}
				}break;
				case Minigame02Manager.Axis.LEFT:
				{
					if(ends[0].position.x > GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.x + 25f)
					{
						if(ends[ends.Count-1].position.x > GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.x + 25f && gameObject.activeSelf)
						{
							requirement = true;
						}
					}
				}break;
				case Minigame02Manager.Axis.BACK:
				{
					if(ends[0].position.z > GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.z + 25f)
					{
						if(ends[ends.Count-1].position.z > GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position.z + 25f && gameObject.activeSelf)
						{
							requirement = true;
						}
					}
				}break;
			}break;
			}
		}

		// Restores the jump and crouch locked during the swipe, resets rotation after a T segment,
		// and disables the track.
		if(requirement)
		{
			GameManager.SharedInstance().minigame02Manager.players[0].canJump = true;
			GameManager.SharedInstance().minigame02Manager.players[0].canCrouch = true;
			
			if(special == trackSpecial.T)
				GameManager.SharedInstance().minigame02Manager.RotationReset();
			GameManager.SharedInstance().levelManager.DisableTrack(this);
			// Forces the next Show to run Awake again.
			isInit = false;
			
		}
		
	}

	public void Show()
	{
		// Without a pool manager the track is left untouched.
		if(!GameManager.SharedInstance().poolManager)
			return;

		if(!isInit)
			Awake();
		
		if(!mTransform)
			mTransform = transform;

		if(!coinHolder && hasCoins)
			coinHolder = mTransform.Find("Coins");
		if(!powerupHolder)
			powerupHolder = mTransform.Find("PowerupSpots");

		// Tide objects go back to their start positions disabled, and Show does not enable them
		// again.
		for (int i = 0; i < tideObjects.Count; i++) {
			if(tideObjects[i])
			{
				tideObjects[i].GetInitPos();
				tideObjects[i].enabled = false;
			}
		}
		if(hasCoins)
		{
			for (int i = 0 ; i < coinList.Count ; i++)
			{
				if(coinList[i] != null)
				{
					coinList[i].Reset(true);
				}
			}
		}

		// Points every moving obstacle back to this track as its container.
		for (int i = 0 ; i < movingObstacles.Count ; i++)
		{
			if(movingObstacles[i] != null)
			{
				if(movingObstacles[i] == null)
				{
					movingObstacles = new List<MovingObstacle>();
					break;
				}
				movingObstacles[i].Container = this ;
			}
		}

		// Each coin row is unloaded before it is initialized, so a row is never set up twice on
		// top of itself.
		for (int i = 0 ; i < coinRows.Count ; i++)
		{
			if(coinRows[i] != null)
			{
				coinRows[i].Unload();
				coinRows[i].Initialize();
			}
		}

		// While the x2 coins powerup is active, coins get the double mesh; Reset swaps them back
		// to the single mesh.
		if(hasCoins && GameManager.SharedInstance().IsCoinsx2PowerupActive)
		{
			for (int i = 0; i < coinList.Count; ++i) 
			{
				if(coinList[i] && coinList[i].coinMesh && coinList[i].coinMesh.mesh)
					coinList[i].coinMesh.mesh = GameManager.SharedInstance().levelManager.coinDoubleMesh ;				
			}
		}

		// Clears powerups left from the previous Show. Unpicked ones return to the items pool
		// parent inactive, while picked ones are only dropped from the list.
		if(hasPowerups)
		{
			for (int i = 0 ; i < powerupList.Count ; i++)
			{
				if(powerupList[i])
				{
					if(!powerupList[i].mTransform)
						powerupList[i].mTransform = powerupList[i].transform;
					if(!powerupList[i].isPicked)
					{
						powerupList[i].mTransform.localEulerAngles = Vector3.zero;
						powerupList[i].mTransform.parent = GameManager.SharedInstance().poolManagerItems.mTransform;
						powerupList[i].gameObject.SetActive(false);
						//if ispicked -> do not add to pool !
					}
				}
			}
			powerupList.Clear();
		}
		if(canContainPowerups)
		{
			if(powerupHolder)
			{
				hasPowerups = false;
				for (int i = 0 ; i < powerupHolder.childCount ; i++)
				{
					// Rolls one type per spot, and NONE leaves that spot empty.
					Powerup.powerupType type = GameManager.SharedInstance().GetRandomPowerupType();
					if(type != Powerup.powerupType.NONE)
					{
						Powerup powerup = GameManager.SharedInstance().poolManagerItems.GetPowerup(type);
						// Each spawned MG2 boost raises boostsSpawned, and Reset lowers it again
						// if the boost was never picked.
						if(type == Powerup.powerupType.BOOSTMG2)
						{
							GameManager.SharedInstance().boostsSpawned++;
							//trigger ala delta animations
							if(powerup.alaDeltaHolder)
								powerup.alaDeltaHolder.SetTrigger("BOUNCE");
						}
						if(!powerup.mTransform)
							powerup.mTransform = powerup.transform;
						
						powerup.mTransform.parent = powerupHolder.GetChild(i).transform;
						powerup.mTransform.localPosition = Vector3.zero;
						powerup.mTransform.localEulerAngles = Vector3.zero;
						powerupList.Add(powerup);
										
						powerup.gameObject.SetActive(true);
						powerup.itemGlow.gameObject.SetActive(true);

						if(type == Powerup.powerupType.BOOSTMG1 || type == Powerup.powerupType.BOOSTMG4)
						{
							// lane assignment
							powerup.currentLane = PlayerController.lane.MIDDLE;
							// The lane comes from the spot's local x with a dead zone of ±0.05;
							// for example, -1.2 gives LEFT and 0.02 gives MIDDLE.
							if(powerup.mTransform.parent.localPosition.x < -0.05f)
								powerup.currentLane = PlayerController.lane.LEFT;
							else if(powerup.mTransform.parent.localPosition.x > 0.05f)
								powerup.currentLane = PlayerController.lane.RIGHT;
						}

						hasPowerups = true;
					}
				}
			}
		}

		// Diamonds from the previous Show go back under the pool manager hidden before new ones
		// are rolled, and none are placed during the tutorial.
		if(hasDiamonds)
		{
			for (int i = 0; i < diamondList.Count; i++) {
				if(diamondList[i])
				{
					diamondList[i].mTransform.parent = GameManager.SharedInstance().poolManager.mTransform;
					if(diamondList[i].coinRenderer)
						diamondList[i].coinRenderer.enabled = false;
					if(diamondList[i].glow)
						diamondList[i].glow.gameObject.SetActive(false);
				}
			}
			diamondList.Clear ();
			if(!GameManager.SharedInstance().isTutorialActive && diamondHolder)
			{
				bool putDiamond = false;

				for (int i = 0 ; i < diamondHolder.childCount ; i++)
				{
					// Each spot rolls separately. Once the player owns diamonds or the reward flag
					// is set, the roll uses diamondProc. Otherwise it uses rewardDiamondProc and
					// sets the flag, so later spots fall back to diamondProc.
					if ((GameManager.SharedInstance().TotalDiamonds > 0 || GameManager.SharedInstance().diamondRewarded)
						&& UnityEngine.Random.value <= GameManager.SharedInstance().diamondProc)
					{
						putDiamond = true;
					}
					else if(GameManager.SharedInstance().TotalDiamonds == 0 && !GameManager.SharedInstance().diamondRewarded && UnityEngine.Random.value <= GameManager.SharedInstance().rewardDiamondProc)
					{
						putDiamond = true;
						GameManager.SharedInstance().diamondRewarded = true;
					}
				
					if(putDiamond)
					{
						Coin diamond = GameManager.SharedInstance().poolManagerItems.GetDiamond();
					
						if(!diamond.mTransform)
							diamond.mTransform = diamond.transform;
						
						diamond.mTransform.parent = diamondHolder.GetChild(i).transform;
						diamond.mTransform.localPosition = Vector3.zero;
						diamondList.Add(diamond);
					
						if(diamond.coinRenderer)
							diamond.coinRenderer.enabled = true;
						if(diamond.glow)
							diamond.glow.gameObject.SetActive(true);
					}
				
					// Cleared for each spot so one hit does not carry over to the next spot.
					putDiamond = false;
				}
			}
		}

		// Activated last, after all contents are in place.
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Returns the track to an inactive, reusable state. Passing false for disableDecoration keeps
	/// the attached decoration.
	/// </summary>
	public void Reset(bool disableDecoration=true)
	{
		if(!GameManager.SharedInstance().poolManager)
			return;
		
		if(!mTransform)
			mTransform = transform;
		
		if(!coinHolder && hasCoins)
			coinHolder = mTransform.Find("Coins");

		if(!powerupHolder)
			powerupHolder = mTransform.Find("PowerupSpots");
		
		// Restores the scale in case it was changed while the track was in use.
		mTransform.localScale = Vector3.one;

		// Lets this track rotate again the next time it is shown.
		hasRotated = false;
		for (int i = 0; i < tideObjects.Count; i++) {
			if(tideObjects[i])
			{
				tideObjects[i].GetInitPos();
				tideObjects[i].enabled = false;
			}
		}

		// Releases the decoration by marking it unused and hiding it, then drops the reference.
		if(decoration && disableDecoration)
		{
			if(decoration.GetComponent<Decoration>())
				decoration.GetComponent<Decoration>().isUsed = false;
			decoration.SetActive(false);

			decoration = null ;
		}

		// Picked powerups are neither returned nor counted; all are removed from the list.
		if(hasPowerups)
		{
			for (int i = 0 ; i < powerupList.Count ; i++)
			{
				if(powerupList[i] != null && !powerupList[i].isPicked)
				{
					if(!powerupList[i].mTransform)
						powerupList[i].mTransform = powerupList[i].transform;
					powerupList[i].mTransform.localEulerAngles = Vector3.zero;
					powerupList[i].mTransform.parent = GameManager.SharedInstance().poolManagerItems.mTransform;
					powerupList[i].gameObject.SetActive(false);
					//if ispicked -> do not add to pool !
					// An unpicked MG2 boost leaves the course with its track.
					if(powerupList[i].currentPowerupType == Powerup.powerupType.BOOSTMG2)
						GameManager.SharedInstance().boostsSpawned--;
				}
			}
			
			powerupList.Clear();
		}

		// Swaps the double mesh set by Show back to the single mesh.
		if(hasCoins)
		{
			if(GameManager.SharedInstance().IsCoinsx2PowerupActive)
			{
				for (int i = 0; i < coinList.Count; ++i) 
				{
					if(coinList[i] != null && coinList[i].coinMesh != null && coinList[i].coinMesh.mesh != null)
						coinList[i].coinMesh.mesh = GameManager.SharedInstance().levelManager.coinSingleMesh ;				
				}
			}
		}

		// Diamonds are only hidden here. They stay parented to their spots and listed until the
		// next Show returns them to the pool.
		if(hasDiamonds)
		{
			for (int i = 0; i < diamondList.Count; i++) 
			{
				if(diamondList[i] != null)
				{
					if(diamondList[i].coinRenderer)
						diamondList[i].coinRenderer.enabled = false;
					if(diamondList[i].glow)
						diamondList[i].glow.gameObject.SetActive(false);
				}
			}
		}

		for (int i = 0 ; i < coinRows.Count ; i++)
		{
			if(coinRows[i] != null)
			{
				coinRows[i].Unload();
			}
		}
		
		children.Clear();

		// Stops each moving obstacle by calling DisableMovement with true.
		for (int i = 0 ; i < movingObstacles.Count ; i++)
		{
			if(movingObstacles[i])
				movingObstacles[i].DisableMovement(true);
		}

		// Deactivated last, after every pickup has been handed back.
		gameObject.SetActive(false);
	}
}
