/*
 * Shows the leaderboard with local, friends and global tabs. A tab change only sets a dirty flag.
 * OnUpdate then clears the rows, sets the title and asks LeaderboardsManager for the current game
 * type and player count. The callback creates one row per score. OnEnable resets to the local tab
 * one frame later through a coroutine. The highlight button found for each tab in OnStart is
 * tinted white when its tab is on and fully transparent otherwise.
 */
using UnityEngine;
using System.Collections;

public class MenuLeaderboards : Menu
{
	/// <summary>
	/// White with zero alpha, so a button tinted with it cannot be seen.
	/// </summary>
	static readonly Color invisibleColor = new Color(1, 1, 1, 0);
	public GameObject background;
	public UILabel title;
	
	public UITable scrollViewTable;
	public MenuLeaderboardsScore scorePrefab;

	public UIToggle localToggle;
	public UIToggle friendsToggle;
	public UIToggle globalToggle;
	
	public UILabel loading;
	
	UIButton localButtonOn;
	UIButton friendsButtonOn;
	UIButton globalButtonOn;
	
	Transform scrollViewTableTransform;
	UIScrollView scrollView;
	Transform scrollViewTransform;

	UIFont unicodeFont;

	/// <summary>
	/// Starts true, so the first update loads a tab without any toggle event.
	/// </summary>
	bool buttonStateDirty = true;

	void OnEnable()
	{
		StartCoroutine(Enter());
	}
	
	protected override void OnStart ()
	{
		base.OnStart();
		
		scrollViewTableTransform = scrollViewTable.transform;
		scrollViewTransform = scrollViewTableTransform.parent;
		scrollView = scrollViewTransform.GetComponent<UIScrollView>();

		Main main = FindObjectOfType<Main>();
		unicodeFont = main.unicodeFont;

		// Workaround for GetComponent on the toggles not getting their UIButtons for their images
		UIWidget toggleSprite = localToggle.activeSprite;
		// The toggle stops driving its own active sprite. The UIButton that tweens that sprite is
		// kept as the tab's highlight; if none matches, the field stays null.
		localToggle.activeSprite = null;
		UIButton[] buttons = localToggle.GetComponents<UIButton>();
		for(int i = 0; i < buttons.Length; ++i)
		{
			if(buttons[i].tweenTarget == toggleSprite.gameObject)
			{
				localButtonOn = buttons[i];
				break;
			}
		}

		toggleSprite = friendsToggle.activeSprite;
		friendsToggle.activeSprite = null;
		buttons = friendsToggle.GetComponents<UIButton>();
		for(int i = 0; i < buttons.Length; ++i)
		{
			if(buttons[i].tweenTarget == toggleSprite.gameObject)
			{
				friendsButtonOn = buttons[i];
				break;
			}
		}

		toggleSprite = globalToggle.activeSprite;
		globalToggle.activeSprite = null;
		buttons = globalToggle.GetComponents<UIButton>();
		for(int i = 0; i < buttons.Length; ++i)
		{
			if(buttons[i].tweenTarget == toggleSprite.gameObject)
			{
				globalButtonOn = buttons[i];
				break;
			}
		}
		
		SetButtonColors(localButtonOn, invisibleColor);
		SetButtonColors(friendsButtonOn, invisibleColor);
		SetButtonColors(globalButtonOn, invisibleColor);
	}
	
	protected override void OnEnter(Menu source, int data)
	{
		EventDelegate.Add(localToggle.onChange, OnToggleChanged);
		EventDelegate.Add(friendsToggle.onChange, OnToggleChanged);
		EventDelegate.Add(globalToggle.onChange, OnToggleChanged);
	}
	
	protected override void OnExit(Menu dest, int data)
	{
		EventDelegate.Remove(localToggle.onChange, OnToggleChanged);
		EventDelegate.Remove(friendsToggle.onChange, OnToggleChanged);
		EventDelegate.Remove(globalToggle.onChange, OnToggleChanged);

		// Rows are destroyed on exit, so the next visit starts with an empty table.
		for(int i = 0; i < scrollViewTableTransform.childCount; ++i)
			Destroy(scrollViewTableTransform.GetChild(i).gameObject);
	}

	public override void OnBackPressed ()
	{
		// The loading text is hidden before leaving, since a pending request may still be showing
		// it.
		loading.alpha = 0;
		base.OnBackPressed ();
	}

