/*
 * Tags a tappable machine control with its kind and turns it to face its parent.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class HookButton : MonoBehaviour 
{
    public enum buttonType
    {
        BUTTON,
        LEFT,
        RIGHT,
        JOYSTICK
    }
    public buttonType type;

    public void LookAt()
    {
        transform.LookAt(transform.parent);
    }

    void OnEnable()
    {
        LookAt();
    }
}
