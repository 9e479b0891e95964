/*
 * Keeps a chain of pooled tracks in front of the player, adding new ones at open ends as old ones
 * are recycled. TrackSetup lays the first tracks, then AddNewTrack calls itself until trackList
 * holds maxNumTracks entries. DisableTrack and RemoveTrack unlink a passed track and refill from
 * openEnds. Tracks are linked through previousTrack and Children, and a T track forks into two
 * branches. The static forced fields and savedTrackList queue a specific track for the next spawn.
 * Counters limit how often T tracks and powerups appear, and FixedUpdate queues a minigame switch
 * track once the partial score is high enough.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Level manager that spawns, aligns and recycles the tracks
/// </summary>
public class LevelManager : MonoBehaviour 
{
		// Forced Track
		public static Track forcedTrack;
		/// <summary>
		/// These forced fields are static, so every LevelManager shares them. A spawn is forced
		/// while forcedTrackName is non-empty or forcedTrack is set. ClearForcedTrack resets only
		/// those two, so special, difficulty and content keep their last values, and
		/// SetupMinigameSwitch still reads forcedTrackSpecial afterwards.
		/// </summary>
		public static Track.trackSpecial forcedTrackSpecial;
		public static Track.trackDifficulty forcedTrackDifficulty;
		public static Track.trackContent forcedTrackContent;

		/// <summary>
		/// SwapCoins assigns one of these two meshes to every coin on the course.
		/// </summary>
		public  Mesh coinDoubleMesh;
		public  Mesh coinSingleMesh;

		// Public variables

		public  int maxNumTracks = 5;

		/// <summary>
		/// Ordered oldest first. DisableTrack and RemoveTrack take entries out, and several places
		/// read fixed positions: entries 0 and 1 for the UI, entries 1 and 2 for particles, and
		/// entries 2 and 3 for obstacles.
		/// </summary>
		public  List<Track> trackList = new List<Track>(); //List of tracks in the game

		/// <summary>
		/// Summed from each added track's length. AddNewTrack skips the sum while
		/// isSwitchTrackPlaced is true, and TrackSetup treats zero as an empty level.
		/// </summary>
		public  float trackLength; //Length of the track that correspond to the distance traveled
	
	/// <summary>
	/// Queue of track descriptions read from the front, with entry 0 removed once it is used. A
	/// name is cut at its first '(', so "Hole03(Clone)" is looked up as "Hole03".
	/// </summary>
	internal  System.Collections.Generic.List<Track> savedTrackList = new List<Track>();
		/// <summary>
		/// The chance that each refill asks for a HARD track: with 0.2, Random.value falls below it
		/// about one time in five.
		/// </summary>
		public  float hardTrackProc = 0.2f;
		/// <summary>
		/// The value curTTrackProbability goes back to once no T track is left on the course.
		/// </summary>
		public  float TTrackProc = 0.5f;
		/// <summary>
		/// Zeroed whenever a T or switch track is placed or queued. Only GetRandomTrack reads it,
		/// and only for MINIGAME02.
		/// </summary>
		float curTTrackProbability;
		[HideInInspector]
		public  float boatTrackProc = 0.5f;
	/// <summary>
	/// Set to 1 when a T track spawns rather than counted up, and lowered by RemoveTrack when a T
	/// track is removed.
	/// </summary>
	internal int TTracksSpawned;

	public float swipeDistance = 50.0f;
	public float rotationDistance = 2f;

    /// <summary>
    /// Start value for the four curTracksWithout counters. IterateTracksToPlacePowerups also skips
    /// this many tracks after each track that received powerups.
    /// </summary>
    public int tracksWithoutPowerups = 3;
    /// <summary>
    /// Each of the four counters rises by one for every added track that has no powerup spots.
    /// Awake, ResetLevel and IterateTracksToPlacePowerups set them back to tracksWithoutPowerups.
    /// </summary>
    internal int curTracksWithoutMagnets;
    internal int curTracksWithoutBoosts;
	internal int curTracksWithoutShields;
	internal int curTracksWithoutCoinsx2;
		
	/// <summary>
	/// Tracks with nothing attached to their ends yet. AddNewTrack takes the parent out and puts in
	/// the new track, or both branches of a T.
	/// </summary>
	internal List<Track> openEnds = new List<Track>();

		[HideInInspector]
		public  bool isSwitchTrackPlaced;
		internal  Track.trackSpecial formerRect;
		internal  Track.trackDifficulty formerDiff;
		internal  Track.trackContent formerCont;
		[HideInInspector]
		public  bool placingSwitch; //Is a switch platform placed? Are we verifying?
		/// <summary>
		/// Trigger of the latest switch track, taken from the spawned track and exposed through
		/// MinigameSwitchTrigger.
		/// </summary>
		Transform minigameSwitchTrigger;
		[HideInInspector]
		public  bool isCannonTrackPlaced; //Is the station track placed?
		internal  string formerForced;
		/// <summary>
		/// An empty string means no named forced track is pending.
		/// </summary>
		public static string forcedTrackName = string.Empty;

		/// <summary>
		/// When true, tracks come from TestTrack.GetTestTrack and score-driven minigame switches
		/// are not queued.
		/// </summary>
		public bool testing;

		// Delegates

		public delegate void MinigameSwitch();

		// Private variables
		internal bool canShowFacebookSpots = true;

		/// <summary>
		/// Scratch value for SetSoftLanding, cleared after each coin path end is checked.
		/// </summary>
		private  Track softLandingHitTrack;
		/// <summary>
		/// Set when a switch is queued while more than one open end exists, so that a second switch
		/// track is queued for the other branch once the first one spawns.
		/// </summary>
		internal  bool twoSwitch;
		/// <summary>
		/// Raised by SetSoftLanding when a coin path end finds no track below it, and lowered when
		/// respawn tracks are placed or swapped in.
		/// </summary>
		private int needSoftTrack;

		[HideInInspector]
		public  bool isSwitchingMinigame;

		/// <summary>
		/// Leaderboard IDs for the current run. CheckFacebookSpot walks them from the last index
		/// down toward zero.
		/// </summary>
		private List<string> leaderboardUsersIDsCurrentGame;
		/// <summary>
		/// The next candidate checked by CheckFacebookSpot. A value of -1 means no candidates are
		/// left.
		/// </summary>
		internal  int facebookScoreIndex = 0;

		/// <summary>
		/// Entries scoring below this are passed over when the leaderboard manager's
		/// ignoreLowerEntries is set.
		/// </summary>
		[HideInInspector]
		public float maxScoreToCheck;
		/// <summary>
		/// Set when the player's score passes an entry, so the next approach check can show that
		/// entry as passed.
		/// </summary>
		private bool overPass;

		/// <summary>
		/// Sets up the first tracks of the level.
		/// </summary>
		/// <param name="newGame">If set to <c>true</c> the level belongs to a new game.</param>
		public void TrackSetup(bool newGame)
		{
			// T tracks are held at zero probability while the first tracks are built. They are
			// re-enabled at the end only if no T track was spawned; GetRandomTrack holds them back
			// while an MG2 boost is on the course.
			SetCurrentTTrackProbability(0f);

			// Warmup decoration only when the level is empty
			if (trackLength == 0f) 
			{
				// Warmup decorations are cleared with the RANDOM argument before one decoration
				// for the current minigame is fetched and shown.
				GameManager.SharedInstance().poolManager.DisableWarmupDecoration(GameManager.minigameType.RANDOM);
				GameObject warmupDecoration = GameManager.SharedInstance().poolManager.GetRandomWarmupDecorationTrack(GameManager.SharedInstance().currentMinigameType);
				if (warmupDecoration) 
				{
					warmupDecoration.SetActive(true);
				}
			}

			// Check if saved track list
			if (savedTrackList.Count > 0) 
			{
				// The first saved entry becomes the forced track, so the first track is taken from
				// the saved list rather than at random.
				SetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
				savedTrackList.RemoveAt(0);
			}

			// Get the first track
			Track trackToAdd;
			if (testing) 
			{
				// In testing the first track is a respawn track picked without minigame
				// restriction.
				trackToAdd = GameManager.SharedInstance().poolManager.GetRandomRespawnTrack(false, false, GameManager.minigameType.RANDOM, false);
			} 
			else 
			{
				if (GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning == 1) 
				{
					// Only forcedTrack is set here. The name test below still takes a random
					// respawn track, and the tutorial track is used by the following loop through
					// its forcedTrack branch.
					SetTrack(GameManager.SharedInstance().poolManager.tutorialTracks[0]);
				}

				if (string.IsNullOrEmpty(forcedTrackName)) 
				{
					trackToAdd = GameManager.SharedInstance().poolManager.GetRandomRespawnTrack(false, false, GameManager.minigameType.RANDOM, newGame);
				} 
				else 
				{
					if (forcedTrack == null) 
					{
						// A forced reference takes precedence over the forced name. Clearing right
						// after the lookup stops the same track from being forced again.
						trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(forcedTrackName, forcedTrackSpecial, forcedTrackDifficulty, forcedTrackContent);
					} 
					else 
					{
						trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(forcedTrack);
					}
					ClearForcedTrack();

					if (savedTrackList.Count > 0) 
					{
						// Chaining the next saved entry as forced keeps the saved sequence going.
						// The tutorial spawn phase is stepped back by one here.
						SetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
						savedTrackList.RemoveAt(0);
						GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning--;
					} 
					else if (GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.tutorialTracksSpawning) 
					{
						// Spawn the tutorial for the current minigame
						switch (GameManager.SharedInstance().currentMinigameType) 
						{
						case GameManager.minigameType.MINIGAME01:
							GameManager.SharedInstance().currentMinigameSpawning = GameManager.minigameType.MINIGAME01;
							break;
						case GameManager.minigameType.MINIGAME02:
							GameManager.SharedInstance().currentMinigameSpawning = GameManager.minigameType.MINIGAME02;
							break;
						case GameManager.minigameType.MINIGAME04:
							GameManager.SharedInstance().currentMinigameSpawning = GameManager.minigameType.MINIGAME04;
							break;
						}
						trackToAdd = GameManager.SharedInstance().poolManager.GetRandomRespawnTrack(false, false, GameManager.minigameType.RANDOM, false);
						GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning--;
						GameManager.SharedInstance().tutorialManager.GetTutorialPhase();
					}
				}
			}

			// A track counts as having no powerups when it may not hold them or has no
			// "PowerupSpots" child, and then all four counters rise.
			if (!trackToAdd.canContainPowerups || trackToAdd.transform.Find("PowerupSpots") == null) 
			{
				curTracksWithoutBoosts++;
				curTracksWithoutShields++;
				curTracksWithoutCoinsx2++;
				curTracksWithoutMagnets++;
			}

			// First track is the root
			trackToAdd.Show();
			// The root track has no parent and sits at local origin with no rotation, so every
			// later track is aligned from it.
			trackToAdd.previousTrack = null;
			trackToAdd.transform.localPosition = Vector3.zero;
			trackToAdd.transform.localEulerAngles = Vector3.zero;
			this.trackList.Add(trackToAdd);
			this.trackLength += trackToAdd.length;

			// Decoration particles play only in the Tokyo and Moscow worlds.
			if (AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo || AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow) 
			{
				if (trackToAdd.decoration) 
				{
					trackToAdd.decoration.GetComponent<Decoration>().PlayParticles();
				}
			}

			// Flare obstacles on the root are switched on right away. Later tracks get theirs as
			// they are added or reach entry 3.
			for (int i = 0; i < trackToAdd.flareObstacles.Count; i++) 
			{
				if (trackToAdd.flareObstacles[i]) 
				{
					trackToAdd.flareObstacles[i].ToggleFlare(true);
				}
			}

			// Add the following easy tracks
			for (int i = 0; i < maxNumTracks - 2; i++) 
			{
				// With maxNumTracks at 5 the outer loop runs for i = 0, 1 and 2, so three easy
				// tracks are added. The draw repeats while the picked instance is already in
				// trackList.
				do
				{
					if (testing) 
					{
						// In testing, every track in this loop comes from TestTrack.
						trackToAdd = TestTrack.GetTestTrack();
					} 
					else if (string.IsNullOrEmpty(forcedTrackName) && forcedTrack == null) 
					{
						switch (GameManager.SharedInstance().currentMinigameType) 
						{
						case GameManager.minigameType.MINIGAME01:
							trackToAdd = GameManager.SharedInstance().poolManager.GetRandomObstacleTrack(Track.trackDifficulty.EASY);
							break;
						case GameManager.minigameType.MINIGAME02:
							trackToAdd = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(Track.trackDifficulty.EASY);
							break;
						case GameManager.minigameType.MINIGAME04:
							trackToAdd = GameManager.SharedInstance().poolManager.GetRandomSwimTrack(Track.trackDifficulty.EASY);
							break;
						}
					} 
					else 
					{
						// Same forced pick as above. The next saved entry is queued, or the
						// tutorial phase moves on.
						if (forcedTrack == null) 
						{
							trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(forcedTrackName, forcedTrackSpecial, forcedTrackDifficulty, forcedTrackContent);
						} 
						else 
						{
							trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(forcedTrack);
						}
						ClearForcedTrack();

						if (savedTrackList.Count > 0) 
						{
							SetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
							savedTrackList.RemoveAt(0);
						} 
						else if (GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.tutorialTracksSpawning) 
						{
							GameManager.SharedInstance().tutorialManager.GetTutorialPhase();
						}
					}
				}
				while (trackList.Contains(trackToAdd));

				// No track available, continue from the last one
				if (!trackToAdd) 
				{
					// When no track comes back, the level is extended from the newest open end, or
					// else from the last list entry, with AddNewTrack, and setup returns early.
					// That early return skips the minigame switch check and the T probability
					// restore below. An empty list starts setup over with newGame false.
					if (openEnds.Count > 0) 
					{
						AddNewTrack(openEnds[openEnds.Count - 1], Track.trackDifficulty.EASY);
					} 
					else if (trackList.Count > 0) 
					{
						AddNewTrack(trackList[trackList.Count - 1], Track.trackDifficulty.EASY);
					} 
					else 
					{
						TrackSetup(false);
					}
					return;
				}

				// Same powerup-spot test as for the root track.
				if (!trackToAdd.canContainPowerups || trackToAdd.transform.Find("PowerupSpots") == null) 
				{
					curTracksWithoutBoosts++;
					curTracksWithoutShields++;
					curTracksWithoutCoinsx2++;
					curTracksWithoutMagnets++;
				}

				// Make track active and associate it with the last one
				trackToAdd.Show();
				// The parent is whatever trackList ended with, which after a T can be its added
				// hole branch.
				trackToAdd.previousTrack = trackList[trackList.Count - 1];
				trackList[trackList.Count - 1].Children.Add(trackToAdd);
				this.trackList.Add(trackToAdd);
				this.trackLength += trackToAdd.length;

				// In the tutorial the switch trigger is remembered so the tutorial can find it.
				if (trackToAdd.special == Track.trackSpecial.SWITCH) 
				{
					if (GameManager.SharedInstance().isTutorialActive) 
					{
						minigameSwitchTrigger = trackToAdd.minigameSwitchTrigger;
					}
					isSwitchTrackPlaced = true;
				}

				// A track following a T starts the coin path from it. An L track, or a T whose
				// difficulty is TUTORIAL, takes a single branch; otherwise a random easy hole
				// track is added as the second branch, and the two sit on the T's ends 0 and 1.
				if (trackToAdd.previousTrack.special == Track.trackSpecial.T) 
				{
					GameManager.SharedInstance().coinPath.SetPivot(trackToAdd);
					if (trackToAdd.isL || trackToAdd.previousTrack.difficulty == Track.trackDifficulty.TUTORIAL) 
					{
						AlignTrackToTTrack(new Track[]{trackToAdd}, trackToAdd.previousTrack);
					} 
					else 
					{
						// Second branch of the T track
						Track holeTrack = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(Track.trackDifficulty.EASY);
						holeTrack.Show();
						holeTrack.previousTrack = trackToAdd.previousTrack;
						trackToAdd.previousTrack.Children.Add(holeTrack);
						this.trackList.Add(holeTrack);
						holeTrack.gameObject.SetActive(true);
						AlignTrackToTTrack(new Track[]{trackToAdd, holeTrack}, trackToAdd.previousTrack);
					}
					// With a T on the course, no further T is picked until RemoveTrack brings the
					// probability back.
					SetCurrentTTrackProbability(0f);
					TTracksSpawned = 1;
				} 
				else 
				{
					// Non-T parents take the new track on their first end.
					AlignTrackToStraightTrack(trackToAdd, trackToAdd.previousTrack.ends[0]);
				}

				// Manage moving obstacles
				for (int j = 0; j < trackToAdd.movingObstacles.Count; j++) 
				{
					// Movement starts 0.25 seconds later through Invoke. The tutorial manager's
					// list gains each obstacle once.
					if (trackToAdd.movingObstacles[j]) 
					{
						trackToAdd.movingObstacles[j].Invoke("EnableMovement", 0.25f);
						if (GameManager.SharedInstance().isTutorialActive && !GameManager.SharedInstance().tutorialManager.movingObstacles.Contains(trackToAdd.movingObstacles[j])) 
						{
							GameManager.SharedInstance().tutorialManager.movingObstacles.Add(trackToAdd.movingObstacles[j]);
						}
					}
				}

				for (int j = 0; j < trackToAdd.flareObstacles.Count; j++) 
				{
					if (trackToAdd.flareObstacles[j] != null) 
					{
						trackToAdd.flareObstacles[j].ToggleFlare(true);
					}
				}

				if (AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo || AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow) 
				{
					// In Tokyo and Moscow, only the first track of this loop (i == 0) starts its
					// particles.
					if (i == 0 && trackToAdd.decoration) 
					{
						trackToAdd.decoration.GetComponent<Decoration>().PlayParticles();
					}
				}
			}

			// Only the last track of this loop is recorded as an open end. The fill loop below
			// extends the last list entry through AddNewTrack.
			openEnds.Add(trackToAdd);

			// Check if changing to next minigame
			if (GameManager.SharedInstance().PartialScore / 1.5f >= GameManager.SharedInstance().partialScoreLimitToChangeMinigame && !placingSwitch && !testing && !GameManager.SharedInstance().practiceMode)
			{
				// At setup the test divides PartialScore by 1.5, so it needs 1.5 times the limit:
				// with a limit of 300, a partial score of 450. The next sequence index wraps to 0
				// past the end.
				int index = GameManager.SharedInstance().currentMinigameSequenceIndex + 1;
				if (index >= GameManager.SharedInstance().minigameSequence.Count) 
				{
					index = 0;
				}
				SetupMinigameSwitch(GameManager.SharedInstance().currentMinigameType, GameManager.SharedInstance().minigameSequence[index]);
			}

			// Fill up the track list
			do
			{
				// HARD is picked with probability hardTrackProc (0.2 by default) and EASY otherwise.
				// The loop keeps adding until the list holds maxNumTracks entries.
				AddNewTrack(trackList[trackList.Count - 1], UnityEngine.Random.value < GameManager.SharedInstance().levelManager.hardTrackProc ? Track.trackDifficulty.HARD : Track.trackDifficulty.EASY);
			}
			while (trackList.Count < maxNumTracks);

			// T tracks are re-enabled only outside the tutorial, and only when no T track is
			// already on the course.
			if (!GameManager.SharedInstance().isTutorialActive && TTracksSpawned == 0) 
			{
				// The probability comes back only if no T track was placed while setting up.
				SetCurrentTTrackProbability(TTrackProc);
			}
		}

		/// <summary>
		/// Disables a track, detaches it from its neighbours and removes it from the level.
		/// </summary>
		/// <param name="track">Track.</param>
		public void DisableTrack(Track track)
		{
			// Unity's bool conversion also rejects a destroyed object.
			if (!track) 
			{
				return;
			}

			// Release the decoration
			if (track.decoration) 
			{
				// The decoration is marked unused, its particles are stopped, it is hidden and it
				// is unlinked, so it can be handed out again.
				track.decoration.GetComponent<Decoration>().isUsed = false;
				track.decoration.GetComponent<Decoration>().StopParticles();
				track.decoration.SetActive(false);
				track.decoration = null;
			}

			// Start the particles of the upcoming tracks
			if (AmbientManager.Instance.currentWorld == AmbientManager.world.Tokyo || AmbientManager.Instance.currentWorld == AmbientManager.world.Moscow) 
			{
				// The particles started are on the second and third list entries, each checked for
				// count and null first.
				if (trackList.Count > 1 && trackList[1] != null && trackList[1].decoration) 
				{
					trackList[1].decoration.GetComponent<Decoration>().PlayParticles();
				}
				if (trackList.Count > 2 && trackList[2] != null && trackList[2].decoration) 
				{
					trackList[2].decoration.GetComponent<Decoration>().PlayParticles();
				}
			}

			// Detach from the previous track
			if (track.previousTrack) 
			{
				// Only the removed track is taken out of the parent's children, and the parent
				// stays linked to its other branches.
				for (int i = 0; i < track.previousTrack.Children.Count; i++) 
				{
					if (track.previousTrack.Children[i] == track) 
					{
						track.previousTrack.Children.RemoveAt(i);
					}
				}
			}

			// Detach the children
			for (int i = 0; i < track.Children.Count; i++) 
			{
				// Only active children lose their parent link, but every child is dropped from
				// this track's list.
				if (track.Children[i].gameObject.activeSelf) 
				{
					track.Children[i].previousTrack = null;
				}
			}
			track.Children.Clear();

			// The track is reset with its decoration disabled before RemoveTrack takes it out of
			// the list and refills the open ends.
			track.Reset(true);
			RemoveTrack(track);
		}

		// Reset the level
		// <param name='disableDecoration'> Disable the decoration
		// </param>
		public void ResetLevel(bool disableDecoration = true) 
		{
			// An empty level returns early and keeps every counter and flag as it was.
			if (this.trackList.Count == 0) 
			{
				return;
			}

			for (int i = 0; i < this.trackList.Count; i++) 
			{
				if (this.trackList [i] != null) 
				{
					// Each track is reset before the lists are cleared, so none stays shown after
					// the reset.
					this.trackList [i].Reset (disableDecoration);
				}
			}

			if (!GameManager.SharedInstance().isTutorialActive) 
			{
				// Queuing a switch moved currentMinigameSequenceIndex forward to the target.
				// Walking back with wrap-around until the entry equals currentMinigameType undoes
				// that: with sequence [01, 02, 04], index 2 and current type 02, one step gives
				// index 1. The tutorial keeps its index.
				if (isSwitchTrackPlaced || placingSwitch) 
				{
					do
					{
						GameManager.SharedInstance().currentMinigameSequenceIndex--;
						if (GameManager.SharedInstance().currentMinigameSequenceIndex < 0) 
						{
							GameManager.SharedInstance().currentMinigameSequenceIndex = GameManager.SharedInstance().minigameSequence.Count - 1;
						}
					}
					while(GameManager.SharedInstance().currentMinigameType != GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex]);
				}
			}
			// Only the references are dropped here. The tracks were reset above and the
			// decorations handled by Reset.
			this.trackList.Clear();
			this.openEnds.Clear();


			curTracksWithoutMagnets = tracksWithoutPowerups;
            curTracksWithoutBoosts = tracksWithoutPowerups;
			curTracksWithoutShields = tracksWithoutPowerups;
			curTracksWithoutCoinsx2 = tracksWithoutPowerups;
			// Set directly rather than through SetCurrentTTrackProbability, so a TTrackProc above
			// 1 is kept as it is.
			this.curTTrackProbability = this.TTrackProc;
			if (!GameManager.SharedInstance().isTutorialActive) 
			{
				// In the tutorial a placed switch stays marked across resets.
				isSwitchTrackPlaced = false;
			}
			isSwitchingMinigame = false;
			placingSwitch = false;
			twoSwitch = false;
			TTracksSpawned = 0;
			// MG2 boosts counted on GameManager start again from zero, which again lets
			// GetRandomTrack pick T tracks.
			GameManager.SharedInstance().boostsSpawned = 0;
			canShowFacebookSpots = true;
			ClearForcedTrack();
			// SendMessage calls GetTestTrack on components of this GameObject. DontRequireReceiver
			// avoids an error when none has it.
			SendMessage("GetTestTrack", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// Clears the forced track.
		/// </summary>
		public void ClearForcedTrack()
		{
			// Only the reference and the name are cleared, which is enough to make the next spawn
			// random again.
			forcedTrack = null;
			forcedTrackName = string.Empty;
		}

		/// <summary>
		/// Sets the current t track probability. If it returns bigger than 1, it modulates.
		/// </summary>
		/// <param name="prob">Probability.</param>
		public void SetCurrentTTrackProbability(float prob)
		{
			// Values above 1 keep only their fractional part: 1.3 gives 0.3 and 2.0 gives 0.
			// Values at or below 1, negatives included, are stored unchanged.
			if (prob > 1f)
			{
				prob %= 1f;
			}
			curTTrackProbability = prob;
		}

		/// <summary>
		/// Setups the minigame switch.
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		public void SetupMinigameSwitch(GameManager.minigameType from, GameManager.minigameType to)
		{
			// Changing to minigame 3 with cannon; wait
			if (GameManager.SharedInstance().levelManager.isCannonTrackPlaced) 
			{
				// While a cannon track is on the course, no switch is queued. A forced SWITCH is
				// dropped, except in the tutorial.
				if (forcedTrackSpecial == Track.trackSpecial.SWITCH && !GameManager.SharedInstance().isTutorialActive) 
				{
					ClearForcedTrack();
				}
				return;
			}

			// The already-placed checks are skipped only when a second switch is pending and the
			// spawning minigame is MINIGAME02.
			if (!(twoSwitch && GameManager.SharedInstance().currentMinigameSpawning == GameManager.minigameType.MINIGAME02)) 
			{
				if (isSwitchTrackPlaced || placingSwitch) 
				{
					if (forcedTrackSpecial == Track.trackSpecial.SWITCH && !GameManager.SharedInstance().isTutorialActive) 
					{
						ClearForcedTrack();
					}
					return;
				}

				// Loop through tracks to see if there any switch track
				for (int i = 0; i < this.trackList.Count; i++) 
				{
					// Any SWITCH already in trackList also stops a new one from being queued.
					if (this.trackList [i].special == Track.trackSpecial.SWITCH) 
					{
						if (forcedTrackSpecial == Track.trackSpecial.SWITCH && !GameManager.SharedInstance().isTutorialActive) 
						{
							ClearForcedTrack();
						}
						return;
					}
				}
			}

			// Without a pool manager no switch track can be looked up.
			if (!GameManager.SharedInstance().poolManager)  
			{
				if (forcedTrackSpecial == Track.trackSpecial.SWITCH && !GameManager.SharedInstance().isTutorialActive) 
				{
					ClearForcedTrack();
				}
				return;
			}

			// placingSwitch stops FixedUpdate and TrackSetup from calling this again. The switch
			// is forced by name as EASY and PLAIN, to be taken by the next spawn.
			placingSwitch = true;
			SetTrack(GameManager.SharedInstance().poolManager.GetRandomSwitchTrack(from, to).name.Split(new char[] { '(' })[0], Track.trackSpecial.SWITCH, Track.trackDifficulty.EASY, Track.trackContent.PLAIN);
			// More than one open end means a T split is on the course. twoSwitch makes AddNewTrack
			// queue a matching switch for the other branch.
			if (openEnds.Count > 1) 
			{
				twoSwitch = true;
			}


			do
			{
				// The index steps forward with wrap-around until it reaches `to`. For example,
				// with sequence [01, 02, 04], index 1 and `to` 04, one step gives index 2.
				GameManager.SharedInstance().currentMinigameSequenceIndex++;
				if (GameManager.SharedInstance().currentMinigameSequenceIndex >= GameManager.SharedInstance().minigameSequence.Count) 
				{
					GameManager.SharedInstance().currentMinigameSequenceIndex = 0;
				}
			}
			while(GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex] != to);
			// From here on, random tracks are drawn for the target minigame.
			GameManager.SharedInstance().currentMinigameSpawning = GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex];
			// No T tracks are picked while the switch is being placed.
			SetCurrentTTrackProbability(0f);
		}

		/// <summary>
		/// Sets the track parameters, so next time we spawn we spawn using these
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="rectitude">Rectitude.</param>
		/// <param name="difficulty">Difficulty.</param>
		/// <param name="content">Content.</param>
		public void SetTrack(string name, Track.trackSpecial rectitude, Track.trackDifficulty difficulty, Track.trackContent content)
		{
			// The next spawn looks this description up through poolManager.GetTrack. Spawn code
			// checks the reference overload's forcedTrack before the name.
			forcedTrackName = name;
			forcedTrackSpecial = rectitude;
			forcedTrackDifficulty = difficulty;
			forcedTrackContent = content;
		}

		/// <summary>
		/// Sets the track. 
		/// </summary>
		/// <param name="track">Track.</param>
		public void SetTrack(Track track)
		{
			// Callers check a forced reference before the name and hand it to
			// poolManager.GetTrack.
			forcedTrack = track;
		}

		// Gets the minigame warp.
		// <value>
		// The minigame warp.
		// </value>
		public Transform MinigameSwitchTrigger
		{
			// Replaced by AddNewTrack whenever a spawned track carries a switch trigger.
			get	{ return minigameSwitchTrigger; }
			set	{ minigameSwitchTrigger = value; }
		}

		/// <summary>
		/// Gets the soft landing hit track.
		/// </summary>
		/// <value>The soft landing hit track.</value>
		public Track SoftLandingHitTrack
			{ get { return softLandingHitTrack; } set { softLandingHitTrack = value; } }
	
		/// <summary>
		/// Swaps all coins to double/single XP coins (used by coin x2)
		/// </summary>
		/// <param name="doubleCoin">If set to <c>true</c> double coin.</param>
		public void SwapCoins(bool doubleCoin)
		{
			// Every coin of every listed track is visited. Only coins with a coin mesh component
			// and a mesh already assigned are swapped.
			for (int i = 0; i < trackList.Count; i++) 
			{
				if (trackList[i] != null) 
				{
					for (int j = 0; j < trackList[i].CoinList.Count; j++) 
					{
						if (trackList[i].CoinList[j] != null) 
						{
							if (doubleCoin) 
							{
								if (trackList [i].CoinList [j].coinMesh && trackList [i].CoinList [j].coinMesh.mesh) 
								{
									trackList [i].CoinList [j].coinMesh.mesh = coinDoubleMesh;
								}
							} 
							else 
							{
								if (trackList [i].CoinList [j].coinMesh && trackList [i].CoinList [j].coinMesh.mesh) 
								{
									trackList [i].CoinList [j].coinMesh.mesh = coinSingleMesh;
								}
							}
						}
					}
				}
			}

			// While a boost is active, coins on the coin path get the single mesh whatever
			// doubleCoin is.
			if (GameManager.SharedInstance().IsBoostActive) 
			{
				for (int i = 0; i < GameManager.SharedInstance().coinPath.path.Count; i++) 
				{
					if (GameManager.SharedInstance().coinPath.path[i] != null) 
					{
						GameManager.SharedInstance().coinPath.path[i].coinMesh.mesh = coinSingleMesh;
					}
				}
			}
		}
	/// <summary>
	/// Sets the leaderboard users for current game.
	/// </summary>
	/// <param name="usersIDs">Users I ds.</param>
		public void SetLeaderboardUsersForCurrentGame(List<string> usersIDs)
		{
			// The list is kept by reference, and the index starts at its last entry, so an empty
			// list gives -1 and no checks run.
			leaderboardUsersIDsCurrentGame = usersIDs;
			facebookScoreIndex = leaderboardUsersIDsCurrentGame.Count - 1;
		}
	/// <summary>
	/// Iterates through tracks and place powerups (tracks are not valid until reset)
	/// </summary>
	/// <returns>The tracks to place powerups.</returns>
		public int IterateTracksToPlacePowerups()
		{
			// Powerups still on a track are unparented back to the item pool before placement
			// starts again. Picked ones are left alone. Every type is due again, as at a run's start.
			int numPowerups = 0;
			curTracksWithoutMagnets = tracksWithoutPowerups;
			curTracksWithoutBoosts = tracksWithoutPowerups;
			curTracksWithoutShields = tracksWithoutPowerups;
			curTracksWithoutCoinsx2 = tracksWithoutPowerups;
			for (int i = 0; i < trackList.Count; i++) 
			{
				// reset
				if (trackList[i].hasPowerups) 
				{
					// Unpicked powerups go back under the item pool's transform and are hidden.
					// The track's list is then cleared, picked entries included.
					for (int j = 0; j < trackList[i].PowerupList.Count; j++) 
					{
						if(trackList[i].PowerupList[j]  && !trackList[i].PowerupList[j].isPicked)
						{
							trackList[i].PowerupList[j].mTransform.localEulerAngles = Vector3.zero;
							trackList[i].PowerupList[j].mTransform.parent = GameManager.SharedInstance().poolManagerItems.mTransform;
							trackList[i].PowerupList[j].mTransform.localPosition = Vector3.zero;
							trackList[i].PowerupList[j].gameObject.SetActive(false);
							// Returning an MG2 boost lowers boostsSpawned, which GetRandomTrack
							// checks before it allows a T track.
							if (trackList[i].PowerupList[j].currentPowerupType == Powerup.powerupType.BOOSTMG2)
							{
								GameManager.SharedInstance().boostsSpawned--;
							}
						}
					}
					trackList[i].PowerupList.Clear();
				}

				// Each child of powerupHolder is one slot. GetRandomPowerupType may return NONE,
				// which leaves that slot empty.
				if (trackList[i].canContainPowerups && trackList[i].powerupHolder) 
				{
					trackList[i].hasPowerups = false;
					for (int j = 0; j < trackList[i].powerupHolder.childCount; j++) 
					{
						Powerup.powerupType pType = GameManager.SharedInstance().GetRandomPowerupType();
						if (pType != Powerup.powerupType.NONE) 
						{
							// Get and place powerup
							Powerup powerup = GameManager.SharedInstance().poolManagerItems.GetPowerup(pType);

							#region MG2 Boost spawning controller
							if (pType == Powerup.powerupType.BOOSTMG2) 
							{
								// While boostsSpawned is above zero, GetRandomTrack will not pick
								// a T track.
								GameManager.SharedInstance().boostsSpawned++;
								if (powerup.alaDeltaHolder)
								{
									powerup.alaDeltaHolder.SetTrigger("BOUNCE");
								}
							}
							#endregion

							// The transform is cached once for pooled powerups that have none yet.
							if (!powerup.mTransform)
							{
								powerup.mTransform = powerup.transform;
							}
							// The powerup is parented to its slot and sits at the slot's origin
							// with no rotation.
							powerup.mTransform.parent = trackList [i].powerupHolder.GetChild (j).transform;
							powerup.mTransform.localPosition = Vector3.zero;
							powerup.mTransform.localEulerAngles = Vector3.zero;
							trackList [i].PowerupList.Add (powerup);

							powerup.gameObject.SetActive(true);

							// Manage glow
							powerup.itemGlow.gameObject.SetActive(true);

							// The lane comes from the slot's local x: below -0.05 is LEFT, above
							// 0.05 is RIGHT, and anything between is MIDDLE. For example, x = 1.2
							// gives RIGHT.
							if (pType == Powerup.powerupType.BOOSTMG1 || pType == Powerup.powerupType.BOOSTMG4) 
							{
								powerup.currentLane = PlayerController.lane.MIDDLE;
								if (powerup.mTransform.parent.localPosition.x < -0.05f)
								{
									powerup.currentLane = PlayerController.lane.LEFT;
								} 
								else if (powerup.mTransform.parent.localPosition.x > 0.05f)
								{
									powerup.currentLane = PlayerController.lane.RIGHT;
								}
							}

							trackList[i].hasPowerups = true;
							numPowerups++;
						}
					}
					if (trackList[i].hasPowerups) 
					{
						// After a track receives powerups, the next tracksWithoutPowerups tracks
						// are skipped. With 3, a powerup on entry 0 makes entry 4 the next one
						// considered, through i += 3 and then the loop's i++.
						i += tracksWithoutPowerups;
					}
				}
			}

			// The count covers only the powerups placed in this pass, not the ones already picked.
			return numPowerups;
		}

	#region World Change

		/// <summary>
		/// Forces the world change.
		/// </summary>
		public void ForceWorldChange()
		{
		// GetRandomTrack's world-change test needs both countdowns at or below zero. Zeroing them
		// and restarting the game makes that test pass on the next random pick.
		GameManager.SharedInstance().curDistanceToChangeWorld = 0f;
			GameManager.SharedInstance().curGamesToChangeWorld = 0;
			GameManager.SharedInstance().ResetGame(true, GameManager.SharedInstance().currentMinigameType);
		}

		/// <summary>
		/// Forces the cannon track.
		/// </summary>
		public void ForceCannonTrack()
		{
			// Forced by reference for the minigame now spawning. isCannonTrackPlaced is not set
			// here.
			SetTrack(GameManager.SharedInstance().poolManager.GetCannonTrack(GameManager.SharedInstance().currentMinigameSpawning));
		}

		/// <summary>
		/// Resets the world change parameters.
		/// </summary>
		public void ResetWorldChangeParams()
		{
			// Both countdowns go back to their full values, so the next world change waits a full
			// interval.
			GameManager.SharedInstance().curDistanceToChangeWorld = GameManager.SharedInstance().distanceToChangeWorld;
			GameManager.SharedInstance().curGamesToChangeWorld = GameManager.SharedInstance().gamesToChangeWorld;
		}

	#endregion

		//-------------------------------------------
		// Awake
		//-------------------------------------------
		void Awake()
		{
			// The counters start at the same value that ResetLevel and
			// IterateTracksToPlacePowerups use.
			this.curTracksWithoutMagnets = this.tracksWithoutPowerups;
			this.curTracksWithoutBoosts = this.tracksWithoutPowerups;
			this.curTracksWithoutShields = this.tracksWithoutPowerups;
			this.curTracksWithoutCoinsx2 = this.tracksWithoutPowerups;
		}

		//-------------------------------------------
		// FixedUpdate
		//-------------------------------------------
		void FixedUpdate() 
		{
			// Check if level manager should run
			if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING || this.trackList.Count == 0) 
			{
				// Nothing runs unless the game is PLAYING and tracks exist.
				return;
			}

			if(FacebookManager.Instance)
			{
				// Leaderboard spots are checked every physics step while the leaderboard manager
				// instance exists.
				CheckFacebookSpot();
			}

			// Check if changing to next minigame
			if (GameManager.SharedInstance().PartialScore >= GameManager.SharedInstance().partialScoreLimitToChangeMinigame && !placingSwitch && !testing && !GameManager.SharedInstance().practiceMode)
			{
				// Here the raw partial score is compared with the limit, without TrackSetup's
				// division by 1.5. Once a switch is queued, placingSwitch stops the call from
				// repeating every step.
				int index = GameManager.SharedInstance().currentMinigameSequenceIndex + 1;
				if (index >= GameManager.SharedInstance().minigameSequence.Count) 
				{
					index = 0;
				}
				SetupMinigameSwitch(GameManager.SharedInstance().currentMinigameType, GameManager.SharedInstance().minigameSequence[index]);
			}
		}

		//-------------------------------------------
		// AlignTrackToStraightTrack
		//-------------------------------------------
		private void AlignTrackToStraightTrack(Track trackToAlign, Transform openEnd)
		{
			// Track align to straight tracks
			Vector3 tTrackOffset = Vector3.zero;
			// A T track is pushed 107 units along the end's forward direction. Other tracks sit
			// exactly on the end.
			if (trackToAlign.special == Track.trackSpecial.T)
			{
				tTrackOffset = 107.0F * openEnd.forward;
			}

			trackToAlign.mTransform.position = openEnd.position + tTrackOffset;
			// Rotation is copied from the local angles of the end's parent track.
			trackToAlign.mTransform.localEulerAngles = openEnd.parent.localEulerAngles;
		}

		//-------------------------------------------
		// AlignTrackToTTrack
		//-------------------------------------------
		private void AlignTrackToTTrack(Track[] tracksToAlign, Track TTrack)
		{
			// Alighn tracks to a T type
			tracksToAlign[0].mTransform.localEulerAngles = TTrack.ends[0].localEulerAngles + TTrack.mTransform.localEulerAngles;
			// The second track is aligned only when there are two tracks and the T has a second
			// end. Rotations are Euler angles added per axis: a T at yaw 90 with an end at yaw -30
			// gives yaw 60.
			if (tracksToAlign.Length > 1 && TTrack.ends.Count > 1) 
			{
				tracksToAlign[1].mTransform.localEulerAngles = TTrack.ends[1].localEulerAngles + TTrack.mTransform.localEulerAngles;
			}

			// Positions are the ends' world positions, with no offset.
			tracksToAlign[0].mTransform.position = TTrack.ends[0].position;
			if (tracksToAlign.Length > 1 && TTrack.ends.Count > 1)
			{
				tracksToAlign[1].mTransform.position = TTrack.ends[1].position;
			}
		}

		// Add a new track
		// <param name='openEnd'>
		// Open end
		// </param>
		// <param name='diff'>
		// The track difficulty
		// </param>
		internal void AddNewTrack(Track openEnd, Track.trackDifficulty diff)
		{
			// Adds one track at openEnd, plus branches when a T is involved. It then calls itself
			// on the last list entry until trackList reaches maxNumTracks.
			Track trackToAdd = null;

			// Get a new random track
			if (testing) 
			{
				// In testing, saved, forced and random choices are all bypassed.
				trackToAdd = TestTrack.GetTestTrack();
			} 
			else 
			{
				if (string.IsNullOrEmpty(forcedTrackName) && forcedTrack == null) 
				{
					// Check if saved track list
					if (savedTrackList.Count > 0) 
					{
						// With no forced track pending, saved entries come first. A failed lookup
						// has already taken its entry off the queue, and the retry uses the next
						// entry or a random track.
						trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
						savedTrackList.RemoveAt(0);
						ClearForcedTrack();
						if (!trackToAdd) 
						{
							AddNewTrack(openEnd, diff);
							return;
						}
					}
					else if (GameManager.SharedInstance().IsBoostActive) 
					{
						// During a boost, a plain track is drawn for the spawning minigame,
						// bypassing GetRandomTrack, so no cannon or T track is chosen.
						switch (GameManager.SharedInstance().currentMinigameSpawning) 
						{
						case GameManager.minigameType.MINIGAME01:
							trackToAdd = GameManager.SharedInstance().poolManager.GetRandomObstacleTrack(diff);
							break;
						case GameManager.minigameType.MINIGAME02:
							trackToAdd = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(diff);
							break;
						case GameManager.minigameType.MINIGAME04:
							trackToAdd = GameManager.SharedInstance().poolManager.GetRandomSwimTrack(diff);
							break;
						}
					}
					else 
					{
						// GetRandomTrack may return a cannon track or, in MINIGAME02, a T track.
						trackToAdd = GetRandomTrack(diff);
					}
				} 
				else 
				{
					if (forcedTrack == null) 
					{
						// A forced reference comes before the name. The forced track is cleared
						// once taken, and the next saved entry is queued as forced.
						trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(forcedTrackName, forcedTrackSpecial, forcedTrackDifficulty, forcedTrackContent);
					} 
					else 
					{
						trackToAdd = GameManager.SharedInstance().poolManager.GetTrack(forcedTrack);
					}
					ClearForcedTrack();

					// Check if saved track list
					if (savedTrackList.Count > 0) 
					{
						SetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
						savedTrackList.RemoveAt(0);
					} else if (GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().tutorialManager.tutorialTracksSpawning) 
					{
						GameManager.SharedInstance().tutorialManager.GetTutorialPhase();
					}
				}
			}

			// A failed pick retries with the same arguments.
			if (!trackToAdd) 
			{
				AddNewTrack(openEnd, diff);
				return;
			}

			// A track already in the list ends this call without adding anything, so this refill
			// chain stops here.
			if (trackList.Contains (trackToAdd)) 
			{
				return;
			}

			// Make track active and assicate it with the last one
			trackToAdd.Show ();
			// previousTrack is set first because the double-switch check below reads it.
			trackToAdd.previousTrack = openEnd;

		// Check for two switch
		if (trackToAdd.special == Track.trackSpecial.SWITCH && trackToAdd.previousTrack.special == Track.trackSpecial.SWITCH) 
		{
			// Two switch tracks in a row are not allowed. The new one is reset and another track
			// is drawn for the same end.
			trackToAdd.Reset();
			AddNewTrack(openEnd, diff);
			return;
		}

			openEnd.Children.Add (trackToAdd);

			// Add to track list
			this.trackList.Add (trackToAdd);
			trackToAdd.gameObject.SetActive (true);

			// Check if warp is null
			if (trackToAdd.minigameSwitchTrigger != null)
			{
				// Any track carrying a switch trigger replaces the stored trigger.
				minigameSwitchTrigger = trackToAdd.minigameSwitchTrigger;
			}

			// Same powerup-spot test as in TrackSetup.
			if (!trackToAdd.canContainPowerups || trackToAdd.transform.Find("PowerupSpots") == null) 
			{
                curTracksWithoutBoosts++;
				curTracksWithoutShields++;
				curTracksWithoutCoinsx2++;
                curTracksWithoutMagnets++;
			}

			// Setup track length
			if (!isSwitchTrackPlaced)
			{
				// While a switch is placed, added tracks no longer count toward trackLength.
				this.trackLength += trackToAdd.length;
			}

			// In the tutorial, a track after an L parent is aligned to the parent's end as a
			// single T branch.
			if (GameManager.SharedInstance().isTutorialActive && openEnd.isL) 
			{
				AlignTrackToTTrack(new Track[]{trackToAdd}, openEnd);

				SetCurrentTTrackProbability(0f);
				TTracksSpawned = 1;
			}
			else if (openEnd.special == Track.trackSpecial.T) 
			{
				// Check if track t.. Get hole track
				Track holeTrack = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(diff);

				// A T parent gets a random hole track as its second branch, which joins the list
				// and is aligned with the new track on the T's two ends.
				holeTrack.Show();
				holeTrack.previousTrack = openEnd;
				openEnd.Children.Add (holeTrack);
				this.trackList.Add(holeTrack);
				holeTrack.gameObject.SetActive(true);

				// Align both tracks
				AlignTrackToTTrack(new Track[] {trackToAdd, holeTrack}, openEnd);

				SetCurrentTTrackProbability(0f);
				TTracksSpawned = 1;
			}
			// Straight track
			else 
			{
				// Align straight track
				AlignTrackToStraightTrack(trackToAdd, openEnd.ends[0]);
			}

			// Switch track PART 2
			if (trackToAdd.special == Track.trackSpecial.SWITCH) 
			{
				if (GameManager.SharedInstance().isTutorialActive) 
				{
					minigameSwitchTrigger = trackToAdd.minigameSwitchTrigger;
				}
				// When a second switch is pending, one from the current minigame to the sequence
				// entry at the current index is queued for the next spawn. Otherwise any leftover
				// forced track is cleared, except in the tutorial.
				isSwitchTrackPlaced = true;

				if (twoSwitch) 
				{
					SetTrack(GameManager.SharedInstance().poolManager.GetRandomSwitchTrack(GameManager.SharedInstance().currentMinigameType, GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex]).name.Split(new char[]{'('})[0], Track.trackSpecial.SWITCH, Track.trackDifficulty.EASY, Track.trackContent.PLAIN);
					twoSwitch = false;
				} else if(!GameManager.SharedInstance().isTutorialActive) 
				{
					ClearForcedTrack();
				}
			}

			// Respawn track PART 2
			if (trackToAdd.special == Track.trackSpecial.RESPAWN && GameManager.SharedInstance().isTutorialActive) 
			{
				// A tutorial respawn track is aligned again as a T branch, which adds the parent's
				// rotation.
				AlignTrackToTTrack(new Track[]{trackToAdd}, trackToAdd.previousTrack);
			}

			// Check if track is t... Setup coin path
			if (trackToAdd.special == Track.trackSpecial.T) 
			{
				// A new T starts the coin path from itself and blocks further T picks.
				GameManager.SharedInstance().coinPath.SetPivot (trackToAdd);
				SetCurrentTTrackProbability(0f);
				TTracksSpawned = 1;

				// This is the split track (L)
				if (trackToAdd.isL) 
				{
					// The L track gets one branch. Outside the tutorial, or when tutorial tracks
					// are not spawning, it is a random hole track. Otherwise it comes from the
					// forced track, the saved list, or tutorialTracks at index
					// tutorialPhaseSpawning - 1, so phase 1 uses entry 0.
					Track branchTrack = null;
					if (testing) {
						branchTrack = TestTrack.GetTestTrack();
					} else if (!GameManager.SharedInstance().isTutorialActive || (GameManager.SharedInstance().isTutorialActive && !GameManager.SharedInstance().tutorialManager.tutorialTracksSpawning)) 
					{
						branchTrack = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(diff);
					} 
					else if (savedTrackList.Count > 0) 
					{
						if (!string.IsNullOrEmpty(forcedTrackName)) 
						{
							branchTrack = GameManager.SharedInstance().poolManager.GetTrack(forcedTrackName, forcedTrackSpecial, forcedTrackDifficulty, forcedTrackContent);
							SetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
							savedTrackList.RemoveAt(0);
						} 
						else 
						{
							branchTrack = GameManager.SharedInstance().poolManager.GetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
							savedTrackList.RemoveAt(0);

						}
					}
					else 
					{
						branchTrack = GameManager.SharedInstance().poolManager.GetTrack(GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].name.Split(new char[]{'('})[0], GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].special, GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].difficulty, GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].content);
						GameManager.SharedInstance().tutorialManager.GetTutorialPhase();
					}

					// Track is open ended
					branchTrack.Show();
					branchTrack.previousTrack = trackToAdd;
					trackToAdd.Children.Add (branchTrack);
					this.trackList.Add (branchTrack);
					branchTrack.gameObject.SetActive(true);

					// Align the track
					AlignTrackToTTrack(new Track[] {branchTrack}, trackToAdd);

					// Only the branch is recorded as an open end, so the L track itself is not
					// extended again.
					openEnds.Add(branchTrack);

				} 
				// This is the normal T track
				else 
				{
					// Get the two tracks
					Track firstBranchTrack = null;

					// The first branch of a T is picked the same way as an L branch. The second
					// branch is always a random hole track, or a test track in testing.
					if (testing) {
						firstBranchTrack = TestTrack.GetTestTrack();
					} else if (!GameManager.SharedInstance().isTutorialActive || (GameManager.SharedInstance().isTutorialActive && !GameManager.SharedInstance().tutorialManager.tutorialTracksSpawning)) 
					{
						firstBranchTrack = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(diff);
					} 
					else if (savedTrackList.Count > 0) 
					{
						if (!string.IsNullOrEmpty(forcedTrackName)) 
						{
							firstBranchTrack = GameManager.SharedInstance().poolManager.GetTrack(forcedTrackName, forcedTrackSpecial, forcedTrackDifficulty, forcedTrackContent);
							SetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
							savedTrackList.RemoveAt(0);
						} 
						else 
						{
							firstBranchTrack = GameManager.SharedInstance().poolManager.GetTrack(savedTrackList[0].name.Split(new char[]{'('})[0], savedTrackList[0].special, savedTrackList[0].difficulty, savedTrackList[0].content);
							savedTrackList.RemoveAt(0);
						}
					}
					else 
					{
						firstBranchTrack = GameManager.SharedInstance().poolManager.GetTrack(GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].name.Split(new char[]{'('})[0], GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].special, GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].difficulty, GameManager.SharedInstance().poolManager.tutorialTracks[GameManager.SharedInstance().tutorialManager.tutorialPhaseSpawning - 1].content);
						GameManager.SharedInstance().tutorialManager.GetTutorialPhase();
					}
					firstBranchTrack.Show();
					firstBranchTrack.previousTrack = trackToAdd;
					trackToAdd.Children.Add (firstBranchTrack);
					trackList.Add (firstBranchTrack);
					firstBranchTrack.gameObject.SetActive(true);

					Track secondBranchTrack = null;
					if (testing) 
					{
						secondBranchTrack = TestTrack.GetTestTrack();
					} 
					else 
					{
						secondBranchTrack = GameManager.SharedInstance().poolManager.GetRandomHoleTrack(diff);
					}
					secondBranchTrack.Show();
					secondBranchTrack.previousTrack = trackToAdd;
					trackToAdd.Children.Add (secondBranchTrack);
					trackList.Add (secondBranchTrack);
					secondBranchTrack.gameObject.SetActive(true);

					// Align both tracks
					AlignTrackToTTrack(new Track[] {firstBranchTrack, secondBranchTrack}, trackToAdd);

					// Both branches become open ends, so refills can grow each side.
					openEnds.Add (firstBranchTrack);
					openEnds.Add (secondBranchTrack);
				}
			} 
			else 
			{
				// A non-T track is itself the new open end.
				openEnds.Add (trackToAdd);
			}

			if (openEnds.Contains(trackToAdd.previousTrack)) 
			{
				// The parent now has a child and is no longer open.
				openEnds.Remove(trackToAdd.previousTrack);
			}

			// Check track list
			if (trackList[0] != null && trackList[1] != null) {
				// The UI is given the names of the first two list entries.
				UIManager.SetCurrentTrack (trackList [0].name, trackList [1].name);
			}

			// Check if we need to add a new track
			if (trackList.Count < maxNumTracks && trackList.Count > 0) 
			{
				// The chain goes on from the last list entry, not from openEnd. For example, with
				// 3 entries and a maximum of 5, two more nested calls follow, fewer if a T adds
				// several entries at once.
				AddNewTrack(trackList[trackList.Count - 1], UnityEngine.Random.value < GameManager.SharedInstance().levelManager.hardTrackProc ? Track.trackDifficulty.HARD : Track.trackDifficulty.EASY);
			}


		}


		//-------------------------------------------
		// SetSoftLanding
		//-------------------------------------------
		public void SetSoftLanding()
		{
            List<RaycastHit> hitList = new List<RaycastHit>() { };
            RaycastHit hit;
            LayerMask mask = 512;
            // maxNumTracks is raised below each time a respawn track is appended, and is restored
            // from this copy at the end.
            int tempMaxNumTracks = maxNumTracks;
			for (int i = 0; i < GameManager.SharedInstance().coinPath.ends.Count; i++) 
			{
				// Coin path ends still at their local origin are skipped.
				if (GameManager.SharedInstance().coinPath.ends[i].transform.localPosition != Vector3.zero) 
				{
					if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04) 
					{
						// In MINIGAME04, an end behind the player is moved 100 units ahead of the
						// player along z before the ray is cast.
						if (GameManager.SharedInstance().coinPath.ends[i].transform.position.z < GameManager.SharedInstance().currentMinigameManager.players [0].mTransform.position.z) 
						{
							GameManager.SharedInstance().coinPath.ends[i].transform.position = GameManager.SharedInstance().currentMinigameManager.players[0].mTransform.position + new Vector3(0f, 0f, 100f);
						}
					}
                    // The bound 7 - 6 * 1 is 1, so a single ray is cast straight down from 2 units
                    // left of the end (x offset -2 + 0), reaching at most 50 units.
                    for (int j = 0; j < 7 - 6 * 1; j++)
                    {
                        Physics.Raycast (GameManager.SharedInstance().coinPath.ends[i].transform.position + new Vector3(-2 + j, 0f, 0f), Vector3.down, out hit, 50.0f, mask);
                        hitList.Add(hit);
                    }

					for (int j = 0; j < hitList.Count; j++) 
					{
						// The first ray that hit something gives the landing track, provided none
						// is set yet.
						if (hitList [j].transform && !softLandingHitTrack) {
							softLandingHitTrack = hitList [j].transform.GetComponent<Track> ();
							break;
						}
					}
					if (softLandingHitTrack) 
					{
						// Landing on a RESPAWN track ends the scan of the remaining ends.
						if (softLandingHitTrack.special == Track.trackSpecial.RESPAWN) 
						{
							// Track is at start
							break;
						} else 
						{
							// When the hit track has children, respawn tracks are passed to
							// SwapTrack for them. That is the first child, plus the second child
							// when the hit track is a full T, and then i++ also skips the next
							// coin path end. When the first child is a T, its branches are used
							// instead.
							for (int j = 0; j < trackList.Count; j++) 
							{
								if (trackList [j] == softLandingHitTrack) 
								{
									// Check track children
									if (softLandingHitTrack.Children.Count > 0) 
									{
										List<Track> childrenList = new List<Track>();

										if (softLandingHitTrack.Children [0].special != Track.trackSpecial.T) 
										{
											childrenList.Add(softLandingHitTrack.Children[0]);
											if (needSoftTrack > 0) 
											{
												needSoftTrack--;
											}
											if (softLandingHitTrack.special == Track.trackSpecial.T && !softLandingHitTrack.isL) 
											{
												childrenList.Add(softLandingHitTrack.Children[1]);
												if (needSoftTrack > 0) 
												{
													needSoftTrack--;
												}
												i++;
											}
										}
										else 
										{
											childrenList.Add(softLandingHitTrack.Children[0].Children[0]);
											if (softLandingHitTrack.Children[0].Children.Count > 1) 
											{
												childrenList.Add(softLandingHitTrack.Children[0].Children[1]);
											}
										}

										for (int k = 0; k < childrenList.Count; k++) 
										{
											SwapTrack(childrenList[k], GameManager.SharedInstance().poolManager.GetRandomRespawnTrack(false, true, GameManager.SharedInstance().currentMinigameType, false));
										}
										childrenList.Clear();
									}
									else 
									{
                                        // With no child, a respawn track is appended to the hit
                                        // track, aligned to its first end, and replaces it as an
                                        // open end.
                                        maxNumTracks++;
                                        Track trackToAdd = GameManager.SharedInstance().poolManager.GetRandomRespawnTrack(false, true, GameManager.SharedInstance().currentMinigameType, false);
										if (trackToAdd) 
										{
											// Make track active and assicate it with the last one
											trackToAdd.Show ();
											trackToAdd.previousTrack = softLandingHitTrack;
											softLandingHitTrack.Children.Add (trackToAdd);

											// Add to track list
											this.trackList.Add (trackToAdd);

											// Align to the lastest track
											AlignTrackToStraightTrack(trackToAdd, softLandingHitTrack.ends[0]);
											openEnds.Remove(trackToAdd.previousTrack);
											openEnds.Add(trackToAdd);
											if (needSoftTrack > 0) 
											{
												needSoftTrack--;
											}
											
										}
									}
								}
							}
						}
					} else 
					{
						// Dont fodder the crashed track
						needSoftTrack++;
						// When no track is below the end, needSoftTrack rises, and it is capped at
						// 1 in MINIGAME04.
						if (GameManager.SharedInstance().currentMinigameType == GameManager.minigameType.MINIGAME04 && needSoftTrack > 1) 
						{
							needSoftTrack = 1;
						}
					}
				}

				// Hits and the landing track are cleared, so each end is checked on its own.
				hitList.Clear();
				softLandingHitTrack = null;
			}
            maxNumTracks = tempMaxNumTracks;
		}

		//-------------------------------------------
		// RemoveTrack
		//-------------------------------------------
		private void RemoveTrack(Track track)
		{
			// Try getting track
			if (trackList.Contains(track))
			{
				// Check if a boost T track was removed
				if (track.special == Track.trackSpecial.T) 
				{
					// When the last T leaves the course, T tracks become possible again outside
					// the tutorial.
					TTracksSpawned--;
					if (!GameManager.SharedInstance().isTutorialActive && TTracksSpawned == 0) 
					{
						SetCurrentTTrackProbability(TTrackProc);
					}
				} 

				// Removing a switch also brings the T probability back when no T is on the course.
				if (track.special == Track.trackSpecial.SWITCH && TTracksSpawned == 0 && !GameManager.SharedInstance().isTutorialActive) 
				{
					SetCurrentTTrackProbability(TTrackProc);
				}

				// Check if cannon was removed
				if (track.content == Track.trackContent.CANNON)
				{
					// Another cannon track may be chosen once this one is gone.
					isCannonTrackPlaced = false;
				}

				
				// Try remove track from open ends
				if (openEnds.Contains(track))
				{
					openEnds.Remove(track);
				}

				// Check if we need to add a new track
				// A copy: AddNewTrack replaces each end it extends in openEnds.
				List<Track> tempList = new List<Track>(openEnds);
					// Every open end is extended while the list is below maxNumTracks.
					for (int i = 0; i < tempList.Count; i++) 
					{
						if (trackList.Count < maxNumTracks) 
						{
							AddNewTrack(tempList[i], UnityEngine.Random.value < GameManager.SharedInstance().levelManager.hardTrackProc ? Track.trackDifficulty.HARD : Track.trackDifficulty.EASY);
						}
					}

				// Manage moving obstacles
			for (int i = 0; i < track.movingObstacles.Count; i++) 
			{
					if (track.movingObstacles [i]) 
					{
						// Obstacles on the removed track stop moving and leave the tutorial
						// manager's list.
						track.movingObstacles [i].DisableMovement (true);
						GameManager.SharedInstance().tutorialManager.movingObstacles.Remove(track.movingObstacles[i]);
					}
			}
			// Obstacles on the third and fourth list entries start moving if they are not active
			// yet. The tutorial manager's list gains each one once.
			if (trackList.Count >= 4) 
			{
				for (int i = 2; i < 4; i++) 
				{
					for (int j = 0; j < trackList [i].movingObstacles.Count; j++) 
					{
						if (trackList [i].movingObstacles [j]) 
						{
							if (GameManager.SharedInstance().isTutorialActive && !GameManager.SharedInstance().tutorialManager.movingObstacles.Contains(trackList[i].movingObstacles[j])) 
							{
								GameManager.SharedInstance().tutorialManager.movingObstacles.Add(trackList[i].movingObstacles[j]);
							}
							if (!trackList [i].movingObstacles [j].isActive) 
							{
								trackList [i].movingObstacles [j].EnableMovement ();
							}
						}
					}
				}
			}

			// Flares come on as a track reaches the fourth list entry.
			if (trackList.Count >= 4 && trackList[3] != null) 
			{
				for (int i = 0; i < trackList[3].flareObstacles.Count; i++) 
				{
					if (trackList[3].flareObstacles[i]) 
					{
						trackList[3].flareObstacles[i].ToggleFlare(true);
					}
				}
			}


			// The warmup decoration for the current minigame is disabled on every removal.
			GameManager.SharedInstance().poolManager.DisableWarmupDecoration(GameManager.SharedInstance().currentMinigameType);


				// Finally, remove the track
				trackList.Remove(track);
				// After the removal, when no T is on the course, every open end is extended while
				// the list is below the maximum. In MINIGAME02 a pending second switch takes the
				// first pass: it is queued as forced, and later passes add tracks.
				if (TTracksSpawned == 0) 
				{
					if (GameManager.SharedInstance().currentMinigameSpawning == GameManager.minigameType.MINIGAME02) 
					{
						if (trackList.Count < maxNumTracks) 
						{
							for (int i = 0; i < openEnds.Count; i++) 
							{
								if (twoSwitch) 
								{
									SetTrack(GameManager.SharedInstance().poolManager.GetRandomSwitchTrack(GameManager.SharedInstance().currentMinigameType, GameManager.SharedInstance().minigameSequence[GameManager.SharedInstance().currentMinigameSequenceIndex]).name.Split(new char[]{'('})[0], Track.trackSpecial.SWITCH, Track.trackDifficulty.EASY, Track.trackContent.PLAIN);
									twoSwitch = false;
								}
								else 
								{
									AddNewTrack(openEnds[i], UnityEngine.Random.value < GameManager.SharedInstance().levelManager.hardTrackProc ? Track.trackDifficulty.HARD : Track.trackDifficulty.EASY);
								}
							}
						}
					}
					else 
					{
						if (trackList.Count < maxNumTracks) 
						{
							for (int i = 0; i < openEnds.Count; i++) 
							{
								AddNewTrack(openEnds[i], UnityEngine.Random.value < GameManager.SharedInstance().levelManager.hardTrackProc ? Track.trackDifficulty.HARD : Track.trackDifficulty.EASY);
							}
						}
					}
				}
			}
		}

		//-------------------------------------------
		// GetRandomTrack
		//-------------------------------------------
		private Track GetRandomTrack(Track.trackDifficulty diff)
		{
			// A cannon track is returned when both world-change countdowns have run out, no cannon
			// is placed, at least one extra world is unlocked, and world change is active outside
			// practice and the tutorial.
			if (GameManager.SharedInstance().curDistanceToChangeWorld <= 0f && GameManager.SharedInstance().curGamesToChangeWorld <= 0 && !GameManager.SharedInstance().levelManager.isCannonTrackPlaced) 
			{
				if(GameManager.SharedInstance().HasLondon || GameManager.SharedInstance().HasTokyo || GameManager.SharedInstance().HasMoscow)
				{
					if (!GameManager.SharedInstance().practiceMode && !GameManager.SharedInstance().isTutorialActive && GameManager.SharedInstance().isChangeWorldActive)
					{
		            	GameManager.SharedInstance().levelManager.isCannonTrackPlaced = true;
						return GameManager.SharedInstance().poolManager.GetCannonTrack(GameManager.SharedInstance().currentMinigameSpawning);
					}
				}
			}

			// Worlds unlock by total distance, checked in the order London, Tokyo, Moscow, and
			// each call unlocks at most one. The unlock marks the cannon as placed and sends an
			// "UnlockAmbient" analytics event. It doubles both countdowns, so a
			// distanceToChangeWorld of 1000 gives 2000, then saves the inventory and returns a
			// cannon track.
			if (GameManager.SharedInstance().totalDistanceTraveled >= GameManager.SharedInstance().distanceToUnlockLondon && !GameManager.SharedInstance().levelManager.isCannonTrackPlaced && !GameManager.SharedInstance().HasLondon && !GameManager.SharedInstance().practiceMode && !GameManager.SharedInstance().isTutorialActive)
			{
				GameManager.SharedInstance().levelManager.isCannonTrackPlaced = true;
				GoogleAnalytics.Client.SendEventHit("UnlockAmbient", "London", string.Empty, GameManager.SharedInstance().totalGamesPlayed);
				GameManager.SharedInstance().HasLondon = true;
				GameManager.SharedInstance().lastWorldUnlocked = AmbientManager.world.London;
				GameManager.SharedInstance().curDistanceToChangeWorld = GameManager.SharedInstance().distanceToChangeWorld * 2f;
				GameManager.SharedInstance().curGamesToChangeWorld = GameManager.SharedInstance().gamesToChangeWorld * 2;
				SettingsManager.SaveInventory("LevelManager, DistanceToUnlock", true);
				return GameManager.SharedInstance().poolManager.GetCannonTrack(GameManager.SharedInstance().currentMinigameSpawning);
			}
			else if (GameManager.SharedInstance().totalDistanceTraveled >= GameManager.SharedInstance().distanceToUnlockTokyo && !GameManager.SharedInstance().levelManager.isCannonTrackPlaced && !GameManager.SharedInstance().HasTokyo && !GameManager.SharedInstance().practiceMode && !GameManager.SharedInstance().isTutorialActive)
			{
				GameManager.SharedInstance().levelManager.isCannonTrackPlaced = true;
				GoogleAnalytics.Client.SendEventHit("UnlockAmbient", "Tokyo", string.Empty, GameManager.SharedInstance().totalGamesPlayed);
				GameManager.SharedInstance().HasTokyo = true;
				GameManager.SharedInstance().lastWorldUnlocked = AmbientManager.world.Tokyo;
				GameManager.SharedInstance().curDistanceToChangeWorld = GameManager.SharedInstance().distanceToChangeWorld * 2f;
				GameManager.SharedInstance().curGamesToChangeWorld = GameManager.SharedInstance().gamesToChangeWorld * 2;
				SettingsManager.SaveInventory("LevelManager, DistanceToUnlock", true);
				return GameManager.SharedInstance().poolManager.GetCannonTrack(GameManager.SharedInstance().currentMinigameSpawning);
			}
			else if (GameManager.SharedInstance().totalDistanceTraveled >= GameManager.SharedInstance().distanceToUnlockMoscow && !GameManager.SharedInstance().levelManager.isCannonTrackPlaced && !GameManager.SharedInstance().HasMoscow && !GameManager.SharedInstance().practiceMode && !GameManager.SharedInstance().isTutorialActive)
			{
				GameManager.SharedInstance().levelManager.isCannonTrackPlaced = true;
				GoogleAnalytics.Client.SendEventHit("UnlockAmbient", "Moscow", string.Empty, GameManager.SharedInstance().totalGamesPlayed);
				GameManager.SharedInstance().HasMoscow = true;
				GameManager.SharedInstance().lastWorldUnlocked = AmbientManager.world.Moscow;
				GameManager.SharedInstance().curDistanceToChangeWorld = GameManager.SharedInstance().distanceToChangeWorld * 2f;
				GameManager.SharedInstance().curGamesToChangeWorld = GameManager.SharedInstance().gamesToChangeWorld * 2;
				SettingsManager.SaveInventory("LevelManager, DistanceToUnlock", true);
				return GameManager.SharedInstance().poolManager.GetCannonTrack(GameManager.SharedInstance().currentMinigameSpawning);
			}

			// Each minigame draws from its own pool at the requested difficulty.
			switch (GameManager.SharedInstance().currentMinigameSpawning) 
			{
			case GameManager.minigameType.MINIGAME01:
				{
					return GameManager.SharedInstance().poolManager.GetRandomObstacleTrack(diff);
				}
			case GameManager.minigameType.MINIGAME02:
				{
					// In MINIGAME02 a T track is chosen with chance curTTrackProbability, only
					// while no MG2 boost is spawned. With 0.5, about half the draws. Choosing one
					// zeroes the chance.
					if (UnityEngine.Random.value < curTTrackProbability && GameManager.SharedInstance().boostsSpawned == 0)
					{
						SetCurrentTTrackProbability(0f);
						return GameManager.SharedInstance().poolManager.GetRandomTTrack();
					}
					else 
					{
						return GameManager.SharedInstance().poolManager.GetRandomHoleTrack(diff);
					}
				}
			case GameManager.minigameType.MINIGAME04:
				{
					return GameManager.SharedInstance().poolManager.GetRandomSwimTrack(diff);
				}
			}
			// Other minigame types get null, which makes AddNewTrack retry.
			return null;
		}

	//-------------------------------------------
	// SwapTrack
	//-------------------------------------------
	private void SwapTrack(Track trackToSwap, Track newTrack)
	{
	}

	//-------------------------------------------
	// FixTrackPos
	//-------------------------------------------
	private IEnumerator FixTrackPos(int start)
	{
		// Waits 0.1 seconds, then snaps each track from `start` onward to its parent's first end,
		// waiting 0.1 seconds between tracks.
		yield return new WaitForSeconds(0.1f);
		for (int i = start; i < trackList.Count; i++)
		{
			trackList[i].mTransform.position = trackList[i].previousTrack.ends[0].position;
			yield return new WaitForSeconds(0.1f);
		}
	}

	//-------------------------------------------
	// SetupTrampolineTrack
	//-------------------------------------------
	private void SetupTrampolineTrack(Track track)
	{
	}

	//-------------------------------------------
	// PlaceTrampoline
	//-------------------------------------------
	private void PlaceTrampoline(Trampoline trampoline, Track track)
	{
		// Setup trampoline
		trampoline.mTransform.parent = track.trampolineHolder;
		// The trampoline is parented to the holder, and its local position is the holder's own
		// local position raised by 0.5.
		trampoline.mTransform.localPosition = track.trampolineHolder.localPosition + new Vector3(0f, 0.5f, 0f);
		trampoline.mTransform.localEulerAngles = Vector3.zero;

		// Depending on the lane, set it.
		switch (trampoline.lane) 
		{
		// The lane sets x from MG1LanesX: x for LEFT, y for MIDDLE, z for RIGHT. Local z is set to
		// 0, and the coin holder is moved to the same value on the world x axis.
		case PlayerController.lane.LEFT:
			{
				if (track.CoinHolder) 
				{
					track.CoinHolder.position = new Vector3(GameManager.SharedInstance().MG1LanesX.x, track.CoinHolder.position.y, track.CoinHolder.position.z);
				}
				trampoline.mTransform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.x, trampoline.mTransform.localPosition.y, 0f);
				break;
			}
		case PlayerController.lane.MIDDLE:
			{
				if (track.CoinHolder) 
				{
					track.CoinHolder.position = new Vector3(GameManager.SharedInstance().MG1LanesX.y, track.CoinHolder.position.y, track.CoinHolder.position.z);
				}
				trampoline.mTransform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.y, trampoline.mTransform.localPosition.y, 0f);
				break;
			}
		case PlayerController.lane.RIGHT:
			{
				if (track.CoinHolder) 
				{
					track.CoinHolder.position = new Vector3(GameManager.SharedInstance().MG1LanesX.z, track.CoinHolder.position.y, track.CoinHolder.position.z);
				}
				trampoline.mTransform.localPosition = new Vector3(GameManager.SharedInstance().MG1LanesX.z, trampoline.mTransform.localPosition.y, 0f);
				break;
			}
		}
		// The trampoline is shown and the track's coins are hidden.
		trampoline.gameObject.SetActive(true);
		track.CoinHolder.gameObject.SetActive (false);

		// The trampoline is recorded in the track's TrampolineList.
		track.TrampolineList.Add(trampoline);
	}

	/// <summary>
	/// Checks the facebook spot.
	/// </summary>
	private void CheckFacebookSpot()
	{
		// Runs while candidates remain or a spot is showing. Checks are skipped in the tutorial,
		// while paused, and when the list is empty.
		if(facebookScoreIndex >= 0 || UIManager.IsFacebookSpotActive())
		{
			// lets check our facebookspot candidates
			if(!GameManager.SharedInstance().isTutorialActive && FacebookManager.Instance && leaderboardUsersIDsCurrentGame.Count > 0 && !GameManager.SharedInstance().isPaused)
			{
				if(facebookScoreIndex >= 0)
				{
					// uf there are spot candidates left
					FacebookLeaderboardUser user = FacebookManager.GetLeaderboardUser(leaderboardUsersIDsCurrentGame[facebookScoreIndex]);

					// The player's own entry is skipped and taken out of the list, so the entry
					// after the index stays the one just passed.
					if(user.id == FB.UserId)
					{
						leaderboardUsersIDsCurrentGame.RemoveAt(facebookScoreIndex--);
					}
					else if(user.GetScore() < maxScoreToCheck && FacebookManager.Instance.ignoreLowerEntries)
					{
						// Low entries are passed over without showing a spot when
						// ignoreLowerEntries is set.
						facebookScoreIndex--;
					}
					else if(user.GetScore() < GameManager.SharedInstance().singleScore)
					{
						
						// An entry already beaten is passed. overPass lets the next check show it
						// as passed.
						facebookScoreIndex--;
						overPass = true;
					}
					else if(GameManager.SharedInstance().singleScore >= user.GetScore() - GameManager.SharedInstance().BaseGameSpeed / 20.0f * 30.0f)
					{
						// The spot appears once the player is within BaseGameSpeed / 20 * 30
						// points. At speed 20 that is 30, so an entry of 500 shows from 470 on.
						if (canShowFacebookSpots && !UIManager.IsFacebookSpotActive()) 
						{
							UIManager.ShowFacebookSpot(user, false);
						}

						// The index moves to the next candidate once the player ties or passes
						// this entry.
						if (user.GetScore() <= GameManager.SharedInstance().singleScore) 
						{
							facebookScoreIndex--;
						}
					}
					else if(overPass)
					{
						// The entry just passed, at facebookScoreIndex + 1, is shown with the
						// passed flag, and overPass is cleared.
						if(canShowFacebookSpots && leaderboardUsersIDsCurrentGame.Count > (facebookScoreIndex + 1))
						{
							UIManager.HideFacebookSpot();
							UIManager.ShowFacebookSpot(FacebookManager.GetLeaderboardUser(leaderboardUsersIDsCurrentGame[facebookScoreIndex + 1]), true);
						}
						overPass = false;

					}
				}
			}
		}
	}
}
