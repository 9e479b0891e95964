using UnityEngine;

/// <summary>
/// An obstacle that travels down its track toward the player while isActive. LevelManager starts
/// it when its track is placed and stops it when the track is recycled; the tutorial holds it by
/// clearing isActive.
/// </summary>
public class MovingObstacle : MonoBehaviour {
	public float speed = 5f;
	public bool isActive;

	Track container;
	Transform mTransform;
	Vector3 startPosition;

	public Track Container {
		set { container = value; }
	}

	void Awake(){
		mTransform = transform;
		startPosition = mTransform.localPosition;
	}

	/// <summary>
	/// Also called by name through Invoke.
	/// </summary>
	public void EnableMovement(){
		isActive = true;
	}

	/// <summary>
	/// true also puts the obstacle back where it started, ready for the next use of its track.
	/// </summary>
	public void DisableMovement(bool resetPosition){
		CancelInvoke("EnableMovement");
		isActive = false;
		if(resetPosition && mTransform){
			mTransform.localPosition = startPosition;
		}
	}

	void Update(){
		if(!isActive || !container || GameManager.SharedInstance().currentGameState != GameManager.gameState.PLAYING){
			return;
		}
		mTransform.position -= container.mTransform.forward * speed * Time.deltaTime;
	}
}
