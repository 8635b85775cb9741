/*
 * Runs the game-over menu. Whenever the object is enabled, it picks a localized epitaph from the
 * cause of death and the sequence type, then fills in the distance. OnStart caches the intro and
 * outro tweeners of the epitaph background and the content panel by tween group. OnEnter
 * re-enables the four visuals and moves those tweeners to groups -1 and -2. Quit and retry move
 * them back before transitioning back. The submenu buttons instead hide the visuals and leave the
 * groups alone.
 */
using System;
using UnityEngine;

[AddComponentMenu("Menu/Game Over")]
public class MenuGameOver : Menu 
{
    public Menu menuAchievements;
    public Menu menuOptions;
    public Menu menuLeaderboards;

    public UILabel epitaphLabel;
    public UISprite epitaphBackground;

    public UIWidget gameOverContent;
    public UISprite gameOver;

    /// <summary>
    /// Cached once in OnStart and switched between groups by EnableGameOverAnimation.
    /// </summary>
    private UITweener epitaphBackgroundIntro;
    private UITweener epitaphBackgroundOutro;
    private UITweener gameOverContentIntro;
    private UITweener gameOverContentOutro;

    public void OnQuitButton()
    {
        // Puts the tweeners back into the In and Out groups before the transition back; quit and
        // retry differ only in the arguments passed to TransitionBack.
        EnableGameOverAnimation(true);

        TransitionBack(false, true, 1);
    }

    public void OnRetryButton()
    {
        EnableGameOverAnimation(true);

        TransitionBack(0);
    }

    public void OnAchievementsButton()
    {
        // Hides the game-over visuals while a submenu is shown; OnEnter turns them back on the
        // next time this menu is entered.
        epitaphBackground.enabled = false;
        gameOverContent.enabled = false;
        epitaphLabel.enabled = false;
        gameOver.enabled = false;

        TransitionForward(menuAchievements);
    }

    public void OnOptionsButton()
    {
        epitaphBackground.enabled = false;
        epitaphLabel.enabled = false;
        gameOver.enabled = false;
        gameOverContent.enabled = false;

        TransitionForward(menuOptions);
    }

    public void OnLeaderboardsButton()
    {
        epitaphBackground.enabled = false;
        gameOverContent.enabled = false;
        epitaphLabel.enabled = false;
        gameOver.enabled = false;

        TransitionForward(menuLeaderboards);
    }

    protected override void OnStart()
    {
        UITweener[] bgTweens = epitaphBackground.GetComponents<UITweener>();
        // Each widget is searched for one tweener per group; Array.Find takes the first match.
        epitaphBackgroundIntro = Array.Find(bgTweens, t => TweenGroupIn == t.tweenGroup);
        epitaphBackgroundOutro = Array.Find(bgTweens, t => TweenGroupOut == t.tweenGroup);

        UITweener[] contentTweens = gameOverContent.GetComponents<UITweener>();
        gameOverContentIntro = Array.Find(contentTweens, t => TweenGroupIn == t.tweenGroup);
        gameOverContentOutro = Array.Find(contentTweens, t => TweenGroupOut == t.tweenGroup);
    }

    protected override void OnEnter(Menu source, int data)
    {
        // Ensure objects are enabled
        epitaphBackground.enabled = true;
        gameOverContent.enabled = true;
        epitaphLabel.enabled = true;
        gameOver.enabled = true;

        // Disable tweening
        EnableGameOverAnimation(false);
    }

