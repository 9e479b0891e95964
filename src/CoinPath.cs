/*
 * Lays out a trail of pooled coins in the air ahead of the player during a boost, and later clears
 * it. Create works out the trail length from game speed and boost time, gets a random lane plan
 * from CreateRandomBehaviour, and places one coin per step along that plan, with a half-offset
 * coin at each lane change. When a track sits under the pivot and a coin comes within 30 units of
 * it, the main trail stops and CreateBifurcation lays one or two sideways branches. Coins stay in
 * path and end markers in ends until Destroy returns the coins and resets every transform and
 * counter. AdaptCoinPosition and FixCoinPos re-snap existing coins to the current lane X values.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinPath : MonoBehaviour
{
    [HideInInspector]
    public Transform mTransform;
    /// <summary>
    /// Reference point for branching: its world position is compared with each coin's position in
    /// Create, and its local position is the origin of every branch in CreateBifurcation.
    /// </summary>
    public Transform pivot;
    /// <summary>
    /// ends[0] must always exist because Destroy and the right branch write to it unconditionally;
    /// ends[1] is only created by a left branch and is destroyed again in Destroy.
    /// </summary>
    public List<Transform> ends;
    /// <summary>
    /// Becomes true once the trail and every expected branch are laid out, and false again in
    /// Destroy.
    /// </summary>
    private bool isCreated = false;
    /// <summary>
    /// Lane plan for the current trail: each entry gives a lane and how many consecutive coins go
    /// in it.
    /// </summary>
    private List<CoinPathBehaviour> currentBehaviour;
    /// <summary>
    /// Left non-null only through SetPivot; while non-null, Create checks coin distances to the
    /// pivot and may branch.
    /// </summary>
    internal Track trackUnderPivot;
    /// <summary>
    /// bifurcationIndex counts CreateBifurcation calls made so far and bifurcations is the number
    /// expected; isCreated is set when they match, so with two branches only the second call
    /// finishes the path.
    /// </summary>
    private int bifurcationIndex = 0;
    private int bifurcations = 0;

    /// <summary>
    /// Together with distanceBetweenCoins this forms the step used to turn path length into a coin
    /// count: a width of 1 and a spacing of 5 give one coin per 6 units.
    /// </summary>
    public float coinWidth = 1;
    public float distanceBetweenCoins = 5;
    /// <summary>
    /// Both bounds are scaled by CurGameSpeed / 20, rounded, in CreateRandomBehaviour, so faster
    /// play gives longer runs per lane.
    /// </summary>
    public int minCoinsPerNode = 10;
    public int maxCoinsPerNode = 35;
    [HideInInspector]
    public List<Coin> path = new List<Coin>();
    /// <summary>
    /// X of the last coin placed; a MIDDLE transition coin sits at half of it, which puts it
    /// between the previous side lane and the centre. It is a field, so its value carries over into
    /// the next Create call.
    /// </summary>
    private float lastxPos;
    /// <summary>
    /// True only for the first coin after a lane change. Combined with nodeIndex &gt; 0 in Create,
    /// it keeps the very first coin of a trail from being half-offset.
    /// </summary>
    private bool firstCoinOnNewLane = true;
    private int coinsPickedSingleBoost;
    /// <summary>
    /// Set in Create to the number of coins planned for the main trail; coins added by branches are
    /// not counted in it.
    /// </summary>
    private int numCoinsInBoost;

    /// <summary>
    /// Re-snaps LEFT and RIGHT coins to the lane X values of the given minigame, keeping each
    /// coin's current local y and z; MIDDLE coins and MINIGAME04-only values are left alone unless
    /// that type is passed. The x is applied along the coin's own right axis, so an unrotated coin
    /// simply gets its local x replaced.
    /// </summary>
    public void AdaptCoinPosition(GameManager.minigameType type)
    {
        switch (type)
        {
            case GameManager.minigameType.MINIGAME01:
            case GameManager.minigameType.MINIGAME02:
                for (int i = 0; i < path.Count; i++)
                {
                    switch (path[i].lane)
                    {
                        case PlayerController.lane.LEFT:
                            // Transition coins keep their half offset here as well: with
                            // MG1LanesX.x = -4 such a coin goes to -2, while the others go to -4.
                            if (path[i].firstInPath)
                                path[i].mTransform.localPosition = path[i].mTransform.right * (GameManager.SharedInstance().MG1LanesX.x / 2) + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            else
                                path[i].mTransform.localPosition = path[i].mTransform.right * GameManager.SharedInstance().MG1LanesX.x + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            break;
                        case PlayerController.lane.RIGHT:
                            if (path[i].firstInPath)
                                path[i].mTransform.localPosition = path[i].mTransform.right * (GameManager.SharedInstance().MG1LanesX.z / 2) + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            else
                                path[i].mTransform.localPosition = path[i].mTransform.right * GameManager.SharedInstance().MG1LanesX.z + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            break;
                    }
                }
                break;
            // Same rule as above, but reading the MG4LanesX values.
            case GameManager.minigameType.MINIGAME04:
                for (int i = 0; i < path.Count; i++)
                {
                    switch (path[i].lane)
                    {
                        case PlayerController.lane.LEFT:
                            if (path[i].firstInPath)
                                path[i].mTransform.localPosition = path[i].mTransform.right * (GameManager.SharedInstance().MG4LanesX.x / 2) + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            else
                                path[i].mTransform.localPosition = path[i].mTransform.right * GameManager.SharedInstance().MG4LanesX.x + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            break;
                        case PlayerController.lane.RIGHT:
                            if (path[i].firstInPath)
                                path[i].mTransform.localPosition = path[i].mTransform.right * (GameManager.SharedInstance().MG4LanesX.z / 2) + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            else
                                path[i].mTransform.localPosition = path[i].mTransform.right * GameManager.SharedInstance().MG4LanesX.z + path[i].mTransform.up * path[i].mTransform.localPosition.y + path[i].mTransform.forward * path[i].mTransform.localPosition.z;
                            break;
                    }
                }
                break;
        }
    }



    /// <summary>
    /// A null track moves the pivot to the world origin and also clears trackUnderPivot, which
    /// turns off branching in Create.
    /// </summary>
    public void SetPivot(Track track)
    {
        if (track)
            pivot.position = track.mTransform.position;
        else
            pivot.position = Vector3.zero;
        trackUnderPivot = track;
    }


    /// <summary>
    /// Pickup counter for the current trail. Create resets the backing field directly, so the reset
    /// never triggers the feedback below.
    /// </summary>
    public int CoinsPickedSingleBoost
    {
        get { return coinsPickedSingleBoost; }

        set
        {
            coinsPickedSingleBoost = value;

            // Exact equality, so the feedback fires once, at the moment the count reaches the
            // planned main-trail total, and not again if more coins are added.
            if (coinsPickedSingleBoost == numCoinsInBoost)
                UIManager.ShowFeedback(UIManager.PositiveFeedbackType.pickAllBoostCoins);
        }
    }

    /// <summary>
    /// Builds the main trail in one pass. Each iteration takes a coin from the pool, places it by
    /// lane and minigame, then either activates it, or, near a pivot track, hands over to
    /// CreateBifurcation and stops. Coins are appended to path without clearing it, so Destroy is
    /// expected to run between trails.
    /// </summary>
    public void Create()
    {
        coinsPickedSingleBoost = 0;
        // The plan is drawn before positioning, so the first node's lane, which is always MIDDLE,
        // is known when the loop starts.
        currentBehaviour = CreateRandomBehaviour();
        // The pivot's world position is saved and restored around the root move below, because
        // SetPivot(null) and moving mTransform would otherwise change it.
        Vector3 tempPivotPos = pivot.position;
        switch (GameManager.SharedInstance().currentMinigameType)
        {
            case GameManager.minigameType.MINIGAME01:
                SetPivot(null);
                // Places the root 1.5 seconds of boosted travel ahead of the minigame manager;
                // with CurGameSpeed 20 and boostSpeed 10 that is 30 * 1.5 = 45 units forward.
                mTransform.position = GameManager.SharedInstance().minigame01Manager.mTransform.position + Vector3.forward * (GameManager.SharedInstance().CurGameSpeed + GameManager.SharedInstance().boostSpeed) * 1.5f;
                break;
            case GameManager.minigameType.MINIGAME02:
                // MINIGAME02 does not call SetPivot(null), so it is the only case here where
                // trackUnderPivot can survive into the loop and cause branching.
                mTransform.position = GameManager.SharedInstance().minigame02Manager.mTransform.position + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * (GameManager.SharedInstance().CurGameSpeed + GameManager.SharedInstance().boostSpeed) * 1.5f;
                break;
            case GameManager.minigameType.MINIGAME04:
                SetPivot(null);
                mTransform.position = GameManager.SharedInstance().minigame04Manager.mTransform.position + Vector3.forward * (GameManager.SharedInstance().CurGameSpeed + GameManager.SharedInstance().boostSpeed) * 1.5f;
                break;
        }
        pivot.position = tempPivotPos;

        // Moves the pivot to the first track in the list marked T, if there is one; the distance
        // test in the loop measures against this point.
        for(int i=0; i<GameManager.SharedInstance().levelManager.trackList.Count; i++)
        {
            if(GameManager.SharedInstance().levelManager.trackList[i].special == Track.trackSpecial.T)
            {
                pivot.position = GameManager.SharedInstance().levelManager.trackList[i].mTransform.position;
                break;
            }
        }

        bool isBifurcationCoin = false;

        Coin newCoin;
        int nodeIndex = 0;
        float pathPos = 0;
        int totBifurCoins = 0;
        float pathLength = 0;
        // Starts on the plan's first lane; tempLane only changes when a node's coin count is used
        // up.
        PlayerController.lane tempLane = currentBehaviour[0].lane;
        // Distance covered during the boost at boosted speed, where each boost level above 1 adds
        // secondsForPowerupLevel. Example: speed 20, boostSpeed 10, boostDuration 3, BoostLevel 1
        // gives 30 * 3 = 90 units.
        pathLength = (GameManager.SharedInstance().CurGameSpeed + GameManager.SharedInstance().boostSpeed) * (GameManager.SharedInstance().boostDuration + (GameManager.SharedInstance().BoostLevel - 1) * GameManager.SharedInstance().secondsForPowerupLevel);
        // Coins that fit in that length, minus a speed-based deduction. Continuing the example: 90
        // / (1 + 5) = 15, minus 20 / 2.5 = 8, gives 7 coins. A zero or negative result skips the
        // loop entirely.
        numCoinsInBoost = Mathf.RoundToInt(pathLength / (coinWidth + distanceBetweenCoins) - GameManager.SharedInstance().CurGameSpeed/ 2.5f);
            
        if (numCoinsInBoost > 0)
        {
            for (int i = 0; i < numCoinsInBoost; i++)
            {
                newCoin = GameManager.SharedInstance().poolManagerItems.GetCoin();
                newCoin.mTransform = newCoin.transform;
                newCoin.firstInPath = false;
                newCoin.mTransform.localEulerAngles = Vector3.zero;
                // The coin is added before it is positioned, so distanceBetweenCoins * path.Count
                // puts the first coin of an empty path one spacing ahead of the root, not at it.
                path.Add(newCoin);
                if(GameManager.SharedInstance().IsCoinsx2PowerupActive)
                    newCoin.coinMesh.mesh = GameManager.SharedInstance().levelManager.coinDoubleMesh;
                totBifurCoins++;
                switch (tempLane)
                {
                    case PlayerController.lane.LEFT:
                        Vector3 laneXPos;
                        switch (GameManager.SharedInstance().currentMinigameType)
                        {
                            case GameManager.minigameType.MINIGAME01:
                                // The first coin after a lane change sits at half the target lane
                                // X, which makes a diagonal step: with MG1LanesX.x = -4 the coins
                                // go -2, then -4, -4 and so on.
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = Vector3.right * (GameManager.SharedInstance().MG1LanesX.x / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = Vector3.right * GameManager.SharedInstance().MG1LanesX.x;

                                lastxPos = laneXPos.x;
                                // Coins are lifted 5 units above boostHeight and spaced forward by
                                // distanceBetweenCoins alone, whereas pathPos below advances by
                                // coinWidth + distanceBetweenCoins.
                                newCoin.mTransform.localPosition = laneXPos + Vector3.up * (GameManager.SharedInstance().boostHeight + 5) + Vector3.forward * distanceBetweenCoins * path.Count;
                                break;
                            case GameManager.minigameType.MINIGAME02:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    // In MINIGAME02 the lane, height and forward offsets follow
                                    // the first player's axes, so the trail follows that player's
                                    // facing; lastxPos keeps only the world x part of the rotated
                                    // offset.
                                    laneXPos = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * (GameManager.SharedInstance().MG1LanesX.x / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * GameManager.SharedInstance().MG1LanesX.x;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.up * (GameManager.SharedInstance().boostHeight + 5) + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * distanceBetweenCoins * path.Count;
                                break;
                            case GameManager.minigameType.MINIGAME04:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = GameManager.SharedInstance().minigame04Manager.mTransform.right * (GameManager.SharedInstance().MG4LanesX.x / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = GameManager.SharedInstance().minigame04Manager.mTransform.right * GameManager.SharedInstance().MG4LanesX.x;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + GameManager.SharedInstance().minigame04Manager.mTransform.up * (GameManager.SharedInstance().boostHeight + 5) + GameManager.SharedInstance().minigame04Manager.mTransform.forward * distanceBetweenCoins * path.Count;
                                break;
                        }           
                        break;

                    case PlayerController.lane.MIDDLE:
                        switch (GameManager.SharedInstance().currentMinigameType)
                        {
                            case GameManager.minigameType.MINIGAME01:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    // Coming back to the centre, the transition coin takes half of
                                    // the last X, so a return from -4 places it at -2 before the
                                    // coins settle at MG1LanesX.y.
                                    laneXPos = Vector3.right * (lastxPos / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = Vector3.right * GameManager.SharedInstance().MG1LanesX.y;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + Vector3.up * (GameManager.SharedInstance().boostHeight + 5) + Vector3.forward * distanceBetweenCoins * path.Count;
                                break;
                            case GameManager.minigameType.MINIGAME02:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * (lastxPos / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * GameManager.SharedInstance().MG1LanesX.y;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.up * (GameManager.SharedInstance().boostHeight + 5) + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * distanceBetweenCoins * path.Count;
                                break;
                            case GameManager.minigameType.MINIGAME04:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = GameManager.SharedInstance().minigame04Manager.mTransform.right * (lastxPos / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = GameManager.SharedInstance().minigame04Manager.mTransform.right * GameManager.SharedInstance().MG4LanesX.y;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + GameManager.SharedInstance().minigame04Manager.mTransform.up * (GameManager.SharedInstance().boostHeight + 5) + GameManager.SharedInstance().minigame04Manager.mTransform.forward * distanceBetweenCoins * path.Count;
                                break;
                        }
                        break;

                    case PlayerController.lane.RIGHT:
                        switch (GameManager.SharedInstance().currentMinigameType)
                        {
                            case GameManager.minigameType.MINIGAME01:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = Vector3.right * (GameManager.SharedInstance().MG1LanesX.z / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = Vector3.right * GameManager.SharedInstance().MG1LanesX.z;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + Vector3.up * (GameManager.SharedInstance().boostHeight + 5) + Vector3.forward * distanceBetweenCoins * path.Count;
                                break;
                            case GameManager.minigameType.MINIGAME02:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * (GameManager.SharedInstance().MG1LanesX.z / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * GameManager.SharedInstance().MG1LanesX.z;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.up * (GameManager.SharedInstance().boostHeight + 5) + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * distanceBetweenCoins * path.Count;
                                break;
                            case GameManager.minigameType.MINIGAME04:
                                if (firstCoinOnNewLane && nodeIndex > 0)
                                {
                                    laneXPos = GameManager.SharedInstance().minigame04Manager.mTransform.right * (GameManager.SharedInstance().MG4LanesX.z / 2);
                                    newCoin.firstInPath = true;
                                }
                                else
                                    laneXPos = GameManager.SharedInstance().minigame04Manager.mTransform.right * GameManager.SharedInstance().MG4LanesX.z;

                                lastxPos = laneXPos.x;
                                newCoin.mTransform.localPosition = laneXPos + GameManager.SharedInstance().minigame04Manager.mTransform.up * (GameManager.SharedInstance().boostHeight + 5) + GameManager.SharedInstance().minigame04Manager.mTransform.forward * distanceBetweenCoins * path.Count;
                                break;
                        }
                        break;
                }

                // Cleared after every coin, so only the first coin after a node change gets the
                // half offset.
                firstCoinOnNewLane = false;
                newCoin.Lane = tempLane;

                // Without a pivot track every coin is activated as soon as it is placed.
                if (trackUnderPivot != null)
                {
                    float dist = Vector3.Distance(pivot.position, newCoin.mTransform.position);
                    // Coins more than 30 units from the pivot are shown normally; the first coin
                    // within 30 units is left in path without being activated here, and branching
                    // begins.
                    if (dist > 30)
                        newCoin.gameObject.SetActive(true);
                    else
                    {
                        // For an L track, only the direction it turns gets a branch. Each branch
                        // call is followed by break, which ends the whole coin loop, not just this
                        // if.
                        if (trackUnderPivot.isL)
                        {
                            if (trackUnderPivot.LDir == Track.Ldirection.RIGHT)
                            {
                                bifurcations = 1;
                                CreateBifurcation(PlayerController.turn.RIGHT, pathLength, pathPos, nodeIndex);
                                isBifurcationCoin = true;
                                break;
                            }
                            else if (trackUnderPivot.LDir == Track.Ldirection.LEFT)
                            {
                                bifurcations = 1;
                                CreateBifurcation(PlayerController.turn.LEFT, pathLength, pathPos, nodeIndex);
                                isBifurcationCoin = true;
                                break;
                            }
                        }
                        else
                        {
                            // A non-L track gets a branch on both sides. RIGHT runs first and LEFT
                            // second, so the LEFT call is the one whose bifurcationIndex reaches 2
                            // and sets isCreated.
                            bifurcations = 2;
                            CreateBifurcation(PlayerController.turn.RIGHT, pathLength, pathPos, nodeIndex);
                            CreateBifurcation(PlayerController.turn.LEFT, pathLength, pathPos, nodeIndex);
                            isBifurcationCoin = true;
                            break;
                        }

                    }
                }
                else
                    newCoin.gameObject.SetActive(true);

                // pathPos is measured in the same step units as pathLength, so CreateBifurcation
                // can compare the two to see how much boost length remains.
                pathPos += coinWidth + distanceBetweenCoins;
                // Moves to the next plan node once this node's count is reached. Past the last
                // node tempLane keeps its value and firstCoinOnNewLane is not set, so no
                // transition coin is made.
                if (totBifurCoins == currentBehaviour[nodeIndex].coinCount)
                {
                    nodeIndex++;
                    if (nodeIndex < currentBehaviour.Count)
                    {
                        tempLane = currentBehaviour[nodeIndex].lane;
                        firstCoinOnNewLane = true;
                    }
                    totBifurCoins = 0;
                }
            }
        }

        // If branching happened, CreateBifurcation sets the end marker and isCreated instead.
        // Otherwise, the end marker goes on the last coin; with no coin it stays at the origin.
        if (!isBifurcationCoin)
        {
            if (path.Count > 0)
                ends[0].transform.localPosition = path[path.Count - 1].transform.localPosition;
            isCreated = true;
        }
    }

    /// <summary>
    /// Returns the trail to its empty state so Create can run again: counters cleared, coins reset,
    /// the extra end marker removed, and the root and pivot zeroed.
    /// </summary>
    public void Destroy()
    {
        isCreated = false;
        bifurcationIndex = 0;
        bifurcations = 0;
        for (int i = 0; i < path.Count; i++)
        {
            // Restores the single-coin mesh, because Create swaps in the double mesh while the x2
            // powerup is active and pooled coins would otherwise keep it.
            path[i].coinMesh.mesh = GameManager.SharedInstance().levelManager.coinSingleMesh;
            path[i].transform.position = Vector3.zero;
            path[i].Reset(false);
        }
        path.Clear();
        ends[0].localPosition = Vector3.zero;
        ends[0].localEulerAngles = Vector3.zero;
        // Only a left branch adds ends[1], so at most one extra marker exists to remove here.
        if (ends.Count > 1)
        {
            Transform tempEnd = ends[1];
            ends.Remove(tempEnd);
            // CoinPath.Destroy takes no arguments, so this one-argument call resolves to Unity's
            // Object.Destroy and does not recurse.
            Destroy(tempEnd.gameObject);
        }
        mTransform.position = Vector3.zero;
        mTransform.localEulerAngles = Vector3.zero;
        pivot.localPosition = Vector3.zero;
        pivot.localEulerAngles = Vector3.zero;
        // Runs after the pivot reset, so the pivot ends at world zero and trackUnderPivot is null,
        // which disables branching until SetPivot is given a track.
        SetPivot(null);
    }

    void Start()
    {
        mTransform = transform;
    }

    void Update()
    {
        // The && binds tighter than ||: Update stops when not PLAYING, or when tracks exist and
        // minigame02Manager.canRotate is set.
        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING || GameManager.SharedInstance().levelManager.trackList.Count > 0 && GameManager.SharedInstance().minigame02Manager.canRotate)
            return;
        // A pivot that has drifted behind the root on local z is snapped back to the root's
        // origin; all three axes are zeroed, not just z.
        if (pivot.localPosition.z < 0)
            pivot.localPosition = Vector3.zero;

        if (!isCreated)
            return;
    }

    /// <summary>
    /// Forwards the value to GameManager.AddCoins with the flag set to true.
    /// </summary>
    public void AddCoins(int coinValue)
    {
        GameManager.SharedInstance().AddCoins(coinValue, true);
    }

    /// <summary>
    /// Snaps active coins to the current lane X values in world space, for MINIGAME02 and
    /// MINIGAME04 only.
    /// </summary>
    public void FixCoinPos()
    {
        // The root is moved to the origin first; coins are its children, so their world y and z
        // used below are read after this move.
        mTransform.position = Vector3.zero;
        for (int i = 0; i < path.Count; i++)
        {
            // Coins that are inactive are skipped; in Create this includes the coin that triggered
            // branching.
            if (path[i].gameObject.activeSelf)
            {
                switch (path[i].Lane)
                {
                    case PlayerController.lane.LEFT:
                        switch (GameManager.SharedInstance().currentMinigameType)
                        {
                            // MINIGAME01 has no case in these switches, so its coins keep their x
                            // and only move with the root.
                            case GameManager.minigameType.MINIGAME02:
                                path[i].mTransform.position = new Vector3(GameManager.SharedInstance().MG1LanesX.x, path[i].transform.position.y, path[i].transform.position.z);
                                break;
                            case GameManager.minigameType.MINIGAME04:
                                path[i].mTransform.position = new Vector3(GameManager.SharedInstance().MG4LanesX.x, path[i].transform.position.y, path[i].transform.position.z);
                                break;
                        }                            
                        break;
                    case PlayerController.lane.MIDDLE:
                        switch (GameManager.SharedInstance().currentMinigameType)
                        {
                            case GameManager.minigameType.MINIGAME02:
                                path[i].mTransform.position = new Vector3(GameManager.SharedInstance().MG1LanesX.y, path[i].transform.position.y, path[i].transform.position.z);
                                break;
                            case GameManager.minigameType.MINIGAME04:
                                path[i].mTransform.position = new Vector3(GameManager.SharedInstance().MG4LanesX.y, path[i].transform.position.y, path[i].transform.position.z);
                                break;
                        }                            
                        break;
                    case PlayerController.lane.RIGHT:
                        switch (GameManager.SharedInstance().currentMinigameType)
                        {
                            case GameManager.minigameType.MINIGAME02:
                                path[i].mTransform.position = new Vector3(GameManager.SharedInstance().MG1LanesX.z, path[i].transform.position.y, path[i].transform.position.z);
                                break;
                            case GameManager.minigameType.MINIGAME04:
                                path[i].mTransform.position = new Vector3(GameManager.SharedInstance().MG4LanesX.z, path[i].transform.position.y, path[i].transform.position.z);
                                break;
                        }                            
                        break;
                    case PlayerController.lane.NONE:
                        break;
                }

            }
        }
        // End markers are put back on the centre line at x 0, keeping their y and z.
        for (int i = 0; i < ends.Count; i++)
        {
            ends[i].transform.position = new Vector3(0, ends[i].transform.position.y, ends[i].transform.position.z);
        }
    }

    /// <summary>
    /// Lays one sideways branch starting 30 units to the chosen side of the pivot. It goes on with
    /// the lane plan from node index, starts 50 units further along the boost length than the main
    /// trail reached, and finishes by setting an end marker. curPathPos is a copy, so a second call
    /// starts from the same point.
    /// </summary>
    void CreateBifurcation(PlayerController.turn direction, float pathLength, float curPathPos, int index)
    {
        bifurcationIndex++;
        Debug.Log(" starting bifur");
        // RIGHT gives +1 and LEFT gives -1; every sideways step and lane offset below is
        // multiplied by it, which mirrors the left branch.
        int orientation = 1;
        switch (direction)
        {
            case PlayerController.turn.RIGHT:
                orientation = 1;
                break;
            case PlayerController.turn.LEFT:
                orientation = -1;
                break;
        }
        Coin newCoin;
        int totBifurCoins = 0;
        // Branch geometry always uses the first player of minigame02Manager; Create only reaches
        // this method in MINIGAME02, because the other types clear trackUnderPivot.
        Vector3 tempNodePos = pivot.localPosition + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * 30 * orientation + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.up * (GameManager.SharedInstance().boostHeight + 5);
        int nodeIndex = index;
        PlayerController.lane tempLane = PlayerController.lane.MIDDLE;

        // The turn takes 50 units of the boost length. If that pushes past pathLength, or the plan
        // is used up, no branch coins are made and only the end marker is placed.
        curPathPos += 50;
        float relativePathLength = curPathPos / pathLength;
        if (relativePathLength > 1 || nodeIndex >= currentBehaviour.Count)
        {
            switch (direction)
            {
                case PlayerController.turn.RIGHT:
                    ends[0].transform.localPosition = path[path.Count - 1].transform.localPosition;
                    break;
                case PlayerController.turn.LEFT:
                    // A left branch adds a new End object as ends[1], parented to the root so it
                    // moves with the trail and is removed by Destroy.
                    ends.Add(new GameObject("End").transform);
                    ends[1].transform.parent = mTransform;
                    ends[1].transform.localPosition = path[path.Count - 1].transform.localPosition;
                    break;
                default:
                    return;
            }
            Debug.Log("bifurc index: " + bifurcationIndex + "    total: " + bifurcations);
            // isCreated is only set on the call that reaches the expected branch count, even when
            // the branch is skipped.
            if (bifurcationIndex == bifurcations)
                isCreated = true;
            return;
        }
        // totBifurCoins is still 0 here, so this only fires when the node's coin count is 0;
        // otherwise the branch starts in MIDDLE.
        if (nodeIndex < currentBehaviour.Count && totBifurCoins == currentBehaviour[nodeIndex].coinCount)
        {
            tempLane = currentBehaviour[nodeIndex].lane;
            nodeIndex++;
            totBifurCoins = 0;
        }
        // Coins for the remaining length. Example: pathLength 90, main trail at 12 plus 50 gives
        // 62, and (90 - 62) / 6 = 4.67, rounded to 5 coins.
        int numCoins = Mathf.RoundToInt((pathLength - curPathPos) / (coinWidth + distanceBetweenCoins));
        if (numCoins > 0)
        {
            for (int i = 0; i < numCoins; i++)
            {
                newCoin = GameManager.SharedInstance().poolManagerItems.GetCoin();
                newCoin.mTransform = newCoin.transform;
                // Turned 90 degrees about y so the coins face along the sideways branch.
                newCoin.mTransform.localEulerAngles = new Vector3(0,90,0);
                path.Add(newCoin);
                if(GameManager.SharedInstance().IsCoinsx2PowerupActive)
                    newCoin.coinMesh.mesh = GameManager.SharedInstance().levelManager.coinDoubleMesh;
                totBifurCoins++;
                switch (tempLane)
                {
                    case PlayerController.lane.LEFT:
                        // tempNodePos moves one spacing sideways per coin and marks the branch's
                        // centre line; the lane offset is added afterwards along the player's
                        // forward axis and is not stored, so lane changes do not build up.
                        newCoin.mTransform.localPosition = tempNodePos + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * distanceBetweenCoins * orientation;
                        tempNodePos = newCoin.mTransform.localPosition;
                        newCoin.mTransform.localPosition += GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * GameManager.SharedInstance().MG1LanesX.x * orientation;
                        break;
                    case PlayerController.lane.MIDDLE:
                        newCoin.mTransform.localPosition = tempNodePos + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * distanceBetweenCoins * orientation;
                        tempNodePos = newCoin.mTransform.localPosition;
                        newCoin.mTransform.localPosition += GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * GameManager.SharedInstance().MG1LanesX.y * orientation;
                        break;
                    case PlayerController.lane.RIGHT:
                        newCoin.mTransform.localPosition = tempNodePos + GameManager.SharedInstance().minigame02Manager.players[0].mTransform.right * distanceBetweenCoins * orientation;
                        tempNodePos = newCoin.mTransform.localPosition;
                        newCoin.mTransform.localPosition += GameManager.SharedInstance().minigame02Manager.players[0].mTransform.forward * GameManager.SharedInstance().MG1LanesX.z * orientation;
                        break;
                }
                newCoin.Lane = tempLane;
                // Branch coins are always activated, without the distance test used in Create.
                newCoin.gameObject.SetActive(true);
                curPathPos += coinWidth + distanceBetweenCoins;
                relativePathLength = curPathPos / pathLength;
                // After a node's count is reached, the branch switches to that node's lane and
                // moves on to the next node; branch lane changes get no half-offset transition
                // coin.
                if (nodeIndex < currentBehaviour.Count && totBifurCoins == currentBehaviour[nodeIndex].coinCount)
                {
                    tempLane = currentBehaviour[nodeIndex].lane;
                    nodeIndex++;
                    totBifurCoins = 0;
                }   
            }
        }
        switch (direction)
        {
            case PlayerController.turn.RIGHT:
                // The end marker goes on the last coin in path; when the branch made no coins,
                // that is the last coin from earlier.
                ends[0].transform.localPosition = path[path.Count - 1].transform.localPosition;
                break;
            case PlayerController.turn.LEFT:
                ends.Add(new GameObject("End").transform);
                ends[1].transform.parent = mTransform;
                ends[1].transform.localPosition = path[path.Count - 1].transform.localPosition;
                break;
            default:
                return;
        }
        Debug.Log("bifurc index: " + bifurcationIndex+"    total: " + bifurcations);
        if (bifurcationIndex == bifurcations)
            isCreated = true;
    }

    /// <summary>
    /// Builds a 20-node lane plan that starts in MIDDLE and alternates between MIDDLE and a random
    /// other lane.
    /// </summary>
    private List<CoinPathBehaviour> CreateRandomBehaviour()
    {
        List<CoinPathBehaviour> behaviour = new List<CoinPathBehaviour>();

        for (int i = 0; i < 20; i++)
        {
            PlayerController.lane tempLane = PlayerController.lane.NONE;
            // The int overload of Random.Range excludes its upper bound. With CurGameSpeed 40 the
            // scale is 2, so counts fall in 20 to 69; below speed 10 the scale rounds to 0 and
            // every count is 0.
            int tempCoinCount = Random.Range(minCoinsPerNode* Mathf.RoundToInt(GameManager.SharedInstance().CurGameSpeed / 20), maxCoinsPerNode* Mathf.RoundToInt(GameManager.SharedInstance().CurGameSpeed / 20));
            if (i == 0)
                tempLane = PlayerController.lane.MIDDLE;
            else if (behaviour[i - 1].lane == PlayerController.lane.MIDDLE)
            {
                // Draws 0 to 2 cast to lane, drawing again while the result equals MIDDLE, so a
                // node after MIDDLE never repeats it.
                do
                {
                    tempLane = (PlayerController.lane)Random.Range(0, 3);
                } while (tempLane == behaviour[i - 1].lane);
            }
            else
                tempLane = PlayerController.lane.MIDDLE;

            behaviour.Add(new CoinPathBehaviour(tempLane, tempCoinCount));
        }
        return behaviour;
    }
}
