/*
 * Turns press, drag and release of the mouse or first touch into static tap and swipe events while
 * the game is playing. A press records the start point and raises OnTapStart. Each held frame
 * compares the current point with the start until one swipe fires; release raises OnTapEnd and
 * tests once more if none fired. Whether a drag counts as horizontal or vertical depends on a
 * per-minigame angle whose tangent is cached. The static helpers act through instance, which Start
 * assigns, so they need Start to have run.
 */
using UnityEngine;


public class Swipe : MonoBehaviour {

    public static Swipe instance;

    public delegate void TapStart();
    public delegate void TapEnd();

    public delegate void SwipeRight();
    public delegate void SwipeLeft();
    public delegate void SwipeUp();
    public delegate void SwipeDown();

    public float swipeThreshold;
    
    private Vector3 mouseDownPos;
    private Vector3 mouseUpPos;

    private bool swipeStarted = false;
    private bool swipeDone = false;

    /// <summary>
    /// Tangents of the swipeAngle fields, cached in Start or by SetSwipeAngleMG2; changing
    /// swipeAngleMG1 or swipeAngleMG4 afterwards has no effect.
    /// </summary>
    private float swipeAngleTanMG1;
    private float swipeAngleTanMG2;
    private float swipeAngleTanMG4;
    public float swipeAngleMG1 = 60;
    public float swipeAngleMG2 = 60;
    public float swipeAngleMG4 = 45;

    public enum movementDirection
    {
        LEFT,
        RIGHT,
        NONE 
    }

	public static event TapStart OnTapStart;
	public static event TapEnd OnTapEnd;

    public static event SwipeRight OnSwipeRight;
    public static event SwipeLeft OnSwipeLeft;
    public static event SwipeUp OnSwipeUp;
    public static event SwipeDown OnSwipeDown;

    public static void SetSwipeAngleMG2(float angle)
    {
        instance.swipeAngleMG2 = angle;
        instance.swipeAngleTanMG2 = Mathf.Tan(instance.swipeAngleMG2 * Mathf.PI / 180.0f);


    }
    

    /// <summary>
    /// Clears both flags so the next press starts a fresh gesture.
    /// </summary>
    public static void Reset()
    {
        instance.swipeStarted = false;
        instance.swipeDone = false;
    }

    // Use this for initialization
    void Start () {
        instance = this;
        // The object survives scene loads, so one detector serves all scenes.
        DontDestroyOnLoad(this.gameObject);
        swipeAngleTanMG1 = Mathf.Tan(swipeAngleMG1 * Mathf.PI / 180.0f);
        swipeAngleTanMG2 = Mathf.Tan(swipeAngleMG2 * Mathf.PI / 180.0f);
        swipeAngleTanMG4 = Mathf.Tan(swipeAngleMG4 * Mathf.PI / 180.0f);
        Reset();
    }

    // Update is called once per frame
    void Update () {

        if (GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING)
        {
            return;
        }
        // Outside the tutorial, a press is ignored while UIManager reports hovering, so taps on UI
        // start no swipe.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            if (GameManager.SharedInstance().isTutorialActive || !UIManager.IsBeingHovered())
            {
                swipeStarted = true;
                TapBegin();
            }
        }
        
        // GetMouseButton is true on every held frame, so TapFinish runs each frame until swipeDone
        // latches after one swipe.
        if (Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Moved))
        {
            if (!swipeDone && swipeStarted)
            {
                TapFinish(true);
            }
        }
        
        if (Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended))
        {
            // Release ends the tap, tests once more if nothing fired, then re-arms.
            if (swipeStarted)
            {
                swipeStarted = false;
                OnTapEnd();
                if (!swipeDone)
                {
                    TapFinish(true);
                }
                swipeDone = false;
            }
        }
    }

    // Input.mousePosition follows the first touch on mobile, and the mouse on desktop.
    void TapBegin()
    {
        mouseDownPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 125);
        mouseUpPos = Vector3.zero;
        OnTapStart();
    }
    
    void TapFinish(bool checkThreshold)
    {
        mouseUpPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 125);
        // The tutorial requires a drag five times longer.
        float thre = swipeThreshold * (GameManager.SharedInstance().isTutorialActive ? 5 : 1);
        if (!checkThreshold)
        {
            thre = thre / 3;
        }

        float xDis = mouseUpPos.x - mouseDownPos.x;
        float yDis = mouseUpPos.y - mouseDownPos.y;
        // A swipe needs either axis to exceed the threshold, measured in screen pixels from the
        // press point.
        if (Mathf.Abs(xDis) > thre || Mathf.Abs(yDis) > thre || !checkThreshold)
        {
            // A drag counts as horizontal when |x| > |y| / tan(angle). With 60 degrees (tan ≈
            // 1.732), a drag of x 30, y 50 gives 50/1.732 ≈ 28.9 < 30, so it is a right swipe; 45
            // degrees splits the quadrants evenly. Exact ties raise nothing.
            float tan = 0;
            switch (GameManager.SharedInstance().currentMinigameType)
            {
            case GameManager.minigameType.MINIGAME01:
                    tan = swipeAngleTanMG1;
                break;
            case GameManager.minigameType.MINIGAME02:
                tan = swipeAngleTanMG2;
                break;
            case GameManager.minigameType.MINIGAME04:
                tan = swipeAngleTanMG4;
                break;
            // Other minigames raise no swipe.
            default:
                return;
            }

            //Los 4 cuadrantes
            if (Mathf.Abs(xDis) > Mathf.Abs(yDis) / tan)
            {
                if (xDis < 0)
                {
                    //Left

                    OnSwipeLeft();
                    swipeDone = true;
                }
                else if (xDis > 0)
                {
                    //Right
                    OnSwipeRight();
                    swipeDone = true;
                }
            }
            else if (Mathf.Abs(xDis) < Mathf.Abs(yDis) / tan)
            {
                if (yDis > 0)
                {
                    //Up
                    OnSwipeUp();
                    swipeDone = true;
                }
                else if (yDis < 0)
                {
                    //Down
                    OnSwipeDown();
                    swipeDone = true;
                }
            }
        }
    }
}
