/*
 * Moves a prop along an array of PlaneWaypoint points and decides whether and when it appears and
 * what follows each arrival. Start caches the transform and game object, then rolls the spawn by
 * time or by the proc chance and either activates at once, arms startTime for Update, or leaves
 * activation to an outside caller such as PlaneTrigger. Activate(true) places the prop at a spawn
 * waypoint facing its target; Update steers toward currentWaypointIndex and, near it, starts
 * SetNextWaypoint, which pauses, picks the next index by repeat type and may call Activate(false).
 * With restart set, CallActivate brings a hidden prop back after a random delay.
 */
using UnityEngine;
using System.Collections;

public class Plane : MonoBehaviour {
	/// <summary>
	/// Chooses the spawn waypoint and first target in Activate, and the resting waypoint in Reset.
	/// </summary>
	public start currentStart = start.FIRST;
	/// <summary>
	/// Chooses how SetNextWaypoint picks the next index after each arrival.
	/// </summary>
	public repeatType currentRepeatType = repeatType.LINEAR;
	
	public enum repeatType
	{
		ONCE,
		LINEAR,
		PING_PONG,
		RANDOM
	}
	
	public enum start
	{
		FIRST,
		LAST,
		RANDOM,
		FIRST_OR_LAST_ONLY
	}
	
	/// <summary>
	/// TIME always spawns and activates after a delay; PROC spawns with chance proc; TIME_PROC
	/// rolls like PROC and then waits like TIME.
	/// </summary>
	public spawnMethod currentSpawnMethod = spawnMethod.PROC;
	
	public enum spawnMethod
	{
		TIME,
		PROC,
		TIME_PROC
	}
	
	[HideInInspector]
	public Transform mTransform;
	
	[HideInInspector]
	public bool isSpawned;

    /// <summary>
    /// When set, activation is refused while any of the first three entries of the level's track
    /// list is a T or SWITCH track, and retried every 1.5 seconds.
    /// </summary>
    public bool isTReactive;

	public bool playOnAwake;
	public bool hideOnFinish;
	
	/// <summary>
	/// Seconds from startTime to a timed activation; Update waits for the larger of this and
	/// restartTimeRange.x.
	/// </summary>
	public float timeUntilSpawn;
	/// <summary>
	/// True plays the reached waypoint's animation before its pause; false plays the next target's
	/// animation after the index advances.
	/// </summary>
	public bool anticipateAnim = true;
	/// <summary>
	/// Spawn chance compared with Random.value: 0.2 spawns about one time in five.
	/// </summary>
	public float proc = 0.2f;
	
	public bool isActive;
	
	public PlaneWaypoint[] waypoints;
	
	public ParticleSystem particles;
	
	/// <summary>
	/// When set, Activate(false) schedules CallActivate after a delay drawn from restartTimeRange,
	/// and Activate(true) leaves SetNextWaypoint to Update's first arrival.
	/// </summary>
	public bool restart;
	/// <summary>
	/// x is the lower and y the upper bound of the random delay; x above zero also delays
	/// playOnAwake spawns.
	/// </summary>
	public Vector2 restartTimeRange;
	
	public MaterialBannerChanger materialBannerChanger;

	/// <summary>
	/// The prop always moves along its own forward axis and only turns toward the waypoint at
	/// rotationDamping, so arrival is judged by distanceThreshold rather than by an exact position.
	/// </summary>
	public float speed = 5f;			
    public float rotationDamping = 3f;	
    public float distanceThreshold = 1f;	
    private GameObject mGameObject;
	
	private int currentWaypointIndex;
	
	private bool isPaused;
	
	/// <summary>
	/// May be null; every Play call checks it first.
	/// </summary>
	private Animator anim;
	
	/// <summary>
	/// Arrivals since the last activation; only ONCE reads it to end the run.
	/// </summary>
	private int wayptsReached;
	
	/// <summary>
	/// Rotation captured on the first Start or RetrySpawning and restored by Reset.
	/// </summary>
	private Vector3 initRot = Vector3.zero;
	
	/// <summary>
	/// Step direction for PING_PONG, +1 or -1.
	/// </summary>
	private int sign = 1;
	
