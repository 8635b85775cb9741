/*
 * Runs the pause menu and handles its paused graphic the same way the game-over menu handles its
 * visuals. OnStart caches the graphic's intro and outro tweeners. OnEnter shows the graphic and
 * moves the tweeners to groups -1 and -2; quit and resume move them back before transitioning
 * back. The submenu buttons hide the graphic first. On each update, either player's pause key
 * resumes the game.
 */
using System;
using UnityEngine;

public class MenuGamePause : Menu 
{
    public Menu menuAchievements;
    public Menu menuOptions;
    public Menu menuLeaderboards;

    public UISprite pausedGraphic;

    private UITweener pausedGraphicIntro;
    private UITweener pausedGraphicOutro;

    public void OnQuitButton()
    {
        EnablePauseAnimation(true);

        TransitionBack(false, true, 1);
    }

    public void OnResumeButton()
    {
        EnablePauseAnimation(true);

        TransitionBack(0);
    }

    public void OnAchievementsButton()
    {
        pausedGraphic.enabled = false;

        TransitionForward(menuAchievements);
    }

    public void OnOptionsButton()
    {
        pausedGraphic.enabled = false;

        TransitionForward(menuOptions);
    }

    public void OnLeaderboardsButton()
    {
        pausedGraphic.enabled = false;

        TransitionForward(menuLeaderboards);
    }

    protected override void OnEnter(Menu source, int data)
    {
        // Re-enable the paused graphic
        pausedGraphic.enabled = true;

        // Disable tweening
        EnablePauseAnimation(false);
    }

    protected override void OnStart()
    {
        UITweener[] tweens = pausedGraphic.GetComponents<UITweener>();

        pausedGraphicIntro = Array.Find(tweens, t => TweenGroupIn == t.tweenGroup);
        pausedGraphicOutro = Array.Find(tweens, t => TweenGroupOut == t.tweenGroup);
    }

    protected override void OnUpdate()
    {
        // The base update runs before the pause key is checked.
        base.OnUpdate();

        // GetKeyDown is true only in the frame the key goes down, so a held key resumes once.
        if (Input.GetKeyDown(GameGlobal.player1ControllerPause) || Input.GetKeyDown(GameGlobal.player2ControllerPause))
        {
            // Continue to play the game
            OnResumeButton();
        }
    }

    private void EnablePauseAnimation(bool enabled)
    {
        pausedGraphicIntro.tweenGroup = enabled ? TweenGroupIn : -1;
        pausedGraphicOutro.tweenGroup = enabled ? TweenGroupOut : -2;
    }
}
