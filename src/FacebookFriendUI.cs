using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One friend row in the end-level and leaderboard lists. The picture is put in friendImage by
/// FacebookLeaderboardUser.SetPhoto once it is downloaded.
/// </summary>
public class FacebookFriendUI : MonoBehaviour {
	public Image friendImage;
	public TextMeshProUGUI friendName;
	public TextMeshProUGUI friendScore;

	public void Set(string pictureUrl, string name, string score){
		friendName.text = name;
		friendScore.text = score;
		// With no picture to download the row shows no image.
		friendImage.enabled = !string.IsNullOrEmpty(pictureUrl);
	}
}