	protected override void OnUpdate ()
	{
		base.OnUpdate ();

		if(buttonStateDirty)
		{
			buttonStateDirty = false;
			// The first toggle that is on wins. Local shows no loading text, while friends and
			// global show it until OnScoresAvailable hides it. The highlight colours are updated
			// even when no toggle is on.
			if(localToggle.value)
			{
				loading.alpha = 0;
				SetScoreDomain(LeaderboardsManager.ScoreDomain.Local);
			}
			else if(friendsToggle.value)
			{
				loading.alpha = 1;
				SetScoreDomain(LeaderboardsManager.ScoreDomain.Friends);
			}
			else if(globalToggle.value)
			{
				loading.alpha = 1;
				SetScoreDomain(LeaderboardsManager.ScoreDomain.Global);
			}

			SetButtonColors(localButtonOn, localToggle.value ? Color.white : invisibleColor);
			SetButtonColors(friendsButtonOn, friendsToggle.value ? Color.white : invisibleColor);
			SetButtonColors(globalButtonOn, globalToggle.value ? Color.white : invisibleColor);
		}
	}

	protected override bool IgnoreObjectSelection (GameObject obj)
	{
		if(obj == background)
			return true;
		return base.IgnoreObjectSelection (obj);
	}

	IEnumerator Enter()
	{
		// The reset runs one frame after enabling rather than inside OnEnable.
		yield return 0;

		buttonStateDirty = true;
		localToggle.value = true;
		loading.alpha = 0;
		SetButtonColors(localButtonOn, invisibleColor);
		SetButtonColors(friendsButtonOn, invisibleColor);
		SetButtonColors(globalButtonOn, invisibleColor);
	}

	void OnToggleChanged()
	{
		buttonStateDirty = true;	
	}

	void SetScoreDomain(LeaderboardsManager.ScoreDomain scoreDomain)
	{
		// Old rows are removed before each new request, so the tabs never mix their rows.
		for(int i = 0; i < scrollViewTableTransform.childCount; ++i)
			Destroy(scrollViewTableTransform.GetChild(i).gameObject);

		string localizedScoreTypeString;
		if(scoreDomain == LeaderboardsManager.ScoreDomain.Local)
		{
			localizedScoreTypeString = "@score_title_local";
		}
		else if(scoreDomain == LeaderboardsManager.ScoreDomain.Friends)
		{
			localizedScoreTypeString = "@score_title_friends";
		}
		else
		{
			// Global uses the "@score_title_ever" title.
			localizedScoreTypeString = "@score_title_ever";
		}
		title.text = LocalizationManager.GetString(localizedScoreTypeString) + " " + GameTypeUtil.GetName(GameGlobal.gameType);

		LeaderboardsManager.GetScores(GameGlobal.gameType, GameGlobal.playersCount, scoreDomain, OnScoresAvailable);
	}

	void OnScoresAvailable(UnityEngine.SocialPlatforms.IScore[] scores)
	{
		loading.alpha = 0;
		// A null result only hides the loading text and leaves the table empty.
		if(scores == null)
			return;
		for(int i = 0; i < scores.Length; ++i)
		{
			MenuLeaderboardsScore newScore = Instantiate(scorePrefab) as MenuLeaderboardsScore;
			newScore.transform.parent = scrollViewTableTransform;
			newScore.transform.localScale = Vector3.one;
			UIWidget newScoreWidget = newScore.gameObject.GetComponent<UIWidget>();
			// Anchors stretch each row from the left edge to the right edge of the scroll view.
			newScoreWidget.leftAnchor.Set(scrollViewTransform, 0, 0);
			newScoreWidget.rightAnchor.Set(scrollViewTransform, 1, 0);

			UnityEngine.SocialPlatforms.IScore score = scores[i];

			//  Emoji are rendered as a box if the font isn't the unicode font
			bool isUsingEmoji = false;
			// Any character above 255 switches the name to the unicode font. For example, "Zoë"
			// keeps the bitmap font because ë is 235.
			if(!string.IsNullOrEmpty(score.userID))
			{
				for(int j = 0; j < score.userID.Length; ++j)
				{
					char c = score.userID[j];
					if(c > 255)
					{
						isUsingEmoji = true;
						break;
					}
				}
			}
			if(isUsingEmoji)
			{
				newScore.userName.bitmapFont = unicodeFont;
			}
	
			// Rank comes from the position in the array, counted from 1, so the first score shows
			// "1.".
			newScore.rank.text = (i + 1) + ".";

			newScore.userName.text = score.userID;

			newScore.distance.text = score.value + "m";
		}

		// Lays out the new rows, then moves the scroll view back to its start position.
		scrollViewTable.Reposition();
		scrollView.ResetPosition();
	}

	/// <summary>
	/// Every state gets the same colour, so hovering or pressing does not change the highlight.
	/// </summary>
	void SetButtonColors(UIButton button, Color color)
	{
		button.hover = color;
		button.pressed = color;
		button.disabledColor = color;
		button.defaultColor = color;
	}
}
