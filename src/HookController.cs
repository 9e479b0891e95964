/*
 * Turns player input into claw movement and catches. While isActive is set, a click or touch ray
 * on layer 19 that hits a BUTTON-type HookButton fires the catch. The Space key does the same, and
 * either one turns input off. W, A, S and D move the claw along HookManager's forward and right
 * axes. In the tutorial, each action works only once isButtonActive or isJoystickActive allows it.
 * Every move shifts the claw and topBone together and then clamps both inside HookManager.limits.
 */
using UnityEngine;


public class HookController : MonoBehaviour 
{

    [HideInInspector]
    public Transform mTransform;
    [HideInInspector]
    public Vector3 initPos;
    public Hook hook;
    public HookJoystick activeJoystick;
    /// <summary>
    /// Animator on the catch button; it gets the PRESS trigger on each catch.
    /// </summary>
    public Animator activeButton;
    /// <summary>
    /// Gates all input in Update. It is cleared after a catch, and Hook sets it again when the claw
    /// returns empty.
    /// </summary>
    public bool isActive;

    [HideInInspector]
    public bool isJoystickActive;
    [HideInInspector]
    public bool isButtonActive;

    /// <summary>
    /// Used as the multiplier inside Forward and Right, and also as the value Update passes in.
    /// </summary>
    public float speed = 5f;
    RaycastHit hit;
    Ray ray;

    /// <summary>
    /// Moves speed*value*deltaTime per frame. Update passes speed as value, so at speed 5 a held W
    /// moves 25 units per second.
    /// </summary>
    public void Forward(float value)
    {
        hook.mTransform.Translate(speed * value * Time.deltaTime * HookManager.SharedInstance().mTransform.forward, Space.World);

        hook.topBone.Translate(speed * value * Time.deltaTime * HookManager.SharedInstance().mTransform.forward, Space.World);

        CheckLimits();
    }

    /// <summary>
    /// Same as Forward, but along HookManager's right axis; a negative value moves left.
    /// </summary>
    public void Right(float value)
    {
        hook.mTransform.Translate(speed * value * Time.deltaTime  * HookManager.SharedInstance().mTransform.right, Space.World);

        hook.topBone.Translate(speed * value * Time.deltaTime * HookManager.SharedInstance().mTransform.right, Space.World);

        CheckLimits();
    }

    /// <summary>
    /// Caches the transform and records its current world position as initPos.
    /// </summary>
    public void Init()
    {
        mTransform = transform;
        initPos = mTransform.position;
    }
	
	void Update () 
    {
        if (!isActive)
        {
            return;
        }
        // Only the first touch counts, and only on the frame it begins; a left mouse press counts
        // too.
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began))
        {
            // When any touch exists, its position is used instead of the mouse.
            Vector3 pointerPos = Input.touchCount > 0 ? (Vector3)Input.touches[0].position : Input.mousePosition;
            ray = HookManager.SharedInstance().cam.ScreenPointToRay(pointerPos);
            LayerMask mask = 1 << 19;
            if (Physics.Raycast(ray.origin, ray.direction, out hit, Mathf.Infinity, mask))
            {
                // Only the BUTTON kind acts; hits on LEFT, RIGHT or JOYSTICK controls pass through
                // the switch with no effect.
                if (hit.collider.transform.GetComponent<HookButton>())
                {
                    switch (hit.collider.transform.GetComponent<HookButton>().type)
                    {
                        case HookButton.buttonType.BUTTON:
                            // && binds tighter than ||, so this means: not in the tutorial, or in
                            // it with the button enabled.
                            if (HookManager.SharedInstance().isTutorialActive && isButtonActive || !HookManager.SharedInstance().isTutorialActive)
                            {
                                activeButton.SetTrigger("PRESS");
                                HookManager.SharedInstance().controller.hook.Catch();
                                isActive = false;
                            }
                            break;
                    }
                }
            }
        }

        // Space is a keyboard shortcut for the same catch, under the same tutorial rule.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (HookManager.SharedInstance().isTutorialActive && isButtonActive || !HookManager.SharedInstance().isTutorialActive)
            {
                activeButton.SetTrigger("PRESS");
                HookManager.SharedInstance().controller.hook.Catch();
                isActive = false;
            }
        }
        
        // Movement works outside the tutorial, or in it once the joystick is enabled. Each held
        // key moves the claw every frame.
        if (!HookManager.SharedInstance().isTutorialActive || HookManager.SharedInstance().isTutorialActive && isJoystickActive)
        {

        if (Input.GetKey(KeyCode.W))
        {
            Forward(speed);
        }
        if (Input.GetKey(KeyCode.S))
        {
            Forward(-speed);
        }
        if (Input.GetKey(KeyCode.A))
        {
            Right(-speed);
        }
        if (Input.GetKey(KeyCode.D))
        {
            Right(speed);
        }
        }
	}

    /// <summary>
    /// limits packs the bounds: x is max world x, y is min x, z is max z, and w is min z. With
    /// limits (2,-2,1,-1), a claw at x 2.4 goes back to 2. topBone gets the same coordinate so it
    /// stays aligned.
    /// </summary>
    void CheckLimits()
    {
        if (hook.mTransform.position.x>HookManager.SharedInstance().limits.x)
        {
            hook.mTransform.position = new Vector3(HookManager.SharedInstance().limits.x, hook.mTransform.position.y, hook.mTransform.position.z);
            hook.topBone.position = new Vector3(HookManager.SharedInstance().limits.x, hook.topBone.position.y, hook.topBone.position.z);
        }
        if (hook.mTransform.position.x < HookManager.SharedInstance().limits.y)
        {
            hook.mTransform.position = new Vector3(HookManager.SharedInstance().limits.y, hook.mTransform.position.y, hook.mTransform.position.z);
            hook.topBone.position = new Vector3(HookManager.SharedInstance().limits.y, hook.topBone.position.y, hook.topBone.position.z);
        }
        if (hook.mTransform.position.z > HookManager.SharedInstance().limits.z)
        {
            hook.mTransform.position = new Vector3(hook.mTransform.position.x, hook.mTransform.position.y,HookManager.SharedInstance().limits.z);
            hook.topBone.position = new Vector3(hook.topBone.position.x, hook.topBone.position.y, HookManager.SharedInstance().limits.z);

        }
        if (hook.mTransform.position.z < HookManager.SharedInstance().limits.w)
        {
            hook.mTransform.position = new Vector3(hook.mTransform.position.x, hook.mTransform.position.y, HookManager.SharedInstance().limits.w);
            hook.topBone.position = new Vector3(hook.topBone.position.x, hook.topBone.position.y, HookManager.SharedInstance().limits.w);

        }
    }
}
