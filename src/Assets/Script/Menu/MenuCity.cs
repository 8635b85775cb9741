/*
 * Runs the main city menu, where the player picks a game type and a player count, then starts a
 * game or opens a submenu. On start it subscribes to the click and hover events of every
 * MenuCityButton under it and shows info for the current game type. Hovering previews a type's
 * best score and unlock goal, and clicking selects that type. On its first entry, OnEnter caches
 * the map's slide-in and slide-out tweeners and the other slide-in tweeners; later calls retune
 * them. OnPlayPressed restores their tween groups and a 1.75 s delay, while TransitionToSubMenu
 * sets the groups to -1 and the delay to 0. OnExit reads the map slide-out group to decide whether
 * to deactivate the menu.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[AddComponentMenu("Menu/City")]
public class MenuCity : Menu 
{
    public GameObject map;

    public UILabel gameTypeNameLabel;
    public UILabel gameTypeGoalLabel;
    public UISprite gameTypeGoalIcon;
    public UILabel gameTypeScoreLabel;

    public UIButton button1Player;
    public UIButton button2Player;

    public Menu menuAbout;
    public Menu menuAchievements;
    public Menu menuOptions;
    public Menu menuLeaderboards;
    public Menu menuInGame;
    public Menu menuInGame2P;

    /// <summary>
    /// Picked from the map's TweenPosition components by tween group; their tweenGroup is later
    /// reassigned to turn the map slide on or off.
    /// </summary>
    private UITweener mapSlideIn;
    private UITweener mapSlideOut;
    /// <summary>
    /// Every child tweener in the In group except those on the map; only their delay is changed.
    /// </summary>
    private UITweener[] navSlideIn;

	// Use this for initialization
	protected override void OnStart () 
    {
        // The true argument includes inactive children, so hidden buttons are wired as well.
        foreach (MenuCityButton button in GetComponentsInChildren<MenuCityButton>(true))
        {
            button.OnGameTypeClick += OnGameTypeClick;
            button.OnGameTypeHover += OnGameTypeHover;

            // Only the button matching the current game type is forced on, and info is shown for
            // that type.
            if (GameGlobal.gameType == button.gameType)
            {
                // Ensure that the toggle is set properly
                button.GetComponent<UIToggle>().value = true;

                // Set the game info on load
                SetGameInfo(GameGlobal.gameType);
            }
        }

        // Shows whichever player button matches the current count before the menu is used.
        UpdatePlayersButtons();
	}

    public void OnExitButton()
    {
        Utils.ExitApplication();
    }

    public void OnAboutButton()
    {
        TransitionToSubMenu(menuAbout);
    }

    public void OnAchievementsButton()
    {
        TransitionToSubMenu(menuAchievements);
    }

    public void OnOptionsButton()
    {
        TransitionToSubMenu(menuOptions);
    }

    public void OnLeaderboardsButton()
    {
        TransitionToSubMenu(menuLeaderboards);
    }

    /// <summary>
    /// Clicking this button switches the count from one to two, so the pair acts as a toggle. The
    /// info is refreshed because the best score depends on the player count.
    /// </summary>
    public void On1Player()
    {
        GameGlobal.playersCount = 2;
        UpdatePlayersButtons();
        SetGameInfo(GameGlobal.gameType);
    }

    public void On2Player()
    {
        GameGlobal.playersCount = 1;
        UpdatePlayersButtons();
        SetGameInfo(GameGlobal.gameType);
    }

    public void OnPlayPressed()
    {
        // Restores the map tween groups that TransitionToSubMenu may have set to -1, so the map
        // slides when leaving for the game.
        mapSlideIn.tweenGroup = TweenGroupIn;
        mapSlideOut.tweenGroup = TweenGroupOut;

        for (int i = 0; i < navSlideIn.Length; ++i)
        {
            navSlideIn[i].delay = 1.75f;
        }

        // A count of 1 goes to menuInGame; any other count goes to menuInGame2P.
        TransitionForward(GameGlobal.playersCount == 1 ? menuInGame : menuInGame2P);
    }

    public override void OnBackPressed()
    {
        OnExitButton();
    }

    protected override void OnEnter(Menu source, int data)
    {
        if (null == mapSlideIn)
        {
            UITweener[] tweeners = map.GetComponents<TweenPosition>();

            // Array.Find returns the first tweener whose group matches.
            mapSlideIn = Array.Find(tweeners, t => TweenGroupIn == t.tweenGroup);
            mapSlideIn.enabled = false;

            mapSlideOut = Array.Find(tweeners, t => TweenGroupOut == t.tweenGroup);
            mapSlideOut.enabled = false;

            UITweener[] allTweeners = GetComponentsInChildren<UITweener>(true);

            // The map is excluded so the delay changes made in OnPlayPressed and
            // TransitionToSubMenu never touch the map's own slide-in.
            navSlideIn = Array.FindAll(allTweeners, t => t.tweenGroup == TweenGroupIn && t.gameObject != map);
        }

        // If we have come back from the game, then set the game type info
        if (null != source && source.IsType<MenuInGame>())
        {
            // Refreshes the info on returning from the game, since the best score may have
            // changed.
            SetGameInfo(GameGlobal.gameType);
        }

        // Add listeners
        EventDelegate.Add(button1Player.onClick, On1Player);
        EventDelegate.Add(button2Player.onClick, On2Player);
    }

    protected override void OnExit(Menu dest, int data)
    {
        // Deactivate if not coming back
        if (mapSlideOut.tweenGroup > 0)
        {
            // TransitionToSubMenu sets the group to -1, so leaving for a submenu keeps this object
            // active. After OnPlayPressed the group holds TweenGroupOut instead.
            this.gameObject.SetActive(false);
        }

        // Remove listeners
        EventDelegate.Remove(button1Player.onClick, On1Player);
        EventDelegate.Remove(button2Player.onClick, On2Player);
    }

    private void OnGameTypeHover(GameType gameType, bool isOver)
    {
        // While hovering, the hovered type is previewed; when the hover ends, the selected type is
        // shown again.
        SetGameInfo(isOver ? gameType : GameGlobal.gameType);
    }

    private void OnGameTypeClick(GameType gameType)
    {
        GameGlobal.gameType = gameType;
        SetGameInfo(GameGlobal.gameType);
    }

    private void SetGameInfo(GameType gameType)
    {
        // Set the name of the game type
        gameTypeNameLabel.text = GameTypeUtil.GetName(gameType);

        // Set the best score since last run
        IScore score = LeaderboardsManager.GetBestScore(gameType, GameGlobal.playersCount);
        if (score == null)
        {
            // A type with no recorded score shows "0m".
            gameTypeScoreLabel.text = "0m";
        }
        else
        {
            gameTypeScoreLabel.text = string.Format("{0}m", score.value);
        }

        // Set the distance goal needed to unlock the game type
        int goal = GameTypeUtil.GetGoal(gameType);
        gameTypeGoalLabel.text = goal + "m";
        // A goal of 0 or less hides both the goal label and its icon.
        gameTypeGoalLabel.enabled = goal > 0;
        gameTypeGoalIcon.enabled = gameTypeGoalLabel.enabled;
    }

    private void UpdatePlayersButtons()
    {
        UIKeyNavigation nav;
        if (GameGlobal.playersCount == 1)
        {
            button1Player.gameObject.SetActive(true);
            button2Player.gameObject.SetActive(false);

            // If the button about to be hidden holds the selection, the selection moves to the
            // visible one. Sending OnSelect lets that button react as if selected.
            if (UICamera.selectedObject == button2Player.gameObject)
            {
                UICamera.selectedObject = button1Player.gameObject;
                UICamera.selectedObject.SendMessage("OnSelect", true);
            }

            nav = button1Player.GetComponent<UIKeyNavigation>();
            // Points the neighbours' navigation back at the visible button; this needs onLeft,
            // onUp and onRight to be set on both player buttons.
            nav.onLeft.GetComponent<UIKeyNavigation>().onRight = button1Player.gameObject;
            nav.onUp.GetComponent<UIKeyNavigation>().onDown = button1Player.gameObject;
            nav.onRight.GetComponent<UIKeyNavigation>().onLeft = button1Player.gameObject;
        }
        else
        {
            button1Player.gameObject.SetActive(false);
            button2Player.gameObject.SetActive(true);

            if (UICamera.selectedObject == button1Player.gameObject)
            {
                UICamera.selectedObject = button2Player.gameObject;
                UICamera.selectedObject.SendMessage("OnSelect", true);
            }

            nav = button2Player.GetComponent<UIKeyNavigation>();
            // Same rewiring as the one-player branch, aimed at the two-player button.
            nav.onLeft.GetComponent<UIKeyNavigation>().onRight = button2Player.gameObject;
            nav.onUp.GetComponent<UIKeyNavigation>().onDown = button2Player.gameObject;
            nav.onRight.GetComponent<UIKeyNavigation>().onLeft = button2Player.gameObject;
        }
    }

    private void TransitionToSubMenu(Menu menu)
    {
        // A group of -1 keeps the map from sliding during submenu transitions, and the other
        // slide-ins start with no delay.
        mapSlideIn.tweenGroup = -1;
        mapSlideOut.tweenGroup = -1;

        for (int i = 0; i < navSlideIn.Length; ++i)
        {
            navSlideIn[i].delay = 0f;
        }

        TransitionForward(menu);
    }
}
