/*
 * Serializable group of camera settings: a SmoothCamera mode, a target, framing and clip values.
 */
using UnityEngine;
using System;
[Serializable]
public class CameraValues
{
    public SmoothCamera.mode mode;
    public PlayerController target;
    public float distance;
    public float height;
    public float FOV;
    public bool adapt = true;
    /// <summary>
    /// All four components default to 450.
    /// </summary>
    public Vector4 farClip = new Vector4(450, 450, 450, 450);


}