	/// <summary>
	/// Time a timed spawn was armed; -1 means nothing is pending, and Update sets it back to -1
	/// once it activates.
	/// </summary>
	float startTime = -1f;
	
	/// <summary>
	/// Waypoint where Activate places the prop before it turns toward currentWaypointIndex.
	/// </summary>
	int spawnWptIndex;
	
	int sentido = 1;

    /// <summary>
    /// Puts the hidden prop at its resting waypoint with the initial rotation and clears isSpawned,
    /// so a later Activate(true) returns early until something sets isSpawned again.
    /// </summary>
    public void Reset()
    {
        switch (currentStart)
        {
            case start.FIRST:
                currentWaypointIndex = 0;
                break;
            case start.LAST:
                currentWaypointIndex = waypoints.Length - 1;
                break;
            case start.RANDOM:
                currentWaypointIndex = Random.Range(0, waypoints.Length);
                break;
        }

        if (waypoints.Length == 0)
        {
            return;
        }

        mTransform.localPosition = waypoints[currentWaypointIndex].transform.localPosition;
        mTransform.localEulerAngles = initRot;
        isSpawned = false;
        
		materialBannerChanger.Refresh();
    }

    public void Activate(bool activate) 
	{

        // Activating an already active prop does nothing; deactivation always runs.
        if(isActive && activate)
        {
            return;
        }

        if (activate)
        {
            // Any T or SWITCH in the first three tracks hides the prop and retries through
            // RetrySpawning 1.5 seconds later; with fewer than three tracks the check never fires.
            if (isTReactive)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (GameManager.SharedInstance().levelManager.trackList.Count >= 3)
                    {
                        if (GameManager.SharedInstance().levelManager.trackList[i].special == Track.trackSpecial.T || GameManager.SharedInstance().levelManager.trackList[i].special == Track.trackSpecial.SWITCH)
                        {
                            Invoke("RetrySpawning", 1.5f);
                            mGameObject.SetActive(false);
                            return;
                        }
                    }
                }
            }

            // Only a prop whose spawn roll succeeded may appear.
            if (!isSpawned)
            {
                return;
            }
			
			mGameObject.SetActive(true);
            switch (currentStart)
            {
                // FIRST enters at the last waypoint and flies to index 0.
                case start.FIRST:
                    currentWaypointIndex = 0;
					spawnWptIndex = waypoints.Length - 1;
					mTransform.localPosition = waypoints[spawnWptIndex].mTransform.localPosition;
		            mTransform.LookAt(waypoints[currentWaypointIndex].mTransform);
                    break;
                // LAST mirrors FIRST: it enters at index 0 and heads for the last waypoint.
                case start.LAST:
                    currentWaypointIndex = waypoints.Length - 1;
					spawnWptIndex = 0;
					mTransform.localPosition = waypoints[spawnWptIndex].mTransform.localPosition;
		            mTransform.LookAt(waypoints[currentWaypointIndex].mTransform);
                    break;
                case start.RANDOM:
                   
					// Draws a target, then redraws the spawn until it differs; with one waypoint
					// both stay 0.
					currentWaypointIndex = Random.Range(0, waypoints.Length);
					
					spawnWptIndex = 0;
					
					if(waypoints.Length > 1) {
						do 
						{
							spawnWptIndex = Random.Range(0, waypoints.Length);
						} while(currentWaypointIndex == spawnWptIndex);
					}	

					mTransform.localPosition = waypoints[spawnWptIndex].mTransform.localPosition;
		            mTransform.LookAt(waypoints[currentWaypointIndex].mTransform);
					
					// sentido is +1 when spawning below the target index, -1 otherwise, so the prop
					// flies on the way it came, as FIRST_OR_LAST_ONLY does; only ONCE mode steps by it.
					if(spawnWptIndex > currentWaypointIndex)
					{
						sentido = -1;
					}
					else
					{
						sentido = 1;
					}
                    break;
				case start.FIRST_OR_LAST_ONLY: 
						// Picks one end at random and targets its neighbour: with 5 waypoints, a
						// roll of 1 spawns at 4, targets 3 and sets sentido to -1.
						spawnWptIndex = Random.Range(0,2);
			
						if(spawnWptIndex != 0)
							spawnWptIndex = waypoints.Length - 1;
						
						if(spawnWptIndex == 0)
						{
							currentWaypointIndex = 1;
							sentido = 1;
						}
						else
						{
							currentWaypointIndex = waypoints.Length - 2;
							sentido = -1;
						}
						mTransform.localPosition = waypoints[spawnWptIndex].mTransform.localPosition;
		            	mTransform.LookAt(waypoints[currentWaypointIndex].mTransform);
					break;
            }
			isActive = true;
			
