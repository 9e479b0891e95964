/*
 * Holds one leaderboard entry: a Facebook id, display name, one score per board (triathlon and
 * run, bike and swim practice) and a lazily loaded profile picture. Scores are set and read by
 * enum value or by board name; the enum overloads map to the names "Triathlon", "PracticeRun",
 * "PracticeBike" and "PracticeSwim", the same strings used as game names when scores are fetched.
 * Comparer returns a descending comparer for the chosen board for sorting lists of users. SetPhoto
 * and UpdatePhotoRequested share one download per user: images asking for the photo while it
 * downloads are queued and all receive the sprite when FacebookManager delivers it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class FacebookLeaderboardUser
{
    /// <summary>
    /// Used as the dictionary key in FacebookInitManager and passed to GetPictureFromUrl to
    /// identify whose picture is loading.
    /// </summary>
    [HideInInspector]
    public string id = string.Empty;
    public string name;
    public float scoreTriathlon;
    [HideInInspector]
    public float scoreRun = 0f;
    [HideInInspector]
    public float scoreBike = 0f;
    [HideInInspector]
    public float scoreSwim = 0f;
    public string pictureUrl;

    /// <summary>
    /// Defaults to true, but the constructor always overwrites it.
    /// </summary>
    [HideInInspector]
    public bool fake = true;
    [HideInInspector]
    public bool myself = false;
    /// <summary>
    /// Once set, SetPhoto applies it at once with no download.
    /// </summary>
    public Sprite pictureSprite = null;

    /// <summary>
    /// True from the start of a download until UpdatePhotoRequested delivers the sprite.
    /// </summary>
    [HideInInspector]
    public bool photoRequested = false;
    /// <summary>
    /// Null until the first SetPhoto call that has to download; created there.
    /// </summary>
    [HideInInspector]
    public List<Image> imagesForPhoto;

    public FacebookLeaderboardUser(string _id, string _name, bool _myself, bool _fake, string url = "", Sprite spr = null)
    {
    	name = _name;
        // A null or empty url leaves pictureUrl at its previous value.
        if (!string.IsNullOrEmpty(url))
            pictureUrl = url;
        id = _id;
        myself = _myself;
        fake = _fake;
        if (spr != null)
            pictureSprite = spr;
    }

    #region comparator

    /// <summary>
    /// Sorts higher scores first: for 120 against 95, Compare returns -1, so 120 comes before 95;
    /// equal scores return 0.
    /// </summary>
    private class LeaderboardUserCompareTriathlon : IComparer<FacebookLeaderboardUser>
    {
        public int Compare(FacebookLeaderboardUser u1, FacebookLeaderboardUser u2)
        {
            if (u1.scoreTriathlon == u2.scoreTriathlon)
                return 0;
            else if (u1.scoreTriathlon < u2.scoreTriathlon)
                return 1;
            else
                return -1;
        }
    }

    private class LeaderboardUserComparePracticeRun : IComparer<FacebookLeaderboardUser>
    {
        public int Compare(FacebookLeaderboardUser u1, FacebookLeaderboardUser u2)
        {
            if (u1.scoreRun == u2.scoreRun)
                return 0;
            else if (u1.scoreRun < u2.scoreRun)
                return 1;
            else
                return -1;
        }
    }

    private class LeaderboardUserComparePracticeBike : IComparer<FacebookLeaderboardUser>
    {
        public int Compare(FacebookLeaderboardUser u1, FacebookLeaderboardUser u2)
        {
            if (u1.scoreBike == u2.scoreBike)
                return 0;
            else if (u1.scoreBike < u2.scoreBike)
                return 1;
            else
                return -1;
        }
    }

    private class LeaderboardUserCompareSwim : IComparer<FacebookLeaderboardUser>
    {
        public int Compare(FacebookLeaderboardUser u1, FacebookLeaderboardUser u2)
        {
            if (u1.scoreSwim == u2.scoreSwim)
                return 0;
            else if (u1.scoreSwim < u2.scoreSwim)
                return 1;
            else
                return -1;
        }
    }
    #endregion

    /// <summary>
    /// Any enum value not listed falls back to the triathlon comparer.
    /// </summary>
    public static IComparer<FacebookLeaderboardUser> Comparer(FacebookManager.Leaderboard leaderboard)
    {
        switch (leaderboard)
        {
            case FacebookManager.Leaderboard.TRIATHLON: return new LeaderboardUserCompareTriathlon();
            case FacebookManager.Leaderboard.PRACTICE_RUN: return new LeaderboardUserComparePracticeRun();
            case FacebookManager.Leaderboard.PRACTICE_BIKE: return new LeaderboardUserComparePracticeBike();
            case FacebookManager.Leaderboard.PRACTICE_SWIM: return new LeaderboardUserCompareSwim();
        }

        return new LeaderboardUserCompareTriathlon();
    }

    public void SetPhoto(Image image)
    {
        // The sprite is already loaded, so it is shown directly; clearing material lets the sprite
        // render with the default UI material.
        if (pictureSprite != null)
        {
            image.enabled = true;
            image.material = null;
            image.sprite = pictureSprite;
        }
        else
        {
            // A download is already running, so this image just waits in the queue for
            // UpdatePhotoRequested.
            if (photoRequested)
            {
                imagesForPhoto.Add(image);
            }
            else
            {
                // The flag is set before starting the coroutine so further SetPhoto calls queue
                // instead of starting a second download.
                photoRequested = true;
                imagesForPhoto = new List<Image>();
                imagesForPhoto.Add(image);
                // The coroutine runs on FacebookManager because this plain serializable class
                // cannot start coroutines itself.
                FacebookManager.Instance.StartCoroutine(FacebookManager.Instance.GetPictureFromUrl(id, pictureUrl));
            }
        }
    }

    /// <summary>
    /// Stores the downloaded sprite so later SetPhoto calls apply it directly, shows it on every
    /// queued image, then empties the queue.
    /// </summary>
    public void UpdatePhotoRequested(Sprite spriteDownloaded)
    {
        photoRequested = false;
        pictureSprite = spriteDownloaded;
        for (int i = 0; i < imagesForPhoto.Count; i++)
        {
            imagesForPhoto[i].enabled = true;
            imagesForPhoto[i].material = null;
            imagesForPhoto[i].sprite = pictureSprite;
        }
        imagesForPhoto.Clear();
    }

    /// <summary>
    /// Enum values not listed leave every score unchanged.
    /// </summary>
    public void SetScore(FacebookManager.Leaderboard leaderboard, float score)
    {
        switch (leaderboard)
        {
            case FacebookManager.Leaderboard.TRIATHLON: SetScore("Triathlon", score); break;
            case FacebookManager.Leaderboard.PRACTICE_RUN: SetScore("PracticeRun", score); break;
            case FacebookManager.Leaderboard.PRACTICE_BIKE: SetScore("PracticeBike", score); break;
            case FacebookManager.Leaderboard.PRACTICE_SWIM: SetScore("PracticeSwim", score); break;
        }
    }

    /// <summary>
    /// Names are compared exactly and case-sensitively; an unknown name changes nothing.
    /// </summary>
    public void SetScore(string leaderboardName, float score)
    {
        if (leaderboardName.Equals("Triathlon"))
        {
            scoreTriathlon = score;
        }
        else if (leaderboardName.Equals("PracticeRun"))
        {
            scoreRun = score;
        }
        else if (leaderboardName.Equals("PracticeBike"))
        {
            scoreBike = score;
        }
        else if (leaderboardName.Equals("PracticeSwim"))
        {
            scoreSwim = score;
        }
    }

    public float GetScore()
    {
        // Reads the score for whichever board GameManager reports as current.
        return GetScore(GameManager.SharedInstance().GetCurrentLeaderboard());
    }

    public float GetScore(FacebookManager.Leaderboard leaderboard)
    {
        switch (leaderboard)
        {
            case FacebookManager.Leaderboard.TRIATHLON: return GetScore("Triathlon");
            case FacebookManager.Leaderboard.PRACTICE_RUN: return GetScore("PracticeRun");
            case FacebookManager.Leaderboard.PRACTICE_BIKE: return GetScore("PracticeBike");
            case FacebookManager.Leaderboard.PRACTICE_SWIM: return GetScore("PracticeSwim");
        }

        // Enum values not listed read the triathlon score.
        return GetScore("Triathlon");
    }

    public float GetScore(string leaderboardName)
    {
        if (leaderboardName.Equals("Triathlon"))
        {
            return scoreTriathlon;
        }
        else if (leaderboardName.Equals("PracticeRun"))
        {
            return scoreRun;
        }
        else if (leaderboardName.Equals("PracticeBike"))
        {
            return scoreBike;
        }
        else if (leaderboardName.Equals("PracticeSwim"))
        {
            return scoreSwim;
        }

        // Unknown names read the triathlon score rather than failing.
        return scoreTriathlon;
    }
}
