/*
 * Runs the splash screen. Entering it starts the local save load and three coroutines. The menu
 * moves on to the title only once a 2.5 second real-time delay, the save load and the social login
 * have all finished. GameGlobal is filled from the save data in OnUpdate once the load completes.
 * Menu music starts after that, once canStartMusic has been set by the social callback, the
 * finishing step or a resume from pause.
 */
using UnityEngine;
using System.Collections;

public class MenuSplash : Menu
{
    bool hadPause;
    bool canStartMusic;
    bool delayComplete;
    bool loadComplete;
    bool gameGlobalLoaded;
    bool socialLoginComplete;
    bool loaded;

    public Menu menuTitle;
    public UITweener headphonesFadeIn;

    public SocialManager socialManager;

    protected override void OnEnter( Menu source, int data )
    {
        loadComplete = false;
        gameGlobalLoaded = false;
        canStartMusic = false;

        // Subscribing before LoadLocal catches a completion raised during the call itself. The
        // handler unsubscribes on its first call.
        SaveManager.onLoadComplete += OnSaveDataLoaded;
        SaveManager.LoadLocal();

        StartCoroutine( Delay() );
        StartCoroutine( StartSocialLoad() );
        StartCoroutine( StartMusic() );
    }

    protected override void OnExit( Menu dest, int data )
    {
        gameObject.SetActive( false );
    }

    IEnumerator Delay()
    {
        // Real time is used, so the 2.5 s wait is not stretched or frozen by Time.timeScale.
        float endDelayTimeS = Time.realtimeSinceStartup + 2.5f;
        while( Time.realtimeSinceStartup < endDelayTimeS )
        {
            yield return 0;
        }

        delayComplete = true;
    }

    IEnumerator StartSocialLoad()
    {
        while( !loadComplete )
        {
            // Wait for local load
            yield return 0;
        }

        // The social manager is only activated after local data has loaded. Its callback sets both
        // the music flag and the login flag.
        socialManager.onInitialized += OnSocialInitialized;
        socialManager.gameObject.SetActive( true );
    }

    IEnumerator StartMusic()
    {
        while (!gameGlobalLoaded || !canStartMusic)
            yield return 0;

        GameGlobal.musicManager.PlayMenuTrack(GameGlobal.currentMusic);
    }

    protected override void OnUpdate()
    {
        if( !gameGlobalLoaded && loadComplete )
        {
            GameGlobal.LoadFromSaveData();
            gameGlobalLoaded = true;
        }

        FinishLoad();
    }

    void OnApplicationPause( bool paused )
    {
        if( paused )
        {
            hadPause = true;
        }
        else if( hadPause )
        {
            if( loadComplete )
            {
                canStartMusic = true;
            }
        }
    }

    private void OnSaveDataLoaded( SaveManager.SaveLoadResult result )
    {
        loadComplete = true;

        SaveManager.onLoadComplete -= OnSaveDataLoaded;
    }

    void OnSocialInitialized( bool success )
    {
        socialManager.onInitialized -= OnSocialInitialized;

        canStartMusic = true;
        socialLoginComplete = true;
    }

    void FinishLoad()
    {
        // The loaded flag makes the transition happen only once, even though OnUpdate calls this
        // every frame.
        if( delayComplete && loadComplete && socialLoginComplete && !loaded )
        {
            loaded = true;

            canStartMusic = true;

            TransitionForward( menuTitle, 0 );
        }
    }
}