			switch(currentSpawnMethod)
			{
				case spawnMethod.TIME:
				case spawnMethod.TIME_PROC:
					if(playOnAwake == false)
						startTime = Time.time;
					break;
			}
			if(particles)
				particles.Play(true);
			
			// Without restart the arrival routine starts at once: the prop waits out its target's
			// pauseTime in place, and the index then moves past that target before any flight.
			if(!restart)
				StartCoroutine("SetNextWaypoint");
		} 
        else 
		{
			// Deactivation clears the run counters, hides the prop and lets Reset return it to
			// rest; a restart schedules the next appearance.
			wayptsReached = 0;
            currentWaypointIndex = 0;
			mGameObject.SetActive(false);
            isActive = false;
            Reset();

            if (restart)
            {
                Invoke("CallActivate", Random.Range(restartTimeRange[0], restartTimeRange[1]));
            }
			
		}
    }
	
	public void Start(){
		// Caches the transform and game object before Reset, which needs mTransform.
		mTransform = transform;
		mGameObject = gameObject;
		anim = GetComponent<Animator>();
		// A non-zero initRot is kept, so later calls do not overwrite it with a turned pose.
		if(initRot == Vector3.zero)
			initRot = mTransform.localEulerAngles;
		Reset();
		
		switch(currentSpawnMethod)
		{
			case spawnMethod.TIME:
				isSpawned = true;
				if(playOnAwake)
					startTime = Time.time;
				break;
			case spawnMethod.PROC:
			case spawnMethod.TIME_PROC:
				if(Random.value < proc)
				{	
					isSpawned = true;
					if(playOnAwake)
					{
						// Above zero, Update activates after that delay; otherwise the prop
						// appears now. Without playOnAwake a spawned prop waits for an outside
						// Activate(true), such as PlaneTrigger's.
						if(restartTimeRange.x > 0)
							startTime = Time.time;
						else
						{
							mGameObject.SetActive(true);
							Activate(true);
						}
					}
				} 
				else 
				{
					// A failed roll hides the prop; with restart, Activate(false) also schedules
					// CallActivate.
					isSpawned = false;
					Activate(false);
					mGameObject.SetActive(false);
				}
				break;
		}
		
		if(!isSpawned && restart)
		{
			// Retries the whole spawn roll after a random delay.
			Invoke("RetrySpawning", Random.Range(restartTimeRange[0], restartTimeRange[1]));
		}
	}
	
	void Update () 
	{
        // Nothing runs while not spawned or while the game manager reports a pause.
        if (!isSpawned || GameManager.SharedInstance().isPaused)
        {
            return;
        }

        if (!isActive)
        {
			
				// With timeUntilSpawn 2 and restartTimeRange.x 3, the prop appears 3 seconds after
				// startTime was armed.
				if(currentSpawnMethod == spawnMethod.TIME || currentSpawnMethod == spawnMethod.TIME_PROC)
				{
					if(Time.time - startTime >= Mathf.Max(timeUntilSpawn,restartTimeRange.x) && startTime != -1)
					{
						mGameObject.SetActive(true);
						Activate(true);
						startTime = -1f;
					}
				}
				
				// PROC only waits when restartTimeRange.x is above zero and playOnAwake armed
				// startTime.
				if(currentSpawnMethod == spawnMethod.PROC)
				{
					if(restartTimeRange.x > 0 && (Time.time - startTime) >= restartTimeRange.x && startTime != -1)
					{
						mGameObject.SetActive(true);
						Activate(true);
						startTime = -1f;
					}
				}
				return;
	    } 
        
		// Set by SetNextWaypoint during a waypoint's pause; it also keeps Update from starting
		// that routine again while waiting.
		if (isPaused){
            return;
		}
        
		// LookRotation needs a non-zero direction, so the turn is skipped when the prop sits
		// exactly on the waypoint.
		if(waypoints[currentWaypointIndex].mTransform.position - mTransform.position != Vector3.zero)
		{
     		Quaternion rotation = Quaternion.LookRotation(waypoints[currentWaypointIndex].mTransform.position - mTransform.position);
     		mTransform.rotation = Quaternion.Slerp(mTransform.rotation, rotation, Time.deltaTime * rotationDamping);
		}
        mTransform.Translate(0, 0, Time.deltaTime * speed);

		float distance = Vector3.Distance(mTransform.position, waypoints[currentWaypointIndex].mTransform.position);
        // StartCoroutine runs SetNextWaypoint up to its first yield, so isPaused is already set
        // when wayptsReached is incremented, and the next frame sees the pause.
        if (distance < distanceThreshold) 
		{
            StartCoroutine("SetNextWaypoint");
			wayptsReached++;
        }
		
	}
	
	/// <summary>
	/// Re-runs the spawn decision for a hidden prop as Start does, but shows the object when the
	/// roll succeeds.
	/// </summary>
	void RetrySpawning()
	{
		mTransform = transform;
		mGameObject = gameObject;
		
        if (isTReactive)
        {
            for (int i = 0; i < 3; i++)
            {
                if (GameManager.SharedInstance().levelManager.trackList.Count >= 3)
                {
                    if (GameManager.SharedInstance().levelManager.trackList[i].special == Track.trackSpecial.T || GameManager.SharedInstance().levelManager.trackList[i].special == Track.trackSpecial.SWITCH)
                    {
                        Invoke("RetrySpawning", 1.5f);
                        mGameObject.SetActive(false);
                        return;
                    }
                }
            }
        }

        // An active prop keeps its run and the retry ends here.
        if (isActive)
		{
            return;
		}
		
		anim = GetComponent<Animator>();
		
		if(initRot == Vector3.zero)
			initRot = mTransform.localEulerAngles;
		
		Reset();
		 
        switch (currentSpawnMethod)
        {
            case spawnMethod.TIME:
				isSpawned = true;
				mGameObject.SetActive(true);
				if(playOnAwake)
					startTime = Time.time;
				break;
            case spawnMethod.PROC:
            case spawnMethod.TIME_PROC:
                if (Random.value < proc)
                {
					isSpawned = true;
					mGameObject.SetActive(true);
					if(playOnAwake)
					{
						if(restartTimeRange.x > 0)
							startTime = Time.time;
						else 
							Activate(true);
					}
                }
                else
                {
					isSpawned = false;
					Activate(false);
					mGameObject.SetActive(false);
                }
                break;
        }
	}
	
	void CallActivate()
	{
		if(isActive) {
			return;	
		}
		
		mGameObject.SetActive(true);
		// Activate(false) cleared isSpawned through Reset; the reappearance spawns the prop again.
		isSpawned = true;
		
		// The spawn roll is redone here; if it fails, isSpawned is false again, so Activate(true)
		// returns and the prop stays hidden.
		if(currentStart == start.FIRST_OR_LAST_ONLY)
			RetrySpawning();
		
		Activate(true);
	}

    /// <summary>
    /// Handles one arrival: plays a waypoint animation, holds still for the reached waypoint's
    /// pauseTime, then advances currentWaypointIndex according to currentRepeatType.
    /// </summary>
    IEnumerator SetNextWaypoint() 
	{
        if (!isActive)
        {
            yield break;
        }

		if(anticipateAnim) {
			GetWaypointAnim();	
		}

        isPaused = true;
        yield return new WaitForSeconds(waypoints[currentWaypointIndex].pauseTime);
        isPaused = false;

		//REPITACIÓN LINEAL, EN CASO DE QUE LLEGUE AL FINAL VUELVE A APARECER POR EL PRINCIPIO

        switch (currentRepeatType)
        {
            // ONCE steps by sentido and ends after Length-1 arrivals: with 4 waypoints, a spawn at
            // 0 targets 1, 2 and 3, and the arrival at 3 makes wayptsReached 3, ending the run.
            case repeatType.ONCE:
                currentWaypointIndex+= sentido;
                if (currentWaypointIndex >= waypoints.Length)
                {
                    currentWaypointIndex = 0;
                }
				
				if(currentWaypointIndex < 0)
				{
					currentWaypointIndex = waypoints.Length - 1;
				}

                if (wayptsReached >= waypoints.Length - 1)
                {
					// Ending hides the prop under hideOnFinish or restart; otherwise it stops in
					// place, still visible and spawned, with isActive false so a trigger can start
					// it again.
					if(hideOnFinish || restart)
                    {
                        Activate(false);
                    }
                    else
                    {
						wayptsReached = 0;
                        currentWaypointIndex = 0;
                        isActive = false;
                    }
                }
                break;
            case repeatType.LINEAR:
                // Past the last index, LINEAR hides the prop or wraps to index 0.
                currentWaypointIndex++;
                if (currentWaypointIndex >= waypoints.Length)
                {
					if(hideOnFinish)
                    {
                        Activate(false);
                    }
                    else
                    {
                        currentWaypointIndex = 0;
                    }
                }
                break;
            case repeatType.PING_PONG:
                // At either end the prop turns back, whichever way it came there (a LAST start
                // arrives at the last index first).
                if (currentWaypointIndex == waypoints.Length - 1)
                    sign = -1;
                else if (currentWaypointIndex == 0)
                    sign = 1;
                currentWaypointIndex += sign;
                // With 4 waypoints and sign 1 at index 2, the step lands on 3 and sign flips to
                // -1; a step landing on 0 hides the prop under hideOnFinish.
                if (currentWaypointIndex == waypoints.Length - 1)
                {
                    sign *= -1;
                }
                if (currentWaypointIndex == 0)
                {
					if (hideOnFinish)
                    {
                        Activate(false);
                    }
                    else
                    {
                        sign *= -1;
                    }
                }
                break;
            case repeatType.RANDOM:
                // Draws any index other than the current one.
                int rand = 0;
                do
                {
                    rand = Random.Range(0, waypoints.Length);
                } while (rand == currentWaypointIndex);
                currentWaypointIndex = rand;
                break;
        }
		
		// Animation for the new target when anticipateAnim is off.
		if(anticipateAnim == false) {
			GetWaypointAnim();	
		}
    }
	
	
	void GetWaypointAnim()
	{
		// One Random.value roll picks the animation. With two entries, rareAnimProc[0] is the
		// upper bound and rareAnimProc[1] the lower: for {0.3, 0.1}, a roll of 0.05 plays
		// rareAnimName[1], 0.2 plays rareAnimName[0] and 0.5 plays animName.
		float roll = Random.value;
			
		// Guards an index past the end of waypoints.
		if(currentWaypointIndex >= waypoints.Length)
		{
			if(hideOnFinish)
				Activate(false);
			
			return;
		}
		
		if(waypoints[currentWaypointIndex].rareAnimProc.Length == 2)
		{
			if(roll < waypoints[currentWaypointIndex].rareAnimProc[1])
			{
				if(anim)
					anim.Play(waypoints[currentWaypointIndex].rareAnimName[1]);
			}
			else if(roll > waypoints[currentWaypointIndex].rareAnimProc[1] && roll < waypoints[currentWaypointIndex].rareAnimProc[0])
			{
				if(anim)
					anim.Play(waypoints[currentWaypointIndex].rareAnimName[0]);
			}
			else
			{
				if(anim)
					anim.Play(waypoints[currentWaypointIndex].animName);
			}
			
		} else if(waypoints[currentWaypointIndex].rareAnimProc.Length == 1) {	
			// With one entry, a roll below rareAnimProc[0] plays rareAnimName[0]; any other roll
			// plays the default.
			if(roll < waypoints[currentWaypointIndex].rareAnimProc[0])
			{
				if(anim)
					anim.Play(waypoints[currentWaypointIndex].rareAnimName[0]);
			}	
			else
			{
				if(anim)
					anim.Play(waypoints[currentWaypointIndex].animName);
			}
		} else {
			if(anim)
				anim.Play(waypoints[currentWaypointIndex].animName);
		}	
	}
}
