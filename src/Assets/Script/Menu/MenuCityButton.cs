/*
 * Forwards click and hover messages from a game-type button to optional listeners, passing along
 * this button's game type; MenuCity subscribes to both.
 */
using System;
using UnityEngine;

public class MenuCityButton : MonoBehaviour 
{   
    public Action<GameType> OnGameTypeClick;
    public Action<GameType, bool> OnGameTypeHover;
        
    public GameType gameType;

    void OnClick()
    {
        if (OnGameTypeClick != null)
        {
            OnGameTypeClick(gameType);
        }
    }

    void OnHover(bool isOver)
    {
        if (OnGameTypeHover != null)
        {
            OnGameTypeHover(gameType, isOver);
        }
    }
}
