/*
 * Makes an object bob with a shared tide. While active, each frame sets its local Y to the height
 * captured at initialization plus AmbientManager.Instance.tidePos. With buoyancy on, it also keeps
 * adding a cosine and sine tilt at a rate picked per object between 0.25 and 0.75. SetTideActive
 * and GetInitPos initialize first if Start has not run yet.
 */
using UnityEngine;

public class Tide : MonoBehaviour
{
	public bool buoyancy;

	public bool isActive = true;

	public float buoyancyForce = 0.1f;

	private bool isInit;

	private Transform mTransform;

	private Vector3 initRot = new Vector3(0f, 0f, 0f);

	private float initPosY;

	private float frequencyMin = 0.25f;

	private float frequencyMax = 0.75f;

	private float randomInterval;

	public void SetTideActive(bool active)
	{
		if (!isInit)
		{
			Initialize();
		}
		isActive = active;
		if (active && buoyancy)
		{
			mTransform.localEulerAngles = initRot;
		}
		// Turning the tide off puts Y back on the baseline, so no tide offset remains.
		if (!active)
		{
			mTransform.localPosition = new Vector3(mTransform.localPosition.x, initPosY, mTransform.localPosition.z);
		}
	}

	/// <summary>
	/// The first call only captures the current Y as the baseline; later calls snap Y back to it.
	/// </summary>
	public void GetInitPos()
	{
		if (!isInit)
		{
			Initialize();
		}
		else
		{
			mTransform.localPosition = new Vector3(mTransform.localPosition.x, initPosY, mTransform.localPosition.z);
		}
	}

	private void Start()
	{
		mTransform = base.transform;
		initPosY = mTransform.localPosition.y;
		if (buoyancy)
		{
			initRot = mTransform.localEulerAngles;
		}
		randomInterval = UnityEngine.Random.Range(frequencyMin, frequencyMax);
		isInit = true;
	}

	private void Update()
	{
		if (isActive)
		{
			if (!isInit || !mTransform)
			{
				Start();
			}
			else
			{
				mTransform.localPosition = new Vector3(mTransform.localPosition.x, initPosY + AmbientManager.Instance.tidePos, mTransform.localPosition.z);
				if (buoyancy)
				{
					mTransform.localEulerAngles += new Vector3(Mathf.Cos(Time.time * randomInterval) * buoyancyForce, 0f, Mathf.Sin(Time.time * randomInterval) * buoyancyForce);
				}
			}
		}
	}

	private void Initialize()
	{
		mTransform = base.transform;
		initPosY = mTransform.localPosition.y;
		if (buoyancy)
		{
			initRot = mTransform.localEulerAngles;
		}
		randomInterval = UnityEngine.Random.Range(frequencyMin, frequencyMax);
		isInit = true;
	}
}
