/*
 * Waits on the title screen and moves forward to the city menu on any key press, or when either
 * movement axis passes 0.5 in magnitude. Back presses are ignored.
 */
using UnityEngine;

public class MenuTitle : Menu
{
    bool menuActive;

    public Menu menuCity;

    public override void OnBackPressed()
    {
    }

    protected override void OnEnter( Menu source, int data )
    {
        menuActive = true;
    }

    protected override void OnExit( Menu dest, int data )
    {
        menuActive = false;
        gameObject.SetActive( false );
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();

        if( menuActive )
        {
            if( Input.anyKeyDown ||
                IsAxisPressed( "Vertical" ) ||
                IsAxisPressed( "Horizontal" ) )
            {
                TransitionForward( menuCity, 0 );
            }
        }
    }

    bool IsAxisPressed( string axisName )
    {
        // Example: an axis value of -0.7 counts as pressed, while 0.3 does not.
        return Mathf.Abs( Input.GetAxis( axisName ) ) > 0.5f;
    }
}
