/*
 * Moves this object to the camera pose set for a given character, using each matching entry's
 * position and Euler rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraShopValue
{
    public PlayerController.character character;
    public Vector3 position;
    public Vector3 rotation;
}

public class CameraShop : MonoBehaviour
{
    public CameraShopValue[] cameraValues;

	public void SetCharacter(PlayerController.character character)
	{
        // The loop does not stop at a match, so if entries repeat a character the last one wins,
        // and with no match the transform stays where it is.
        for (int i = 0; i < this.cameraValues.Length; ++i)
        {
            if (this.cameraValues[i].character == character)
            {
                transform.position = this.cameraValues[i].position;
                transform.rotation = Quaternion.Euler(this.cameraValues[i].rotation.x,
                    this.cameraValues[i].rotation.y,
                    this.cameraValues[i].rotation.z);
            }
        }
	}
}
