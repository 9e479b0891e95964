//========================================
// Namespaces
//========================================
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the scene's pools of track pieces, decorations, diamonds and powerups, plus coins made on
/// demand, and hands out entries not in use. Track getters pick a candidate, check that it is off
/// the course, and attach a free decoration matched to the minigame and the track's loop size.
/// </summary>
public class PoolManager : MonoBehaviour
{
	//========================================
	// Public Variables
	//========================================
	public static PoolManager Instance;

	[HideInInspector]
	public Transform mTransform;

	public Transform trackHolder;

	public Transform skybox;

	public Animator sea;

	public Material[] worldMaterials;

	public List<Material> materialsNonAlpha;
	public List<Material> materialsAlpha;

	/// <summary>
	/// Returned as is by GetRandomRespawnTrack while the tutorial is active, with no check of
	/// whether the track is already on the course.
	/// </summary>
	public Track tutorialRespawnM01;
	public Track tutorialRespawnM02;
	public Track tutorialRespawnM04;

	/// <summary>
	/// One cannon track per minigame, chosen in GetCannonTrack by the requested type and in
	/// GetTrack(Track) by the current minigame type.
	/// </summary>
	public Track cannonTrackM01;
	public Track cannonTrackM02;
	public Track cannonTrackM04;

	/// <summary>
	/// Paired with the matching cannon track in GetCannonTrack; a random decoration is fetched only
	/// when the matching slot is null.
	/// </summary>
	public GameObject cannonMG1Deco;
	public GameObject cannonMG2Deco;
	public GameObject cannonMG4Deco;

	/// <summary>
	/// Respawn pools, one per minigame, walked for an entry not in the level manager's track list.
	/// </summary>
	public List<Track> respawnTracks01 = new List<Track>();
	public List<Track> respawnTracks02 = new List<Track>();
	public List<Track> respawnTracks04 = new List<Track>();
	/// <summary>
	/// Used in place of respawnTracks04 when GetRandomRespawnTrack is called with mustBeEmpty for
	/// MINIGAME04.
	/// </summary>
	public List<Track> emptyTracks04 = new List<Track>();

	/// <summary>
	/// Each difficulty falls back to the other list when its own is empty, so the two lists
	/// together must hold at least one track.
	/// </summary>
	public List<Track> easyObstacleTracks = new List<Track>();
	public List<Track> hardObstacleTracks = new List<Track>();

	public List<Track> easyHoleTracks = new List<Track>();
	public List<Track> hardHoleTracks = new List<Track>();

	/// <summary>
	/// Boat requests that find nothing here fall back to the dock list; dock requests then return
	/// null.
	/// </summary>
	public List<Track> trampolineDockTracks = new List<Track>();
	public List<Track> trampolineBoatTracks = new List<Track>();
   
	public List<Track> easyWaterTracks = new List<Track>();
	public List<Track> hardWaterTracks = new List<Track>();
                   
	/// <summary>
	/// Drawn from by GetRandomTTrack and searched by name in GetTrack for T requests of EASY or
	/// HARD difficulty.
	/// </summary>
	public List<Track> TTracks = new List<Track>();
	/// <summary>
	/// Matched by their switchFrom and switchTo pair, or by name in GetTrack.
	/// </summary>
	public List<Track> switchTracks = new List<Track>();
	/// <summary>
	/// Rebuilt by SortTutorialTracks from the three lists below in the order of the game's minigame
	/// sequence.
	/// </summary>
	internal List<Track> tutorialTracks = new List<Track>();
    public List<Track> tutorialTracksM01 = new List<Track>();
    public List<Track> tutorialTracksM02 = new List<Track>();
    public List<Track> tutorialTracksM04= new List<Track>();


    /// <summary>
    /// Whole warmup decorations per minigame; picked at random without marking, and deactivated in
    /// bulk by DisableWarmupDecoration.
    /// </summary>
    public List<GameObject> warmupDecorationMG1 = new List<GameObject>();
    public List<GameObject> warmupDecorationMG2 = new List<GameObject>();
    public List<GameObject> warmupDecorationMG4 = new List<GameObject>();
	#region MG1 decorations
	/// <summary>
	/// Decoration lists are chosen by minigame and by the track's trackLoops value; an entry is
	/// marked isUsed when handed out.
	/// </summary>
	public List<GameObject> decorationMG1_3= new List<GameObject>();
	public List<GameObject> decorationMG1_6= new List<GameObject>();
	public List<GameObject> decorationMG1_9= new List<GameObject>();
	public List<GameObject> decorationMG1_12= new List<GameObject>();
	public List<GameObject> decorationMG1_15= new List<GameObject>();
	public List<GameObject> decorationMG1_18= new List<GameObject>();
	public List<GameObject> decorationMG1_24= new List<GameObject>();
	public List<GameObject> decorationMG1_30= new List<GameObject>();
	public List<GameObject> decorationMG1_36= new List<GameObject>();
	#endregion
	#region MG2 decorations
	public List<GameObject> decorationMG2_3= new List<GameObject>();
	public List<GameObject> decorationMG2_6= new List<GameObject>();
	public List<GameObject> decorationMG2_9= new List<GameObject>();
	public List<GameObject> decorationMG2_12= new List<GameObject>();
	public List<GameObject> decorationMG2_15= new List<GameObject>();
	public List<GameObject> decorationMG2_18= new List<GameObject>();
	public List<GameObject> decorationMG2_24= new List<GameObject>();
	public List<GameObject> decorationMG2_30= new List<GameObject>();
	public List<GameObject> decorationMG2_36= new List<GameObject>();
	/// <summary>
	/// Only MINIGAME02 has lists for the T, L_L and L_R loop kinds.
	/// </summary>
	public List<GameObject> decorationMG2_T= new List<GameObject>();
	public List<GameObject> decorationMG2_L_L= new List<GameObject>();
	public List<GameObject> decorationMG2_L_R= new List<GameObject>();
	#endregion
	#region MG4 decorations
	public List<GameObject> decorationMG4_3= new List<GameObject>();
	public List<GameObject> decorationMG4_6= new List<GameObject>();
	public List<GameObject> decorationMG4_9= new List<GameObject>();
	public List<GameObject> decorationMG4_12= new List<GameObject>();
	public List<GameObject> decorationMG4_15= new List<GameObject>();
	public List<GameObject> decorationMG4_18= new List<GameObject>();
	public List<GameObject> decorationMG4_24= new List<GameObject>();
	public List<GameObject> decorationMG4_30= new List<GameObject>();
	public List<GameObject> decorationMG4_36= new List<GameObject>();
	#endregion

