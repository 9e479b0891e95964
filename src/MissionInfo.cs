using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// One mission row of the pause and missions screens. missionNumber is the row's slot in the
/// active mission list, where Exit puts a new mission once the reward is paid.
/// </summary>
public class MissionInfo : MonoBehaviour {
	[HideInInspector]
	public Collectable mission;
	[HideInInspector]
	public int missionNumber;
	public Animator animator;

	public TextMeshProUGUI textName;
	public TextMeshProUGUI textProgress;
	public TextMeshProUGUI textReward;
	// The tick of a completed mission.
	public GameObject done;
	// The reward coin, where the coins flying to the inventory start.
	public RectTransform rewardCoin;

	/// <summary>
	/// A null mission (an empty slot) hides the row.
	/// </summary>
	public void FillData(Collectable collectable){
		mission = collectable;
		gameObject.SetActive(collectable != null);
		if(collectable == null){
			return;
		}
		textName.text = collectable.GetName();
		textProgress.text = Util.FormatLocalizedNumber(collectable.curValue) + "/" + Util.FormatLocalizedNumber(collectable.maxValue);
		textReward.text = Util.FormatLocalizedNumber(collectable.reward);
		done.SetActive(collectable.isDone);
	}

	/// <summary>
	/// Pays a completed mission after delay seconds: the row leaves, its coins fly to the
	/// inventory, the completion is counted and a new mission comes into the slot.
	/// </summary>
	public void Exit(float delay){
		StartCoroutine(ExitMission(delay));
	}

	IEnumerator ExitMission(float delay){
		yield return new WaitForSeconds(delay);
		animator.SetTrigger("Exit");
		UIManager.MissionsAddCoinsAnim(rewardCoin, mission.reward);
		CollectableManager collectableManager = GameManager.SharedInstance().collectableManager;
		collectableManager.MissionsCompletedEver++;
		UIManager.MissionCompleted();
		// Every third mission raises the score multiplier by one, up to its cap; MissionCompleted
		// has already played the increment or clamped it.
		if(collectableManager.MissionsCompletedEver % 3 == 0 && GameManager.SharedInstance().scoreMultiplier < GameManager.SharedInstance().maxScoreMultiplier){
			GameManager.SharedInstance().scoreMultiplier++;
			UIManager.UpdateMultiplierValue();
		}
		yield return new WaitForSeconds(1f);

		// As CollectableManager fills its slots: the first mission in list order neither done nor
		// already showing.
		Collectable next = collectableManager.missionList.Find(m => !m.isDone && !collectableManager.activeMissionList.Contains(m));
		if(next != null && missionNumber < collectableManager.activeMissionList.Count){
			collectableManager.activeMissionList[missionNumber] = next;
			FillData(next);
			animator.SetTrigger("Enter");
		}
		SettingsManager.SaveMissionList();
	}
}
