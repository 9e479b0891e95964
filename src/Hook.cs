/*
 * Runs a claw-machine claw through one catch cycle. Catch raycasts for a prize under the claw and
 * sets goDown. Update then advances four flags: goDown lowers the claw, closeHook closes it
 * through blend shape 0, goUp raises it, and openHook reopens it. With a prize, GoToPrizeBox
 * carries it to prizeBoxHelper before opening. The prize is parented to pivot at full close and
 * handed back to physics under HookManager's prizeHolder as the claw opens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class Hook : MonoBehaviour
{

    [HideInInspector]
    public Transform mTransform;
    /// <summary>
    /// Grip point the caught prize is parented to while carried.
    /// </summary>
    public Transform pivot;
    public Transform topBone;
    /// <summary>
    /// World position the claw carries a prize to before opening.
    /// </summary>
    public Transform prizeBoxHelper;

    private Vector3 initPos;
    private Vector3 initPosTopBone;
    private SkinnedMeshRenderer smr;
    private RaycastHit hit;
    /// <summary>
    /// Prize found by the last Catch raycast; it is the one gripped at close and dropped at open.
    /// </summary>
    internal HookPrize hitPrize;

    private bool goDown;
    private bool goUp;
    private bool openHook;
    private bool closeHook;

    /// <summary>
    /// Close amount moved toward 100 (closed) or 0 (open); it is not clamped itself and can
    /// overshoot by one frame's step.
    /// </summary>
    private float blendWeight;

    public void Catch()
    {
        // A new catch is refused while any phase of the previous cycle is still running.
        if (goDown || goUp || closeHook || openHook)
        {
            return;
        }

        if (HookManager.SharedInstance().isTutorialActive)
        {
            UIManager.HideTutorialHook();
            HookManager.SharedInstance().isTutorialActive = false;
        }

        // Only colliders on layer 18 count as prizes, within 15 units straight below the claw. A
        // miss leaves the claw empty, whatever it held before.
        LayerMask mask = 1 << 18;
        hitPrize = null;
        Physics.Raycast(mTransform.position, Vector3.down, out hit, 15f, mask);

        if (hit.transform != null)
        {
            // A layer-18 collider without a HookPrize still leaves hitPrize null, so the claw
            // drops as if empty.
            hitPrize = hit.transform.GetComponent<HookPrize>();
        }

        goDown = true;

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayClip(AudioManager.Instance.hookGrab, false, AudioManager.soundType.SFX, true);
        }
    }

    /// <summary>
    /// Stops every phase and puts the claw and topBone back at the positions Start recorded; blend
    /// weight and hitPrize are left as they are.
    /// </summary>
    public void Reset()
    {
        goDown = false;
        goUp = false;
        openHook = false;
        closeHook = false;
        mTransform.position = initPos;
        topBone.position = initPosTopBone;
    }

    void Start()
    {
        smr = GetComponent<SkinnedMeshRenderer>();
        initPos = mTransform.position;
        initPosTopBone = topBone.position;
    }

    /// <summary>
    /// closeHook is checked before goDown, so a close started by goDown begins next frame. goUp,
    /// set by the close block, runs in the same frame.
    /// </summary>
    void Update()
    {
        if (!HookManager.SharedInstance())
        {
            return;
        }

        if (openHook)
        {
            if (smr.GetBlendShapeWeight(0) > 0)
            {
                // At 300 per second, a full open from 100 to 0 takes about a third of a second.
                blendWeight -= Time.deltaTime * 300f;
                smr.SetBlendShapeWeight(0, Mathf.Clamp(blendWeight,0,100));

                // The prize drops once the claw is below 90. Setting useGravity makes this happen
                // only once per opening.
                if (smr.GetBlendShapeWeight(0) < 90 && hitPrize != null && !hitPrize.rigid.useGravity)
                {
                    hitPrize.mTransform.parent = HookManager.SharedInstance().prizeHolder;
                    hitPrize.rigid.useGravity = true;
                    hitPrize.rigid.constraints = RigidbodyConstraints.None;
                    hitPrize.rigid.drag = 0f;
                    hitPrize.rigid.angularDrag = 0.05f;
                }
            }
            else
            {
                smr.SetBlendShapeWeight(0, 0);
                openHook = false;
            }
        }

        if (closeHook)
        {
            if (smr.GetBlendShapeWeight(0) < 100)
            {
                blendWeight += Time.deltaTime * 300f;
                smr.SetBlendShapeWeight(0, Mathf.Clamp(blendWeight, 0, 100));
            }
            else
            {
                // At full close the prize is frozen under pivot, 0.1 units back along pivot's
                // local z, and the rise begins.
                smr.SetBlendShapeWeight(0, 100);
                if (hitPrize != null)
                {
                    hitPrize.mTransform.parent = pivot;
                    hitPrize.rigid.useGravity = false;
                    hitPrize.rigid.constraints = RigidbodyConstraints.FreezeAll;
                    hitPrize.mTransform.localPosition = Vector3.zero - new Vector3(0,0,0.1f);
                }
                closeHook = false;
                goUp = true;
            }
        }

        if (goDown)
        {
            if (hitPrize)
            {
                // Stops when pivot is at most 0.11 above the prize origin; with the prize at y
                // 1.0, it stops once pivot y is 1.11 or lower.
                if (pivot.position.y-0.15f > hitPrize.mTransform.position.y-0.04f)
                {
                    // These y checks assume the claw's local -forward points down in the world.
                    mTransform.Translate((-Vector3.forward) * 0.5f * Time.deltaTime);
                }
                else
                {
                    goDown = false;
                    OpenHook(false);
                }
            }
            else
            {
                // An empty claw stops at world y 1.6.
                if (mTransform.position.y > 1.6f)
                {
                    mTransform.Translate((-Vector3.forward) * 0.5f * Time.deltaTime);
                }
                else
                {
                    goDown = false;
                    OpenHook(false);
                }
            }
        }

        if (goUp)
        {
            // Rises to world y 2.1. With a prize it then flies to the box; empty, it reopens and
            // hands input back to the controller.
            if (mTransform.position.y < 2.1f)
            {
                mTransform.Translate(Vector3.forward * 0.5f * Time.deltaTime);
            }
            else
            {
                if (hitPrize)
                {
                    StartCoroutine(GoToPrizeBox(mTransform.position,prizeBoxHelper.position,1f));
                }
                else
                {
                    OpenHook(true);
                    HookManager.SharedInstance().controller.isActive = true;
                }
                goUp = false;
            }
        }
    }

    void OpenHook(bool open)
    {
        if (open)
        {
            openHook = true;
        }
        else
        {
            closeHook = true;
        }
    }

    /// <summary>
    /// Lerps the claw from startPos to endPos over time seconds, since rate is 1/time. topBone
    /// follows, with its local z pinned to 2.3. At the end the claw is set to endPos and opens,
    /// which drops the prize.
    /// </summary>
    IEnumerator GoToPrizeBox(Vector3 startPos, Vector3 endPos,float time)
    {
        float i = 0;
        float rate= 1/time;
        while (i < 1)
        {
            i += Time.deltaTime * rate;
            mTransform.position = Vector3.Lerp(startPos,endPos,i);
            topBone.position = mTransform.position;
            topBone.localPosition = new Vector3(topBone.localPosition.x, topBone.localPosition.y,2.3f);
            yield return new WaitForEndOfFrame();
        }
        mTransform.position = endPos;
        OpenHook(true);
    }
    /// <summary>
    /// OnEnable runs before Start, so mTransform is cached before Start reads it.
    /// </summary>
    void OnEnable()
    {
        mTransform = transform;
    }
}