	public List<Shape> easyWallsPrefabs = new List<Shape>();
	public List<Shape> hardWallsPrefabs = new List<Shape>();

	public Trampoline trampolinePrefab;
	public Trampoline goldenTrampolinePrefab;
	public int trampolineInstances;

	public Coin coinPrefab;
	public int coinInstances;

	/// <summary>
	/// Filled only by SpawnCoins, whose coins are parented under the game manager's coin path, not
	/// under this object.
	/// </summary>
	private List<Coin> coins = new List<Coin>();

	public Coin diamondPrefab;
	public int diamondInstances;

	/// <summary>
	/// Filled by SpawnDiamonds and scanned by GetDiamond for an entry whose renderer is disabled.
	/// </summary>
	public List<Coin> diamonds = new List<Coin>();

	public Powerup magnetPrefab;
	public Powerup boostMG1Prefab;
	public Powerup boostMG2Prefab;
	public Powerup boostMG4Prefab;
	public Powerup tempShieldPrefab;
	public Powerup coinsx2Prefab;
	public int powerupInstances;

	/// <summary>
	/// Each SpawnPowerups round adds powerupInstances copies of each of the six powerup types, all
	/// inactive.
	/// </summary>
	public List<Powerup> powerups = new List<Powerup>();



	//========================================
	// Public Enums
	//========================================
	public enum trackSpawnType
	{
		EVERYTHING,
		OBSTACLE_TRACKS_ONLY,
		HOLE_TRACKS_ONLY,
		T_TRACKS_ONLY,
		RESPAWN_TRACKS_ONLY,
		SWITCH_TRACKS_ONLY,
		TRAMPOLINE_TRACKS_ONLY,
		TUTORIAL_TRACKS_ONLY,
		WATER_TRACKS_ONLY,
        TUTORIAL_TRACKS_M01_ONLY,
        TUTORIAL_TRACKS_M02_ONLY,
        TUTORIAL_TRACKS_M04_ONLY,
	}

    //========================================
    // Methods
    //========================================
    #region ITEMS
    public void SpawnCoins(int numCoins)
	{
		Coin coin = null;

		// Each coin is reset with false before pooling; GetCoin later resets a reused coin with
		// true when handing it out.
		for (int i = 0; i < numCoins; i++)
		{
			coin = Instantiate(coinPrefab) as Coin;
			coin.transform.parent = GameManager.SharedInstance().coinPath.transform;
			coin.Reset(false);
			coins.Add(coin);
		}
	}
    #endregion
    /// <summary>
    /// Only MINIGAME01, MINIGAME02 and MINIGAME04 map to a track here. A track that already has a
    /// decoration just has it reactivated. Otherwise its paired cannon decoration, or a random one,
    /// is attached.
    /// </summary>
    public Track GetCannonTrack(GameManager.minigameType type)
    {
        Track track = null;
        GameObject deco = null;

        switch (type)
        {
            case GameManager.minigameType.MINIGAME01:
                track = cannonTrackM01;
                deco = cannonMG1Deco;
                break;
            case GameManager.minigameType.MINIGAME02:
                track = cannonTrackM02;
                deco = cannonMG2Deco;
                break;
            case GameManager.minigameType.MINIGAME04:
                track = cannonTrackM04;
                deco = cannonMG4Deco;
                break;
        }

        // A decoration that is already attached is reused, so repeated calls do not stack
        // decorations on one track.
        if (track.decoration == null)
        {
            if (deco == null)
            {
                // GetRandomDecoration returns null when no free decoration fits the loop size; the
                // track is then returned bare.
                deco = GetRandomDecoration(type,track);
            }
            if (deco != null && track != null)
            {
                // The decoration becomes a child placed at the track's origin with zero rotation,
                // so it moves with the track.
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);
            }
        }
        else
        {
            track.decoration.SetActive(true);
        }
            