    private void OnEnable()
    {
        // Set the current epitaph on enable
        GamePlayer.Epitaph epitaph = GameGlobal.playerEpitaph;
        // The distance is refreshed from the players' current distance before the text is chosen
        // and formatted.
        epitaph.distance = GameGlobal.GetPlayersDistance();

        string epitaphKey = string.Empty;

        // The distance check comes first and overrides any cause; for example, a bomb death at
        // distance 80 still gets the hit-start epitaph.
        if (epitaph.distance < 105)
        {
            // Player wanted to hit the start button
            epitaphKey = "@epitaph_hit_start";
        }
        else if (epitaph.type == GamePlayer.Epitaph.Type.Bomb)
        {
            // Player got blown up
            epitaphKey = "@epitaph_bomb";
        }
        else if (epitaph.type == GamePlayer.Epitaph.Type.Hit)
        {
            // Hit deaths have keys for six sequence types; any other type uses the generic hit
            // key.
            switch (epitaph.sequenceType)
            {
                case GameSequence.Type.Hallway:
                    epitaphKey = "@epitaph_hit_hallway";
                    break;
                case GameSequence.Type.Collapse:
                    epitaphKey = "@epitaph_hit_collapse";
                    break;
                case GameSequence.Type.Crane:
                    epitaphKey = "@epitaph_hit_crane";
                    break;
                case GameSequence.Type.Billboard:
                    epitaphKey = "@epitaph_hit_billboard";
                    break;
                case GameSequence.Type.Leg:
                    epitaphKey = "@epitaph_hit_leg";
                    break;
                case GameSequence.Type.IBeam:
                    epitaphKey = "@epitaph_hit_ibeam";
                    break;
                default:
                    epitaphKey = "@epitaph_hit";
                    break;
            }
        }
        else if (epitaph.type == GamePlayer.Epitaph.Type.FellBefore)
        {
            // FellBefore has no Collapse or Bomb case, so those sequence types get the generic
            // fell key.
            switch (epitaph.sequenceType)
            {
                case GameSequence.Type.Hallway:
                    epitaphKey = "@epitaph_fell_hallway";
                    break;
                case GameSequence.Type.Crane:
                    epitaphKey = "@epitaph_fell_crane";
                    break;
                case GameSequence.Type.Billboard:
                    epitaphKey = "@epitaph_fell_billboard";
                    break;
                case GameSequence.Type.Leg:
                    epitaphKey = "@epitaph_fell_leg";
                    break;
                case GameSequence.Type.IBeam:
                    epitaphKey = "@epitaph_fell_ibeam";
                    break;
                default:
                    epitaphKey = "@epitaph_fell";
                    break;
            }
        }
        else if (epitaph.type == GamePlayer.Epitaph.Type.FellAfter)
        {
            // FellAfter adds Collapse and Bomb cases; its default shares the generic fell key with
            // FellBefore.
            switch (epitaph.sequenceType)
            {
                case GameSequence.Type.Hallway:
                    epitaphKey = "@epitaph_fell_after_hallway";
                    break;
                case GameSequence.Type.Collapse:
                    epitaphKey = "@epitaph_fell_after_collapse";
                    break;
                case GameSequence.Type.Bomb:
                    epitaphKey = "@epitaph_fell_after_bomb";
                    break;
                case GameSequence.Type.Crane:
                    epitaphKey = "@epitaph_fell_after_crane";
                    break;
                case GameSequence.Type.Billboard:
                    epitaphKey = "@epitaph_fell_after_billboard";
                    break;
                case GameSequence.Type.Leg:
                    epitaphKey = "@epitaph_fell_after_leg";
                    break;
                case GameSequence.Type.IBeam:
                    epitaphKey = "@epitaph_fell_after_ibeam";
                    break;
                default:
                    epitaphKey = "@epitaph_fell";
                    break;
            }
        }

        // The localized string is used as a format string, with the distance as argument {0}.
        epitaphLabel.text = string.Format(LocalizationManager.GetString(epitaphKey), epitaph.distance);
    }

    private void EnableGameOverAnimation(bool enabled)
    {
        // Enabled puts the tweeners in TweenGroupIn and TweenGroupOut; disabled moves intros to
        // group -1 and outros to group -2.
        epitaphBackgroundIntro.tweenGroup = enabled ? TweenGroupIn : -1;
        epitaphBackgroundOutro.tweenGroup = enabled ? TweenGroupOut : -2;
        gameOverContentIntro.tweenGroup = enabled ? TweenGroupIn : -1;
        gameOverContentOutro.tweenGroup = enabled ? TweenGroupOut : -2;
    }
}
