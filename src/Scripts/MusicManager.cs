/*
 * Plays looping game or menu music on two cloned audio sources, crossfading between them and
 * fading out on request. Public calls only set request flags, and Update applies them each frame
 * in a fixed order: immediate stop, pause toggle, fade out, per-state volume stepping, a pending
 * play request, then any volume change. Play requests are passed under musicLock and stay pending
 * while music is disabled, crossfading or fading out. MusicEnabled acts as a system pause that
 * Update detects by comparing it with systemPause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// Per-clip record of the playback position. It is set when a source is paused or faded and
    /// reset to zero on a stop.
    /// </summary>
    class MusicData
    {
        public float lastTimeS;

        public MusicData( float lastTimeS )
        {
            this.lastTimeS = lastTimeS;
        }
    }

    /// <summary>
    /// Crossfading ramps the current source up and every other source down, and ends in Playing.
    /// FadingOut ramps all sources down and ends in Stopped.
    /// </summary>
    enum MusicState
    {
        Stopped,
        Paused,
        Playing,
        Crossfading,
        FadingOut
    }

    public AudioSource musicAudioSource;
    public AudioClip[] music;
    public AudioClip[] menuMusic;

    MusicState currentMusicState = MusicState.Stopped;

    /// <summary>
    /// Two sources are cloned from musicAudioSource in Start. currentAudioSource indexes the one
    /// being faded in or played; the other carries the outgoing track during a crossfade.
    /// </summary>
    AudioSource[] musicAudioSources = new AudioSource[2];

    /// <summary>
    /// Keyed by clip, so each clip must appear only once across music and menuMusic, because
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    Dictionary<AudioClip, MusicData> musicData = new Dictionary<AudioClip, MusicData>();

    int currentAudioSource;
    /// <summary>
    /// -1 means no track from that list has played yet, which lets the first random pick choose
    /// from the whole list.
    /// </summary>
    int currentTrack = -1;
    int currentMenuTrack = -1;

    bool requestPlayMenuMusic;
    bool requestPlay;
    /// <summary>
    /// One index is shared by both kinds of play request. A negative or out-of-range value asks for
    /// a random pick.
    /// </summary>
    int requestPlayTrack;
    bool requestPause;
    bool requestStop;
    bool requestFadeOut;
    bool systemPause;
    /// <summary>
    /// Starts true so the first Update pushes musicVolume onto the sources.
    /// </summary>
    bool musicVolumeDirty = true;

    /// <summary>
    /// Volume change per second while fading. The setter keeps it at twice musicVolume, so a full
    /// fade takes about half a second: at volume 0.6 the rate is 1.2 per second and reaches 0.6 in
    /// 0.5 s.
    /// </summary>
    float musicFadeRateS = 2.0f;

    object musicLock = new object();

    bool musicEnabled = true;
    public bool MusicEnabled
    {
        get { return musicEnabled; }
        set { musicEnabled = value; }
    }

    float musicVolume = 1.0f;
    public float MusicVolume
    {
        get { return musicVolume; }
        set
        {
            // The comparison happens before clamping, so setting 1.5 while the volume is already 1
            // still marks it dirty, even though the clamped value is unchanged.
            musicVolumeDirty |= ( musicVolume != value );
            musicVolume = Mathf.Clamp01( value );
            musicFadeRateS = ( musicVolume * 2.0f );
        }
    }

    public void PlayTrack()
    {
        PlayTrack( -1 );
    }

    public void PlayTrack( int index )
    {
        // The lock keeps the three request fields consistent with Update, which reads and clears
        // them under the same lock. Whichever of PlayTrack and PlayMenuTrack is called later wins.
        lock( musicLock )
        {
            requestPlay = true;
            requestPlayMenuMusic = false;
            requestPlayTrack = index;
        }
    }

    public void PlayMenuTrack()
    {
        PlayMenuTrack( -1 );
    }

    public void PlayMenuTrack( int index )
    {
        lock( musicLock )
        {
            requestPlay = false;
            requestPlayMenuMusic = true;
            requestPlayTrack = index;
        }
    }

    public void Pause()
    {
        // Pause and Resume share one flag, which Update treats as a toggle. It is raised only when
        // the current state differs from the one asked for, so pausing while paused does nothing,
        // and a Resume in the same frame as a Pause cancels it.
        requestPause = ( currentMusicState != MusicState.Paused );
    }

    public void Resume()
    {
        requestPause = ( currentMusicState == MusicState.Paused );
    }

    public void Stop()
    {
        Stop( false );
    }

    public void Stop( bool immediate )
    {
        // An immediate stop cuts all sources at once. Otherwise a fade-out is requested and Update
        // ramps the volume down.
        if( immediate )
        {
            requestStop = true;
        }
        else
        {
            requestFadeOut = true;
        }
    }

    void Start()
    {
        for( int a = 0; a < music.Length; a++ )
        {
            musicData.Add( music[a], new MusicData( 0.0f ) );
        }

        for( int a = 0; a < menuMusic.Length; a++ )
        {
            musicData.Add( menuMusic[a], new MusicData( 0.0f ) );
        }

        musicAudioSources[0] = Instantiate( musicAudioSource, Vector3.zero, Quaternion.identity ) as AudioSource;
        musicAudioSources[1] = Instantiate( musicAudioSource, Vector3.zero, Quaternion.identity ) as AudioSource;

        musicAudioSources[0].transform.parent = transform;
        musicAudioSources[1].transform.parent = transform;

        musicAudioSources[0].playOnAwake = false;
        musicAudioSources[1].playOnAwake = false;

        // Source 0 starts at music volume and source 1 silent, matching currentAudioSource
        // starting at 0.
        musicAudioSources[0].volume = musicVolume;
        musicAudioSources[1].volume = 0.0f;

        musicAudioSources[0].loop = true;
        musicAudioSources[1].loop = true;

        // Seeding systemPause this way keeps the first Update from seeing a change in
        // MusicEnabled.
        systemPause = !musicEnabled;
    }

    void Update()
    {
        // True only on a frame where MusicEnabled changed, because systemPause is kept as its
        // negation and equality means it is stale. Example: enabled goes from true to false while
        // systemPause is false; the two compare equal, the flag is set, and systemPause becomes
        // true.
        bool systemPauseDirty = ( systemPause == musicEnabled );
        systemPause = !musicEnabled;

        if( requestStop )
        {
            requestStop = false;
            if( currentMusicState != MusicState.Stopped )
            {
                // Stop and reset all the tracks.
                currentMusicState = MusicState.Stopped;

                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    musicAudioSources[a].Stop();
                    musicAudioSources[a].time = 0.0f;

                    if( musicAudioSources[a].clip != null )
                    {
                        musicData[musicAudioSources[a].clip].lastTimeS = 0.0f;
                    }
                }
            }
        }

        if( requestPause )
        {
            requestPause = false;

            switch( currentMusicState )
            {
                case MusicState.Playing:
                // The source is paused and its position recorded only when music is enabled and
                // did not change this frame. Otherwise only the state becomes Paused.
                if( !systemPause && !systemPauseDirty )
                {
                    musicAudioSources[currentAudioSource].Pause();
                    musicData[musicAudioSources[currentAudioSource].clip].lastTimeS = musicAudioSources[currentAudioSource].time;
                }

                currentMusicState = MusicState.Paused;
                break;

                // The incoming source is paused at full volume so a later resume plays it at the
                // right level. The outgoing source is stopped and silenced.
                case MusicState.Crossfading:

                // Abort the fade and pause the current track.
                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    if( musicAudioSources[a].clip != null )
                    {
                        musicData[musicAudioSources[a].clip].lastTimeS = musicAudioSources[a].time;
                    }

                    if( a == currentAudioSource )
                    {
                        musicAudioSources[a].Pause();
                        musicAudioSources[a].volume = musicVolume;
                    }
                    else
                    {
                        musicAudioSources[a].Stop();
                        musicAudioSources[a].volume = 0.0f;
                    }
                }
                currentMusicState = MusicState.Paused;

                break;

                case MusicState.FadingOut:

                // Abort the fade (shouldn't happen) and stop.
                currentMusicState = MusicState.Stopped;

                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    musicAudioSources[a].Stop();
                    musicAudioSources[a].time = 0.0f;

                    if( musicAudioSources[a].clip != null )
                    {
                        musicData[musicAudioSources[a].clip].lastTimeS = 0.0f;
                    }
                }

                break;

                // Resuming does nothing while music is disabled. The request is consumed and the
                // state stays Paused.
                case MusicState.Paused:
                if( !systemPause )
                {
                    musicAudioSources[currentAudioSource].Play();
                    currentMusicState = MusicState.Playing;
                }
                break;
            }
        }

        if( requestFadeOut )
        {
            requestFadeOut = false;

            switch( currentMusicState )
            {
                // Only the state changes here; the FadingOut branch below lowers the volumes
                // starting this frame.
                case MusicState.Playing:

                // Start a fade out of the current track.
                currentMusicState = MusicState.FadingOut;

                break;

                case MusicState.Paused:

                // Fade out shouldn't be used when paused, but cut to stopped anyway.
                currentMusicState = MusicState.Stopped;

                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    musicAudioSources[a].Stop();
                    musicAudioSources[a].time = 0.0f;

                    if( musicAudioSources[a].clip != null )
                    {
                        musicData[musicAudioSources[a].clip].lastTimeS = 0.0f;
                    }
                }

                break;

                case MusicState.Crossfading:

                // Shouldn't happen, just fadeout from here.
                currentMusicState = MusicState.FadingOut;

                break;
            }
        }

        if( currentMusicState == MusicState.Playing )
        {
            // Copes with the row user pause/resume.
            if( systemPauseDirty )
            {
                // Disabling music pauses the current source and stores its position. Enabling it
                // again calls Play on the same source.
                if( systemPause )
                {
                    musicAudioSources[currentAudioSource].Pause();
                    musicData[musicAudioSources[currentAudioSource].clip].lastTimeS = musicAudioSources[currentAudioSource].time;
                }
                else
                {
                    musicAudioSources[currentAudioSource].Play();
                }
            }
        }
        else if( currentMusicState == MusicState.Crossfading )
        {
            // Disabling music mid-crossfade ends the crossfade. Positions are saved, the incoming
            // source is paused at full volume and the outgoing one is stopped. The state then
            // jumps to Playing, so re-enabling music later restarts it through the branch above.
            if( systemPauseDirty && systemPause )
            {
                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    if( musicAudioSources[a].clip != null )
                    {
                        musicData[musicAudioSources[a].clip].lastTimeS = musicAudioSources[a].time;
                    }

                    if( a == currentAudioSource )
                    {
                        musicAudioSources[a].Pause();
                        musicAudioSources[a].volume = musicVolume;
                    }
                    else
                    {
                        musicAudioSources[a].Stop();
                        musicAudioSources[a].volume = 0.0f;
                    }
                }

                currentMusicState = MusicState.Playing;
            }
            else if( !systemPause )
            {
                // This stays false only when the incoming source has reached musicVolume and every
                // other source has reached zero, which ends the crossfade. Example: at volume 1
                // and 60 fps, each frame moves about 0.033, so the swap takes roughly 30 frames.
                bool closingCrossfade = false;

                // Adjust volume levels.
                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    AudioSource src = musicAudioSources[a];
                    float srcVolume = src.volume;
                    if( a == currentAudioSource )
                    {
                        // Add volume.
                        srcVolume += musicFadeRateS * Time.unscaledDeltaTime;

                        // If we're over the max change the state in the next update.
                        if( srcVolume >= musicVolume )
                        {
                            srcVolume = musicVolume;
                        }
                        else
                        {
                            closingCrossfade = true;
                        }

                        src.volume = srcVolume;
                    }
                    else
                    {
                        // Reduce volume and stop if complete.
                        srcVolume -= musicFadeRateS * Time.unscaledDeltaTime;

                        if( srcVolume <= 0.0f )
                        {
                            srcVolume = 0.0f;
                            if( src.clip != null )
                            {
                                musicData[src.clip].lastTimeS = src.time;
                            }
                            src.Stop();
                        }
                        else
                        {
                            closingCrossfade = true;
                        }

                        src.volume = srcVolume;
                    }
                }

                if( !closingCrossfade )
                {
                    currentMusicState = MusicState.Playing;
                }
            }
        }
        else if( currentMusicState == MusicState.FadingOut )
        {
            // Disabling music during a fade-out stops everything at once and rewinds positions
            // instead of finishing the ramp.
            if( systemPauseDirty && systemPause )
            {
                currentMusicState = MusicState.Stopped;

                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    musicAudioSources[a].Stop();
                    musicAudioSources[a].time = 0.0f;

                    if( musicAudioSources[a].clip != null )
                    {
                        musicData[musicAudioSources[a].clip].lastTimeS = 0.0f;
                    }
                }
            }

            // Every source ramps down together. The state becomes Stopped on the first frame where
            // all of them are at zero.
            if( !systemPause )
            {
                bool closingStop = false;

                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    AudioSource src = musicAudioSources[a];
                    float srcVolume = src.volume;
                    srcVolume -= musicFadeRateS * Time.unscaledDeltaTime;

                    if( srcVolume <= 0.0f )
                    {
                        srcVolume = 0.0f;
                        if( src.clip != null )
                        {
                            musicData[src.clip].lastTimeS = src.time;
                        }
                        src.Stop();
                    }
                    else
                    {
                        closingStop = true;
                    }

                    src.volume = srcVolume;
                }

                if( !closingStop )
                {
                    currentMusicState = MusicState.Stopped;
                }
            }
        }

        bool requestedPlay = false;
        bool requestedPlayMenu = false;
        // A request is consumed only when music is enabled and no fade is running. Otherwise it
        // stays set and is retried on a later frame, so a play asked for mid-crossfade starts once
        // that crossfade ends.
        lock( musicLock )
        {
            if( requestPlay || requestPlayMenuMusic )
            {
                if( !systemPause )
                {
                    if( currentMusicState != MusicState.Crossfading && currentMusicState != MusicState.FadingOut )
                    {
                        if( requestPlayMenuMusic )
                        {
                            requestedPlayMenu = true;
                        }
                        else
                        {
                            requestedPlay = true;
                        }

                        requestPlay = false;
                        requestPlayMenuMusic = false;
                    }
                }
            }
        }

        if( requestedPlay || requestedPlayMenu )
        {
            AudioClip playTrack = null;

            if( !requestedPlayMenu )
            {
                // An out-of-range index picks a track at random. Example with four tracks and
                // currentTrack 2: Range(0, 3) yields 0 to 2, and a result of 2 or more is raised
                // by one, giving 0, 1 or 3. The same track therefore never plays twice in a row,
                // and with one track the pick is always 0.
                if( requestPlayTrack < 0 || requestPlayTrack > music.Length - 1 )
                {
                    // Random select.
                    if( music.Length > 0 )
                    {
                        if( currentTrack == -1 )
                        {
                            requestPlayTrack = UnityEngine.Random.Range( 0, music.Length );
                        }
                        else if( music.Length > 1 )
                        {
                            requestPlayTrack = UnityEngine.Random.Range( 0, music.Length - 1 );
                            if( requestPlayTrack >= currentTrack )
                            {
                                requestPlayTrack++;
                            }
                        }
                        else
                        {
                            requestPlayTrack = 0;
                        }
                    }
                    else
                    {
                        // With an empty list no clip is chosen, so the request is consumed and
                        // nothing else changes.
                        requestPlayTrack = -1;
                    }
                }

                if( requestPlayTrack > -1 )
                {
                    playTrack = music[requestPlayTrack];
                }
            }
            else
            {
                // Uses the same random choice as above, but checked against currentMenuTrack, so
                // game picks and menu picks do not affect each other.
                if( requestPlayTrack < 0 || requestPlayTrack > menuMusic.Length - 1 )
                {
                    // Random select.
                    if( menuMusic.Length > 0 )
                    {
                        if( currentMenuTrack == -1 )
                        {
                            requestPlayTrack = UnityEngine.Random.Range( 0, menuMusic.Length );
                        }
                        else if( menuMusic.Length > 1 )
                        {
                            requestPlayTrack = UnityEngine.Random.Range( 0, menuMusic.Length - 1 );
                            if( requestPlayTrack >= currentMenuTrack )
                            {
                                requestPlayTrack++;
                            }
                        }
                        else
                        {
                            requestPlayTrack = 0;
                        }
                    }
                    else
                    {
                        requestPlayTrack = -1;
                    }
                }

                if( requestPlayTrack > -1 )
                {
                    playTrack = menuMusic[requestPlayTrack];
                }
            }

            if( playTrack != null )
            {
                switch( currentMusicState )
                {
                    // From silence, the new clip starts on the current source at volume zero, and
                    // the Crossfading state fades it up to musicVolume.
                    case MusicState.Stopped:
                    {
                        // Play in current.
                        AudioSource src = musicAudioSources[currentAudioSource];
                        src.clip = playTrack;
                        src.time = 0.0f;
                        src.volume = 0.0f;
                        src.Play();

                        if( requestPlayTrack > -1 )
                        {
                            if( !requestedPlayMenu )
                            {
                                currentTrack = requestPlayTrack;
                            }
                            else
                            {
                                currentMenuTrack = requestPlayTrack;
                            }
                        }

                        currentMusicState = MusicState.Crossfading;
                    }
                    break;

                    // The new clip is loaded at full volume but not played, so it stays silent
                    // until a resume calls Play on this source.
                    case MusicState.Paused:
                    {
                        // Stop all and play in current.
                        AudioSource src = musicAudioSources[currentAudioSource];
                        src.Stop();
                        src.clip = playTrack;
                        src.time = 0.0f;
                        src.volume = musicVolume;

                        if( requestPlayTrack > -1 )
                        {
                            if( !requestedPlayMenu )
                            {
                                currentTrack = requestPlayTrack;
                            }
                            else
                            {
                                currentMenuTrack = requestPlayTrack;
                            }
                        }
                    }
                    break;

                    // Switching to the other source lets the old track keep playing there while it
                    // fades out; index 0 becomes 1 and 1 becomes 0.
                    case MusicState.Playing:
                    {
                        // Crossfade.
                        currentAudioSource = ( currentAudioSource + 1 ) % musicAudioSources.Length;
                        AudioSource src = musicAudioSources[currentAudioSource];
                        src.Stop();
                        src.clip = playTrack;
                        src.time = 0.0f;
                        src.volume = 0.0f;
                        src.Play();

                        if( requestPlayTrack > -1 )
                        {
                            if( !requestedPlayMenu )
                            {
                                currentTrack = requestPlayTrack;
                            }
                            else
                            {
                                currentMenuTrack = requestPlayTrack;
                            }
                        }

                        currentMusicState = MusicState.Crossfading;
                    }
                    break;
                }
            }
        }

        // During fades, only sources above the new level are capped, and the ramps continue from
        // there. In Playing or Paused the current source is set directly, and in Stopped only the
        // flag is cleared.
        if( musicVolumeDirty )
        {
            musicVolumeDirty = false;

            if( currentMusicState == MusicState.Crossfading || currentMusicState == MusicState.FadingOut )
            {
                for( int a = 0; a < musicAudioSources.Length; a++ )
                {
                    float srcVolume = musicAudioSources[a].volume;
                    if( srcVolume > musicVolume )
                    {
                        musicAudioSources[a].volume = musicVolume;
                    }
                }
            }
            else if( currentMusicState == MusicState.Playing || currentMusicState == MusicState.Paused )
            {
                musicAudioSources[currentAudioSource].volume = musicVolume;
            }
        }
    }
}