        return track;
    }

    /// <summary>
    /// Picks an obstacle track by difficulty and decorates it with MINIGAME01 decorations. The
    /// first random pick is accepted when its GameObject is inactive. Otherwise the walk below
    /// looks for a track not in the level manager's track list.
    /// </summary>
    public Track GetRandomObstacleTrack(Track.trackDifficulty difficulty)
	{
		List<Track> tracksList = new List<Track>();

		// Falls back to the other difficulty's list when the requested one is empty.
		switch (difficulty)
		{
			case Track.trackDifficulty.EASY:
				tracksList = easyObstacleTracks;
				if (tracksList.Count == 0)
				{
					tracksList = hardObstacleTracks;
				}
				break;
			case Track.trackDifficulty.HARD:
				tracksList = hardObstacleTracks;
				if (tracksList.Count == 0)
				{
					tracksList = easyObstacleTracks;
				}
				break;
		}

		int tries = 0;

		// Random start index in [0, Count), since the int overload of Random.Range excludes the
		// upper bound.
		int i = UnityEngine.Random.Range(0, tracksList.Count);
	
		Track track = tracksList[i];

		// The first pick is judged by its active flag; the later walk is judged by membership in
		// the level manager's track list instead.
		if (!track.gameObject.activeSelf)
		{
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME01, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);
            }
			return track;
		}
		// Walks from the next index with wraparound for at most Count steps. With Count 4 and a
		// start at 2, it checks 3, 0, 1 and then 2.
		do
		{
			i++;
			tries++;
			if (i >= tracksList.Count)
			{
				i = 0;
			}
			if (!GameManager.SharedInstance().levelManager.trackList.Contains(tracksList[i]))
			{
				track = tracksList[i];
				break;
			}
		}
		
		while(tries < tracksList.Count);

        // When the walk finds no free entry, track still holds the first pick, so that track is
        // the one decorated and returned.
        if (track != null)
        {
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME01, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);

            }
			
            return track;
		}

		return null;
	}

	/// <summary>
	/// Follows the same steps as GetRandomObstacleTrack, over the hole lists, and decorates with
	/// MINIGAME02 decorations.
	/// </summary>
	public Track GetRandomHoleTrack(Track.trackDifficulty difficulty)
	{
		List<Track> tracksList = new List<Track>();

		switch (difficulty)
		{
			case Track.trackDifficulty.EASY:
				tracksList = easyHoleTracks;
				if (tracksList.Count == 0)
				{
					tracksList = hardHoleTracks;
				}
				break;
			case Track.trackDifficulty.HARD:
				tracksList = hardHoleTracks;
				if (tracksList.Count == 0)
				{
					tracksList = easyHoleTracks;
				}
				break;
		}
		
		int tries = 0;
		int i = UnityEngine.Random.Range(0, tracksList.Count);
		
		Track track = tracksList[i];

		if (!track.gameObject.activeSelf)
		{
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME02, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;
                track.decoration = deco;

                track.decoration.SetActive(true);
            }
            return track;
		}
		do
		{
			i++;
			tries++;
			if (i >= tracksList.Count)
			{
				i = 0;
			}
			if (!GameManager.SharedInstance().levelManager.trackList.Contains(tracksList[i]))
			{
				track = tracksList[i];
				break;
			}
		}
		
		while(tries < tracksList.Count);

        if (track != null)
        {
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME02, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);
            }
            return track;
        }

		return null;
	}
    /// <summary>
    /// Follows the same steps as GetRandomObstacleTrack, over the water lists, and decorates with
    /// MINIGAME04 decorations.
    /// </summary>
    public Track GetRandomSwimTrack(Track.trackDifficulty difficulty)
    {
        List<Track> tracksList = new List<Track>();

        switch (difficulty)
        {
            case Track.trackDifficulty.EASY:
                tracksList = easyWaterTracks;
                if (tracksList.Count == 0)
                {
                    tracksList = hardWaterTracks;
                }
                break;
            case Track.trackDifficulty.HARD:
                tracksList = hardWaterTracks;
                if (tracksList.Count == 0)
                {
                    tracksList = easyWaterTracks;
                }
                break;
        }

        int tries = 0;
        int i = UnityEngine.Random.Range(0, tracksList.Count);
        
        Track track = tracksList[i];

        if (!track.gameObject.activeSelf)
        {
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME04, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);
            }
            return track;
        }
        do
        {
            i++;
            tries++;
            if (i >= tracksList.Count)
            {
                i = 0;
            }
            if (!GameManager.SharedInstance().levelManager.trackList.Contains(tracksList[i]))
            {
                track = tracksList[i];
                break;
            }
        }
        
        while(tries < tracksList.Count);

        if (track != null)
        {
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME04, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;
                track.decoration = deco;

                track.decoration.SetActive(true);
            }
            return track;
        }

        return null;
    }

	/// <summary>
	/// Picks a trampoline track from the boat or dock list and attaches no decoration.
	/// </summary>
	public Track GetRandomTrampolineTrack(bool isBoat)
	{
		List<Track> tracksList = new List<Track>();

		if (isBoat) tracksList = trampolineBoatTracks;
		else tracksList = trampolineDockTracks;

		int tries = 0;
		// With an empty list, Random.Range(0, 0) gives 0 and the Count check below fails. A boat
		// request then retries on the dock list, and a dock request returns null.
		int i = UnityEngine.Random.Range(0, tracksList.Count);

        Track track = null;
        if (tracksList.Count > i) track = tracksList[i];
        else
        {
            if (isBoat) return GetRandomTrampolineTrack(false);
            return null;
        }

		// An inactive first pick is returned at once, without the track list check.
		if (!track.gameObject.activeSelf)
		{
			return track;
		}
		// The first pick is on the course: only a free track from the walk is handed out.
		track = null;
		do
		{
			i++;
			tries++;
			if (i >= tracksList.Count)
			{
				i = 0;
			}
			if (!GameManager.SharedInstance().levelManager.trackList.Contains(tracksList[i]))
			{
                track = tracksList[i];
				break;
			}
		}
		
		while(tries < tracksList.Count);

		// Unity's implicit bool on the track is false for null, so the check succeeds only when
		// the walk found a free track.
		if (track)
		{
			return track;
		}

		// A boat request that finds nothing free retries once on the dock list, which returns null
		// if it fails too.
		if (isBoat) return GetRandomTrampolineTrack(false);
		else return null;
	}

	/// <summary>
	/// Picks a T track and decorates it with MINIGAME02 decorations. Each successful pick
	/// increments the level manager's TTracksSpawned counter, so a call that returns null leaves
	/// the counter unchanged.
	/// </summary>
	public Track GetRandomTTrack()
	{
		int tries = 0;
		int i = UnityEngine.Random.Range(0, TTracks.Count);
		
		Track track = TTracks[i];

		if (!track.gameObject.activeSelf)
		{
            // Counted before decorating, on both the inactive first pick and the walk result.
            GameManager.SharedInstance().levelManager.TTracksSpawned++;
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME02, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);
            }
            return track;
		}
		// The first pick is on the course: only a free track from the walk is handed out.
		track = null;
		do
		{
			i++;
			tries++;
			if (i >= TTracks.Count)
			{
				i = 0;
			}
			if (!GameManager.SharedInstance().levelManager.trackList.Contains(TTracks[i]))
			{
				track = TTracks[i];
				break;
			}
		}
		
		while(tries < TTracks.Count);
		
		if (track)
		{
			GameManager.SharedInstance().levelManager.TTracksSpawned++;
            GameObject deco = GetRandomDecoration(GameManager.minigameType.MINIGAME02, track);
            if (deco != null)
            {
                deco.transform.parent = track.transform;
                deco.transform.localPosition = Vector3.zero;
                deco.transform.localEulerAngles = Vector3.zero;

                track.decoration = deco;

                track.decoration.SetActive(true);
            }

		    return track;
		}
		
		return null;
	}

	/// <summary>
	/// Chooses a respawn track for a minigame. RANDOM resolves the minigame from game state, and
	/// the tutorial forces the fixed tutorial track. The result gets canContainPowerups and a
	/// decoration for the same minigame.
	/// </summary>
	public Track GetRandomRespawnTrack(bool canContainPowerups, bool mustBeEmpty = false, GameManager.minigameType type = GameManager.minigameType.RANDOM, bool newGame = false)
	{
		Track track = null;
        List<Track> tracksList = null;
		int tries = 0;

        // For RANDOM, a new game uses currentMinigameType. Otherwise an active boost uses
        // currentMinigameType, and otherwise currentMinigameSpawning.
        if (type == GameManager.minigameType.RANDOM)
        {
            GameManager.minigameType minigame;

            if (!newGame)
            {
                if (GameManager.SharedInstance().IsBoostActive)
                {
                    minigame = GameManager.SharedInstance().currentMinigameType;
                }
                else
                {
                    minigame = GameManager.SharedInstance().currentMinigameSpawning;
                }
            }
            else
            {
                minigame = GameManager.SharedInstance().currentMinigameType;
            }

            // Any minigame other than the three handled ones ends the call with null.
            switch (minigame)
            {
                case GameManager.minigameType.MINIGAME01:
                    if (GameManager.SharedInstance().isTutorialActive)
                    {
                        track = tutorialRespawnM01;
                    }
                    else
                    {
                        tracksList = respawnTracks01;
                    }
                    break;
                case GameManager.minigameType.MINIGAME02:
                    if (GameManager.SharedInstance().isTutorialActive)
                    {
                        track = tutorialRespawnM02;
                    }
                    else
                    {
                        tracksList = respawnTracks02;
                    }
                    break;
                case GameManager.minigameType.MINIGAME04:
                    if (GameManager.SharedInstance().isTutorialActive)
                    {
                        track = tutorialRespawnM04;
                    }
                    else
                    {
                        // MINIGAME04 is the only minigame with a separate pool for mustBeEmpty.
                        if (mustBeEmpty)
                        {
                            tracksList = emptyTracks04;
                        }
                        else
                        {
                            tracksList = respawnTracks04;
                        }
                    }
                    break;
                default:
                    return null;
            }
        }
        else
        {
            // An explicit type maps to the same tracks as the RANDOM branch above.
            switch (type)
            {
                case GameManager.minigameType.MINIGAME01:
                    if (GameManager.SharedInstance().isTutorialActive)
                    {
                        track = tutorialRespawnM01;
                    }
                    else
                    {
                        tracksList = respawnTracks01;
                    }
                    break;
                case GameManager.minigameType.MINIGAME02:
                    if (GameManager.SharedInstance().isTutorialActive)
                    {
                        track = tutorialRespawnM02;
                    }
                    else
                    {
                        tracksList = respawnTracks02;
                    }
                    break;
                case GameManager.minigameType.MINIGAME04:
                    if (GameManager.SharedInstance().isTutorialActive)
                    {
                        track = tutorialRespawnM04;
                    }
                    else
                    {
                        if (mustBeEmpty)
                        {
                            tracksList = emptyTracks04;
                        }
                        else
                        {
                            tracksList = respawnTracks04;
                        }
                    }
                    break;
                default:
                    return null;
            }
        }

		// The walk increments before checking, so the random index itself is tried last. With
		// Count 3 and a start at 1, the order is 2, 0, 1. A tutorial track skips this walk.
		if (tracksList != null)
		{
			int i = UnityEngine.Random.Range(0, tracksList.Count);

			do
			{
				i++;
				tries++;
				if (i >= tracksList.Count)
				{
					i = 0;
				}
				if (!GameManager.SharedInstance().levelManager.trackList.Contains(tracksList[i]))
				{
					track = tracksList[i];
					break;
				}
			}
			
			while(tries < tracksList.Count);
		}
		
		// track is non-null here either from the tutorial slot or from a free entry found by the
		// walk.
		if (track)
		{
			// Written on every returned track, so a reused track does not keep the flag from its
			// last use.
			track.canContainPowerups = canContainPowerups;
            GameObject deco = null; 
            if (track.decoration == null)
            {
                // The decoration's minigame is resolved like the RANDOM branch above, except that
                // the newGame flag is not considered.
                if (type == GameManager.minigameType.RANDOM)
                {
                    if (GameManager.SharedInstance().IsBoostActive)
                    {
                        deco = GetRandomDecoration(GameManager.SharedInstance().currentMinigameType, track);
                    }
                    else
                    {
                        deco = GetRandomDecoration(GameManager.SharedInstance().currentMinigameSpawning, track);
                    }
                }

                else
                {
                    deco = GetRandomDecoration(type, track);
                }
                if (deco != null)
                {
                    deco.transform.parent = track.transform;
                    deco.transform.localPosition = Vector3.zero;
                    deco.transform.localEulerAngles = Vector3.zero;

                    track.decoration = deco;

                    track.decoration.SetActive(true);
                }
            }
            else
            {
                track.decoration.SetActive(true);
            }
			return track;
		}
		
		return null;
	}

	/// <summary>
	/// Returns the first switch track in list order with the matching pair that is not in the level
	/// manager's track list, or null. A pair with equal ends has no switch track.
	/// </summary>
	public Track GetRandomSwitchTrack(GameManager.minigameType from, GameManager.minigameType to)
	{
        if (from == to)
        {
            return null;
        }

        for (int i = 0; i < switchTracks.Count; i++)
		{
            if (switchTracks[i].switchFrom == from && switchTracks[i].switchTo == to)
			{
                if (!GameManager.SharedInstance().levelManager.trackList.Contains(switchTracks[i]))
                {
                    return switchTracks[i];
                }
			}
		}

		return null;
	}

	/// <summary>
	/// Finds a track by name and kind. Names are compared up to the first '(', so an instance named
	/// "Bridge(Clone)" matches "Bridge". Only inactive tracks match. A hit is decorated for the
	/// minigame its content implies.
	/// </summary>
	public Track GetTrack(string trackName, Track.trackSpecial rectitude, Track.trackDifficulty difficulty, Track.trackContent content)
	{
		switch (rectitude)
		{
			case Track.trackSpecial.STRAIGHT:
		switch (difficulty)
		{
			case Track.trackDifficulty.EASY:
				switch (content)
				{
					case Track.trackContent.OBSTACLE:
						for (int i = 0; i < easyObstacleTracks.Count; i++)
						{
							// Split('(')[0] keeps the whole name when it has no '('.
							if (easyObstacleTracks[i].name.Split('(')[0] == trackName && !easyObstacleTracks[i].gameObject.activeSelf) 
							{
                                SetTrackDecoration(easyObstacleTracks[i], GameManager.minigameType.MINIGAME01);

                                return easyObstacleTracks[i];
							}
						}
						break;
					case Track.trackContent.HOLE:
						for (int i = 0; i < easyHoleTracks.Count; i++)
						{
							if (easyHoleTracks[i].name.Split('(')[0] == trackName && !easyHoleTracks[i].gameObject.activeSelf) 
							{
                                SetTrackDecoration(easyHoleTracks[i], GameManager.minigameType.MINIGAME02);

                                return easyHoleTracks[i];
							}
						}
						break;
					case Track.trackContent.WATER:
						for (int i = 0; i < easyWaterTracks.Count; i++)
						{
							if (easyWaterTracks[i].name.Split('(')[0] == trackName && !easyWaterTracks[i].gameObject.activeSelf) 
							{
                                SetTrackDecoration(easyWaterTracks[i], GameManager.minigameType.MINIGAME04);
                                return easyWaterTracks[i];
							}
						}
						break;
                    default:
                        break;
				}
				break;
			case Track.trackDifficulty.HARD:
				switch (content)
				{
					case Track.trackContent.OBSTACLE:
						for (int i = 0; i < hardObstacleTracks.Count; i++)
						{
							if (hardObstacleTracks[i].name.Split('(')[0] == trackName && !hardObstacleTracks[i].gameObject.activeSelf) 
							{
                                SetTrackDecoration(hardObstacleTracks[i], GameManager.minigameType.MINIGAME01);
                                return hardObstacleTracks[i];
							}
						}
						break;
					case Track.trackContent.HOLE:
						for (int i = 0; i < hardHoleTracks.Count; i++)
						{
							if (hardHoleTracks[i].name.Split('(')[0] == trackName && !hardHoleTracks[i].gameObject.activeSelf) 
							{
                                SetTrackDecoration(hardHoleTracks[i], GameManager.minigameType.MINIGAME02);

								return hardHoleTracks[i];
							}
						}
						break;
					case Track.trackContent.WATER:
						for (int i = 0; i < hardWaterTracks.Count; i++)
						{
							if (hardWaterTracks[i].name.Split('(')[0] == trackName && !hardWaterTracks[i].gameObject.activeSelf) 
							{
								SetTrackDecoration(hardWaterTracks[i], GameManager.minigameType.MINIGAME04);

								return hardWaterTracks[i];
							}
						}
						break;
					default:
						break;
				}
				break;
			// Tutorial tracks in a straight request are decorated for the minigame stored on the
			// track itself.
			case Track.trackDifficulty.TUTORIAL:
				for (int i=0; i<tutorialTracks.Count; i++)
				{
					if (tutorialTracks[i].name.Split('(')[0] == trackName && !tutorialTracks[i].gameObject.activeSelf) 
					{
						SetTrackDecoration(tutorialTracks[i], tutorialTracks[i].minigame);
						return tutorialTracks[i];
					}
				}
				break;
            default:
                break;
			}
			break;
			// T requests of EASY or HARD search TTracks; TUTORIAL ones search tutorialTracks. Both
			// are decorated with MINIGAME02 decorations.
			case Track.trackSpecial.T:
			switch (difficulty)
			{
				case Track.trackDifficulty.EASY:
				case Track.trackDifficulty.HARD:
					for (int i=0; i<TTracks.Count; i++)
					{
						if (TTracks[i].name.Split('(')[0] == trackName && !TTracks[i].gameObject.activeSelf) 
						{
                            SetTrackDecoration(TTracks[i], GameManager.minigameType.MINIGAME02);

							return TTracks[i];
						}
					}
					break;
               
				case Track.trackDifficulty.TUTORIAL:
					for (int i=0; i<tutorialTracks.Count; i++)
					{
						if (tutorialTracks[i].name.Split('(')[0] == trackName && !tutorialTracks[i].gameObject.activeSelf) 
						{
                            SetTrackDecoration(tutorialTracks[i], GameManager.minigameType.MINIGAME02);
							return tutorialTracks[i];
						}
					}
					break;
				default:
					break;
			}
			break;
			// Switch tracks are returned without a decoration.
			case Track.trackSpecial.SWITCH:
				for (int i=0; i<switchTracks.Count; i++)
				{
					if (switchTracks[i].name.Split('(')[0] == trackName && !switchTracks[i].gameObject.activeSelf) 
					{
						return switchTracks[i];
					}
				}
				break;
			// A respawn request ignores the name and returns a random respawn track that may hold
			// powerups, resolved as a RANDOM type.
			case Track.trackSpecial.RESPAWN:
				return GetRandomRespawnTrack(true, false);
            default:
				break;
		}

        // Reached only when no earlier case returned. CANNON content then falls back to the cannon
        // track of the minigame currently spawning, after logging the time to one decimal place.
        if (content == Track.trackContent.CANNON)
        {
            Debug.LogWarning(string.Format("{0} --> Tramo de cambio de mundo spawneado.", Time.time.ToString("n1")));
            return GetCannonTrack(GameManager.SharedInstance().currentMinigameSpawning);
        }
        else
        {
            // Any other miss clears the level manager's forced track before returning null.
            GameManager.SharedInstance().levelManager.ClearForcedTrack();
            return null;
        }
	}

	/// <summary>
	/// Gives back the pooled instance equal to the given track, decorating it where the track kind
	/// calls for it. Tutorial tracks are matched but not decorated.
	/// </summary>
	public Track GetTrack(Track track)
	{
        if (track.difficulty == Track.trackDifficulty.TUTORIAL)
		{
			for (int i=0; i<tutorialTracks.Count; i++)
			{
				if (tutorialTracks[i] == track) 
				{
					return tutorialTracks[i];
				}
			}
		}

        // Respawn tracks are looked up only in the MINIGAME01 respawn list, so a respawn track
        // from another list falls through to the checks below.
        if (track.special == Track.trackSpecial.RESPAWN)
		{
			for (int i=0; i<respawnTracks01.Count; i++)
			{
				if (respawnTracks01[i] == track) 
				{
                    SetTrackDecoration(respawnTracks01[i], respawnTracks01[i].minigame);

					return respawnTracks01[i];
				}
			}
		}
        // The cannon track is chosen by currentMinigameType, not by the track passed in.
        if (track.content == Track.trackContent.CANNON)
        {
            Track cannonTrack = null;
            switch (GameManager.SharedInstance().currentMinigameType)
            {
                case GameManager.minigameType.MINIGAME01:
                    cannonTrack = cannonTrackM01;
                    break;
                case GameManager.minigameType.MINIGAME02:
                    cannonTrack = cannonTrackM02;
                    break;
                case GameManager.minigameType.MINIGAME04:
                    cannonTrack = cannonTrackM04;
                    break;
            }
            SetTrackDecoration(cannonTrack, cannonTrack.minigame);

            return cannonTrack;
        }

        return null;
	}

    /// <summary>
    /// Hands out the first coin whose renderer exists and is disabled, resetting it with true. When
    /// none is free, it adds 25 coins and asks the game manager's poolManagerItems for a coin; when
    /// that reference is this pool, the search runs again over the new coins.
    /// </summary>
    public Coin GetCoin()
    {
        for(int i = 0; i < coins.Count; i++)
        {
            if (coins[i].coinRenderer != null && coins[i].coinRenderer.enabled == false)
            {
                coins[i].Reset(true);
                return coins[i];
            }
        }

        SpawnCoins(25);
        return GameManager.SharedInstance().poolManagerItems.GetCoin();
    }

    /// <summary>
    /// Works as GetCoin does, over the diamond pool, adding 5 diamonds when none is free.
    /// </summary>
    public Coin GetDiamond()
    {
        for (int i = 0; i < diamonds.Count; i++)
        {
			
            if (diamonds[i].coinRenderer != null && diamonds[i].coinRenderer.enabled == false)
            {
                diamonds[i].Reset(true);
                return diamonds[i];
            }
        }
        SpawnDiamonds(5);
        return GameManager.SharedInstance().poolManagerItems.GetDiamond();
    }

    /// <summary>
    /// Returns an inactive powerup of the requested type without activating it, so the caller owns
    /// activation. When none is free, it adds a full round of every type and asks poolManagerItems
    /// again.
    /// </summary>
    public Powerup GetPowerup(Powerup.powerupType type)
    {
        for (int i = 0; i < powerups.Count; i++)
        {
            if (powerups[i] != null && powerups[i].currentPowerupType == type && !powerups[i].gameObject.activeSelf)
            {
                return powerups[i];
            }
        }
        SpawnPowerups();
        return GameManager.SharedInstance().poolManagerItems.GetPowerup(type);
    }
    /// <summary>
    /// Returns a random warmup decoration for the minigame, or null for other types or an empty
    /// list. The pick is neither marked nor activated.
    /// </summary>
    public GameObject GetRandomWarmupDecorationTrack(GameManager.minigameType mgType)
    {
        switch (mgType)
        {
            case GameManager.minigameType.MINIGAME01:
                if (warmupDecorationMG1.Count > 0)
                    return warmupDecorationMG1[UnityEngine.Random.Range(0, warmupDecorationMG1.Count)];
                break;
            case GameManager.minigameType.MINIGAME02:
                if (warmupDecorationMG2.Count > 0)
                    return warmupDecorationMG2[UnityEngine.Random.Range(0, warmupDecorationMG2.Count)];
                break;
            case GameManager.minigameType.MINIGAME04:
                if (warmupDecorationMG4.Count > 0)
                    return warmupDecorationMG4[UnityEngine.Random.Range(0, warmupDecorationMG4.Count)];
                break;
        }
        return null;
    }

    /// <summary>
    /// Returns an unused decoration for the track's loop size and minigame and marks it used, or
    /// returns null. Callers attach and activate a non-null result themselves.
    /// </summary>
    public GameObject GetRandomDecoration(GameManager.minigameType minigame, Track track)
    {
        // A track that already carries a decoration gets it marked used and reactivated, and null
        // is returned, so callers skip attaching a second one.
        if (track.decoration != null)
        {
            track.decoration.GetComponent<Decoration>().isUsed = true;
            track.decoration.SetActive(true);
            return null;
        }

        
        List<GameObject> decos = null;

        // Minigames other than the three handled ones return null; a loop size without a list
        // leaves decos null, and the method also returns null.
        switch (minigame)
        {
            case GameManager.minigameType.MINIGAME01:
                switch(track.trackLoops)
                {
                    case Track.loops.L3:
                        decos = decorationMG1_3;
                        break;
                    case Track.loops.L6:
                        decos = decorationMG1_6;
                        break;
                    case Track.loops.L9:
                        decos = decorationMG1_9;
                        break;
                    case Track.loops.L12:
                        decos = decorationMG1_12;
                        break;
                    case Track.loops.L15:
                        decos = decorationMG1_15;
                        break;
                    case Track.loops.L18:
                        decos = decorationMG1_18;
                        break; 
                    case Track.loops.L24:
                        decos = decorationMG1_24;
                        break;
                    case Track.loops.L30:
                        decos = decorationMG1_30;
                        break;
                    case Track.loops.L36:
                        decos = decorationMG1_36;
                        break;
                    default:
                        break;
                }
                break;
            case GameManager.minigameType.MINIGAME02:
                switch(track.trackLoops)
                {
                    case Track.loops.L3:
                        decos = decorationMG2_3;
                        break;
                    case Track.loops.L6:
                        decos = decorationMG2_6;
                        break;
                    case Track.loops.L9:
                        decos = decorationMG2_9;
                        break;
                    case Track.loops.L12:
                        decos = decorationMG2_12;
                        break;
                    case Track.loops.L15:
                        decos = decorationMG2_15;
                        break;
                    case Track.loops.L18:
                        decos = decorationMG2_18;
                        break; 
                    case Track.loops.L24:
                        decos = decorationMG2_24;
                        break;
                    case Track.loops.L30:
                        decos = decorationMG2_30;
                        break;
                    case Track.loops.L36:
                        decos = decorationMG2_36;
                        break;
                    case Track.loops.T:
                        decos = decorationMG2_T;
                        break;
                    case Track.loops.L_L:
                        decos = decorationMG2_L_L;
                        break;
                    case Track.loops.L_R:
                        decos = decorationMG2_L_R;
                        break;
                    default:
                        break;
                }
                break;
            case GameManager.minigameType.MINIGAME04:
                switch(track.trackLoops)
                {
                    case Track.loops.L3:
                        decos = decorationMG4_3;
                        break;
                    case Track.loops.L6:
                        decos = decorationMG4_6;
                        break;
                    case Track.loops.L9:
                        decos = decorationMG4_9;
                        break;
                    case Track.loops.L12:
                        decos = decorationMG4_12;
                        break;
                    case Track.loops.L15:
                        decos = decorationMG4_15;
                        break;
                    case Track.loops.L18:
                        decos = decorationMG4_18;
                        break; 
                    case Track.loops.L24:
                        decos = decorationMG4_24;
                        break;
                    case Track.loops.L30:
                        decos = decorationMG4_30;
                        break;
                    case Track.loops.L36:
                        decos = decorationMG4_36;
                        break;
                    default:
                        break;
                }
                break;
            default:
                return null;
        }

        GameObject candidate = null;
        int count = 0;

        if (decos != null && decos.Count > 0)
        {
            // Random start in [0, Count).
            int i = UnityEngine.Random.Range(0,decos.Count);

            // Wraps from a random start and checks up to Count + 1 entries. Null entries keep the
            // previous candidate.
            do
            {
                if (i >= decos.Count)
                {
                    i = 0;
                }
                if (decos[i])
                {
                    candidate = decos[i];
                }
                i++;
                count++;
            } while ((!candidate || candidate.GetComponent<Decoration>().isUsed) && count <= decos.Count);

            // Count 3 allows up to 4 checks. A free decoration found on check k leaves count at k,
            // so it is accepted only when k is 3 or less; a hit on the fourth check is rejected.
            if (count <= decos.Count && candidate && !candidate.GetComponent<Decoration>().isUsed)
            {
                candidate.GetComponent<Decoration>().isUsed = true;
                return candidate;
            }
        }
        return null;
    }

    /// <summary>
    /// Attaches a fresh decoration from GetRandomDecoration at the track's origin. When that
    /// returns null, the track is left as it is, including any decoration it already carried.
    /// </summary>
    private void SetTrackDecoration(Track track, GameManager.minigameType decoType)
    {
        GameObject deco = GetRandomDecoration(decoType, track);
        if (deco != null)
        {
            deco.transform.parent = track.transform;
            deco.transform.localPosition = Vector3.zero;
            deco.transform.localEulerAngles = Vector3.zero;

            track.decoration = deco;

            track.decoration.SetActive(true);
        }
    }

    /// <summary>
    /// RANDOM deactivates the warmup decorations of all three minigames. The three handled
    /// minigames deactivate their own list, and any other type changes nothing.
    /// </summary>
    public void DisableWarmupDecoration(GameManager.minigameType mgType)
    {
        List<GameObject> decoList = null;

        if (mgType == GameManager.minigameType.RANDOM)
        {
            for (int i = 0; i < warmupDecorationMG1.Count; i++) 
            {
                warmupDecorationMG1[i].SetActive(false);
            }
            for (int i = 0; i < warmupDecorationMG2.Count; i++) 
            {
                warmupDecorationMG2[i].SetActive(false);
            }
            for (int i = 0; i < warmupDecorationMG4.Count; i++) 
            {
                warmupDecorationMG4[i].SetActive(false);
            }
            return;
        }

        // El resto...
        switch (mgType)
        {
            case GameManager.minigameType.MINIGAME01:
                decoList = warmupDecorationMG1;
                break;
            case GameManager.minigameType.MINIGAME02:
                decoList = warmupDecorationMG2;
                break;
            case GameManager.minigameType.MINIGAME04:
                decoList = warmupDecorationMG4;
                break;
        }

        if (decoList != null)
        {
            for (int i = 0; i < decoList.Count; i++) 
            {
                decoList[i].SetActive(false);
            }
        }
    }

    //========================================
    // Main Methods
    //========================================
    void Awake()
	{
		// Instance is set before Spawn so that code reached during spawning can already find this
		// pool.
		Instance = this;
		// Runs in Awake, before Start caches mTransform, which is why the spawn helpers fill
		// mTransform themselves.
		Spawn();
	}

	// Use this for initialization
	void Start()
	{
		// The pool and everything parented under it survive scene loads.
		DontDestroyOnLoad(gameObject);
		mTransform = transform;
	}

	/// <summary>
	/// New diamonds are parented under this object and reset with false; GetDiamond resets a reused
	/// diamond with true.
	/// </summary>
	private void SpawnDiamonds(int numDiamonds)
	{
		Coin diamond = null;

		// Needed because Awake calls Spawn before Start has cached the transform.
		if (!mTransform) {
			mTransform = transform;
		}

		for (int i = 0; i < numDiamonds; i++)
		{
			diamond = Instantiate(diamondPrefab) as Coin;
			diamond.transform.parent = mTransform;
			diamond.Reset(false);
			diamonds.Add(diamond);
		}
	}

	/// <summary>
	/// Adds powerupInstances rounds of the six powerup types, each inactive, parented under this
	/// object and tagged with its type so GetPowerup can match it.
	/// </summary>
	private void SpawnPowerups()
	{

		Powerup powerup = null;

		if (!mTransform) {
			mTransform = transform;
		}

		// Each round adds six entries, so with powerupInstances 2 the list grows by 12.
		for (int i = 0; i < powerupInstances; i++)
		{
			powerup = Instantiate(magnetPrefab) as Powerup;
			powerup.transform.parent = mTransform;
			powerup.gameObject.SetActive(false);
			powerup.currentPowerupType = Powerup.powerupType.MAGNET;
			powerups.Add(powerup);

			powerup = Instantiate(boostMG1Prefab) as Powerup;
			powerup.transform.parent = mTransform;
			powerup.gameObject.SetActive(false);
			powerup.currentPowerupType = Powerup.powerupType.BOOSTMG1;
			powerups.Add(powerup);

			powerup = Instantiate(boostMG2Prefab) as Powerup;
			powerup.transform.parent = mTransform;
			powerup.gameObject.SetActive(false);
			powerup.currentPowerupType = Powerup.powerupType.BOOSTMG2;
			powerups.Add(powerup);

			powerup = Instantiate(boostMG4Prefab) as Powerup;
			powerup.transform.parent = mTransform;
			powerup.gameObject.SetActive(false);
			powerup.currentPowerupType = Powerup.powerupType.BOOSTMG4;
			powerups.Add(powerup);

			powerup = Instantiate(tempShieldPrefab) as Powerup;
			powerup.transform.parent = mTransform;
			powerup.gameObject.SetActive(false);
			powerup.currentPowerupType = Powerup.powerupType.SHIELD;
			powerups.Add(powerup);

			powerup = Instantiate(coinsx2Prefab) as Powerup;
			powerup.transform.parent = mTransform;
			powerup.gameObject.SetActive(false);
			powerup.currentPowerupType = Powerup.powerupType.COINSX2;
			powerups.Add(powerup);
		}
	}


	/// <summary>
	/// Fills the diamond and powerup pools once. Coins are not made here; GetCoin makes them on
	/// demand.
	/// </summary>
	public void Spawn(bool spawnDiamonds=true, bool spawnPowerups=true)
	{
		// Skipped on an object tagged PoolManager and on one that already has children, so a pool
		// that already holds its spawned items is not filled twice.
		if (!CompareTag("PoolManager") && transform.childCount == 0)
		{
			if (spawnPowerups){
				SpawnPowerups();
			}
			if (spawnDiamonds){
				SpawnDiamonds(diamondInstances);
			}
		}
	}

	/// <summary>
	/// Concatenates the per-minigame tutorial lists in the order of minigameSequence.
	/// resetTrackIndex[blockIndex] records where each block starts. For example, with the sequence
	/// MINIGAME02, MINIGAME01 and lists of 3 and 4 tracks, the starts are 0 and 3 and the total is
	/// 7. Entries of other types are skipped and take no slot in resetTrackIndex.
	/// </summary>
	public void SortTutorialTracks()
    {
		int trackCount = 0;
		int blockIndex = 0;
        // Cleared first so repeated calls rebuild the list rather than append to it.
        tutorialTracks.Clear();
        
		for (int i = 0; i < GameManager.SharedInstance().minigameSequence.Count; i++)
		{
			switch (GameManager.SharedInstance().minigameSequence[i])
			{
				case GameManager.minigameType.MINIGAME01:
					// Written before the block's tracks are added, so it holds the block's first
					// index. resetTrackIndex needs one slot for each entry of a handled minigame
					// in the sequence.
					GameManager.SharedInstance().tutorialManager.resetTrackIndex[blockIndex] = trackCount;
					blockIndex++;
					for (int j=0; j<tutorialTracksM01.Count; j++)
					{
						tutorialTracks.Add(tutorialTracksM01[j]);
						trackCount++;
					}
					break;
				case GameManager.minigameType.MINIGAME02:
					GameManager.SharedInstance().tutorialManager.resetTrackIndex[blockIndex] = trackCount;
					blockIndex++;
					for (int j=0; j<tutorialTracksM02.Count; j++)
					{
						tutorialTracks.Add(tutorialTracksM02[j]);
						trackCount++;
					}
					break;
				case GameManager.minigameType.MINIGAME04:
					GameManager.SharedInstance().tutorialManager.resetTrackIndex[blockIndex] = trackCount;
					blockIndex++;
					for (int j=0; j<tutorialTracksM04.Count; j++)
					{
						tutorialTracks.Add(tutorialTracksM04[j]);
						trackCount++;
					}
					break;
			}
		}
    }
}
