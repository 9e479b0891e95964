/*
 * Turns a drag on the first touch into rotation of this joystick model and feeds the resulting
 * lean to HookManager's controller. A touch that begins on a HookButton of type JOYSTICK arms it.
 * When a touch ends, the stick disarms and springs back to the pose saved by SaveInitialRotation.
 * While armed, mouse-axis deltas rotate it, and each frame the X and Z offset of trigger from
 * HookManager.joystickRef is sent to controller.Right and controller.Forward.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HookJoystick : MonoBehaviour {

    /// <summary>
    /// Point on the stick whose world offset from joystickRef measures the lean.
    /// </summary>
    public Transform trigger;

    private float x,y;
    private Quaternion initialRotation = Quaternion.identity;
    private Vector3 initialEulerAngles = Vector3.zero;
    private bool isActive = false;

    // Collision
    private RaycastHit hit;
    private Ray ray;

    private bool tutorialInvoked = false;

    /// <summary>
    /// Until this runs, the rest pose is the identity rotation with zero angles.
    /// </summary>
    public void SaveInitialRotation () {
        initialRotation = transform.rotation;
        initialEulerAngles = transform.localEulerAngles;
    }
	
	// Update is called once per frame
	void Update () {

        // Only the joystick the controller has marked active responds, and only while the
        // controller is active.
        if (HookManager.SharedInstance().controller.activeJoystick != this || !HookManager.SharedInstance().controller.isActive)
        {
            return;
        }

        if (HookManager.SharedInstance().isTutorialActive && !HookManager.SharedInstance().controller.isJoystickActive)
        {
            return;
        }

        // Release disarms; arming happens only through the raycast below.
        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended)
        {
            isActive = false;
        }
        
        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
        {
            // Input.mousePosition follows the first touch, so the ray is cast from the touch point
            // through HookManager.cam.
            ray = HookManager.SharedInstance().cam.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray.origin, ray.direction, out hit))
            {
                if (!isActive && hit.collider.transform.GetComponent<HookButton>())
                {
                    switch (hit.collider.transform.GetComponent<HookButton>().type)
                    {
                        case HookButton.buttonType.JOYSTICK:
                            isActive = true;
                            break;
                    }
                }
            }
        }

        // While disarmed, zeroes the deltas and restores the saved pose every frame.
        if (!isActive)
        {
            x = 0;
            y = 0;

            transform.rotation = initialRotation;
            transform.localEulerAngles = initialEulerAngles;
            
            return;
        }

        // The press frame itself is skipped, so rotation starts with the first movement after it.
        if (Input.touchCount > 0 && Input.touches[0].phase != TouchPhase.Began)
        {
            // First plane
            if (HookManager.SharedInstance().buttonIndex == 0)
            {
                // buttonIndex picks one of four views, and each block swaps axes and signs to suit
                // its view. Because rotation *= applies in local space, each delta turns the stick
                // about its own axes, scaled by controller.speed.
                x = Input.GetAxis("Mouse X");
                y = Input.GetAxis("Mouse Y");

                transform.rotation *= Quaternion.AngleAxis(x * HookManager.SharedInstance().controller.speed, Vector3.up);
                transform.rotation *= Quaternion.AngleAxis(y * HookManager.SharedInstance().controller.speed, Vector3.right);
            }

            // Second plane
            if (HookManager.SharedInstance().buttonIndex == 3)
            {
                x = -Input.GetAxis("Mouse X");
                y = +Input.GetAxis("Mouse Y");

                transform.rotation *= Quaternion.AngleAxis(x * HookManager.SharedInstance().controller.speed, Vector3.right);
                transform.rotation *= Quaternion.AngleAxis(y * HookManager.SharedInstance().controller.speed, Vector3.up);
            }

            // Third plane
            if (HookManager.SharedInstance().buttonIndex == 2)
            {
                x = -Input.GetAxis("Mouse X");
                y = -Input.GetAxis("Mouse Y");

                transform.rotation *= Quaternion.AngleAxis(x * HookManager.SharedInstance().controller.speed, Vector3.up);
                transform.rotation *= Quaternion.AngleAxis(y * HookManager.SharedInstance().controller.speed, Vector3.right);
            }

            // Fourth plane
            if (HookManager.SharedInstance().buttonIndex == 1)
            {
                x = +Input.GetAxis("Mouse X");
                y = -Input.GetAxis("Mouse Y");

                transform.rotation *= Quaternion.AngleAxis(x * HookManager.SharedInstance().controller.speed, Vector3.right);
                transform.rotation *= Quaternion.AngleAxis(y * HookManager.SharedInstance().controller.speed, Vector3.up);
            }

            // Caps the X euler angle, as Unity reports it in the 0–360 range, at joystickMaxAngle.
            if (transform.eulerAngles.x > HookManager.SharedInstance().joystickMaxAngle)
            {
                transform.eulerAngles = new Vector3(HookManager.SharedInstance().joystickMaxAngle, transform.eulerAngles.y, transform.eulerAngles.z);
            }
            
            // The lean passed on is the trigger's world X and Z offset from joystickRef, so a
            // larger tilt gives a larger value.
            HookManager.SharedInstance().controller.Right(trigger.position.x - HookManager.SharedInstance().joystickRef.position.x);
            HookManager.SharedInstance().controller.Forward(trigger.position.z - HookManager.SharedInstance().joystickRef.position.z);

            // Shows the hook hint once at the active button, sized 2.5 times its mesh bounds;
            // setting isButtonActive stops it repeating.
            if (HookManager.SharedInstance().isTutorialActive && !HookManager.SharedInstance().controller.isButtonActive)
            {
                UIManager.ShowTutorialHook(HookManager.SharedInstance().controller.activeButton.transform.position, HookManager.SharedInstance().controller.activeButton.GetComponentInChildren<MeshRenderer>().bounds.size * 2.5f, HookManager.SharedInstance().cam);
                HookManager.SharedInstance().controller.isButtonActive = true;
            }
        }
    }
    
    /// <summary>
    /// Shows the same hint as above after waiting waitSeconds, when run as a coroutine.
    /// </summary>
    private IEnumerator ActivateTutorialButton(float waitSeconds)
    {
        yield return new WaitForSeconds(waitSeconds);
        UIManager.ShowTutorialHook(HookManager.SharedInstance().controller.activeButton.transform.position, HookManager.SharedInstance().controller.activeButton.GetComponentInChildren<MeshRenderer>().bounds.size * 2.5f, HookManager.SharedInstance().cam);
        HookManager.SharedInstance().controller.isButtonActive = true;
        
    }
}
