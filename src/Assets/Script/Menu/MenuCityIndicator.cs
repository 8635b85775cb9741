/*
 * Shows one of four sprites marking whether this game type's goal distance has been reached in
 * one-player and two-player modes, judged from the best scores. Each time the object is enabled, a
 * coroutine waits one frame, hides all four sprites and then activates exactly one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MenuCityIndicator : MonoBehaviour 
{
    public GameType gameType;
    public UISprite off1pOff2p;
    public UISprite on1pOff2p;
    public UISprite off1pOn2p;
    public UISprite on1pOn2p;

    void OnEnable()
    {
        StartCoroutine(SetInfo());
    }

    private IEnumerator SetInfo()
    {
        // yield return 0 pushes the rest of the work one frame past OnEnable.
        yield return 0;

        int gameTypeGoal = GameTypeUtil.GetGoal(gameType);
        IScore score1p = LeaderboardsManager.GetBestScore(gameType, 1);
        IScore score2p = LeaderboardsManager.GetBestScore(gameType, 2);

        off1pOff2p.gameObject.SetActive(false);
        on1pOff2p.gameObject.SetActive(false);
        off1pOn2p.gameObject.SetActive(false);
        on1pOn2p.gameObject.SetActive(false);

        // A missing score counts as not reached. For example, with a goal of 500, a one-player
        // score of 620 and no two-player score, the code takes the branch for score1p only and
        // shows on1pOff2p.
        if (score1p != null && score2p != null)
        {
            if (score1p.value >= gameTypeGoal && score2p.value >= gameTypeGoal)
            {
                on1pOn2p.gameObject.SetActive(true);
            }
            else if (score1p.value >= gameTypeGoal)
            {
                on1pOff2p.gameObject.SetActive(true);
            }
            else if (score2p.value >= gameTypeGoal)
            {
                off1pOn2p.gameObject.SetActive(true);
            }
            else
            {
                off1pOff2p.gameObject.SetActive(true);
            }
        }
        else if (score1p != null)
        {
            if (score1p.value >= gameTypeGoal)
            {
                on1pOff2p.gameObject.SetActive(true);
            }
            else
            {
                off1pOff2p.gameObject.SetActive(true);
            }
        }
        else if (score2p != null)
        {
            if (score2p.value >= gameTypeGoal)
            {
                off1pOn2p.gameObject.SetActive(true);
            }
            else
            {
                off1pOff2p.gameObject.SetActive(true);
            }
        }
        else
        {
            off1pOff2p.gameObject.SetActive(true);
        }
    }
}
