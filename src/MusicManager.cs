/*
 * Plays music through two persistent MusicPlayer objects that take turns, plus a third for intros,
 * all created by Init under one holder that survives scene loads. Play and ResumeLast pause the
 * active player, fading if fadeTime is set, flip currMP, and start the other player, so the two
 * cross-fade. With sync, the new clip starts at the old clip's relative position. Most public
 * entry points call Init first, so no separate setup is needed.
 */
using UnityEngine;

public static class MusicManager
{
    static bool initialized = false;
    static MusicPlayer introPlayer;
    static MusicPlayer[] musicPlayer;

    static GameObject musicPlayerHolder;

    /// <summary>
    /// Index 0 or 1 of the active player; OtherMP is 1 - currMP.
    /// </summary>
    static int currMP;

    public static void Init()
    {
        if (!initialized)
        {
            musicPlayer = new MusicPlayer[2];

            musicPlayerHolder = new GameObject();
            musicPlayerHolder.name = "MusicPlayerHolder";
            GameObject.DontDestroyOnLoad(musicPlayerHolder);

            for (int i = 0; i < musicPlayer.Length; i++)
            {
                musicPlayer[i] = CreateMusicPlayer("MusicPlayer" + (i + 1));
                musicPlayer[i].transform.parent = musicPlayerHolder.transform;
            }

            introPlayer = CreateMusicPlayer("MusicPlayerIntro");
            introPlayer.transform.parent = musicPlayerHolder.transform;

            // Each main player points at the other; an intro sets the intro player's own otherMP.
            musicPlayer[0].otherMP = musicPlayer[1];
            musicPlayer[1].otherMP = musicPlayer[0];

            initialized = true;
        }
    }

    public static void Play(string song, float fadeTime = 0.0f, bool sync = false, bool playIntro = false)
    {
        if (!initialized)
        {
            Init();
        }
        // GetIsPlaying(song) checks that the playing clip's name is contained in song, so
        // requesting the current track does nothing. Example: asking for Cave while Cave plays
        // returns at once.
        if (GetIsPlaying(song))
        {
            return;
        }
        // Resources.Load gives null for a missing clip; MusicPlayer.Play then stops without
        // playing anything.
        Play(Resources.Load<AudioClip>("Music/" + song), fadeTime, sync);
        if (playIntro)
        {
            PlayIntro(song);
        }
        
    }

    public static void Play(AudioClip clip, float fadeTime = 0.0f, bool sync = false)
    {
        if (!initialized)
        {
            Init();
        }
        ActiveMP().Pause(fadeTime);
        currMP = (currMP + 1) % 2;
        // After the flip, OtherMP is the old player, so sync starts the new clip at its progress:
        // 30% through the old track gives a start at 30%.
        ActiveMP().Play(clip, fadeTime, sync ? OtherMP().GetProgress() : 0);
    }

    static void PlayIntro(string song)
    {
        // If a clip named song plus Intro exists, the new main player is paused at its start and
        // the intro player plays once, then resumes it.
        AudioClip introClip = Resources.Load<AudioClip>("Music/" + song + "Intro");
        if (introClip != null)
        {
            ActiveMP().Pause();
            ActiveMP().SetProgress(0);
            introPlayer.Play(introClip);
            introPlayer.InitIntro(ActiveMP());
        }
    }

    public static void ResumeLast(float fadeTime = 0.0f)
    {
        if (!initialized)
        {
            Init();
        }
        // Swaps back to the other player and resumes it where it was paused.
        ActiveMP().Pause(fadeTime);
        currMP = (currMP + 1) % 2;
        ActiveMP().Resume(fadeTime);
    }

    public static MusicPlayer ActiveMP()
    {
        return musicPlayer[currMP];
    }

    public static MusicPlayer OtherMP()
    {
        return musicPlayer[1 - currMP];
    }

    public static bool GetIsPlaying()
    {
        if (!initialized)
        {
            Init();
        }
        return ActiveMP().source.isPlaying;
    }

    public static bool GetIsPlaying(string song)
    {
        if (!initialized)
        {
            Init();
        }
        return GetIsPlaying() && song.Contains(GetActiveSong());
    }

    public static string GetActiveSong()
    {
        if (!initialized)
        {
            Init();
        }
        return GetIsPlaying() ? ActiveMP().source.clip.name : string.Empty;
    }

    public static AudioClip GetActiveClip()
    {
        if (!initialized)
        {
            Init();
        }
        return GetIsPlaying() ? ActiveMP().source.clip : null;
    }

    static MusicPlayer CreateMusicPlayer(string name)
    {
        GameObject newMP = new GameObject();
        GameObject.DontDestroyOnLoad(newMP);
        newMP.name = name;
        newMP.AddComponent<MusicPlayer>();
        MusicPlayer m = newMP.GetComponent<MusicPlayer>();
        newMP.AddComponent<AudioSource>();
        m.source = newMP.GetComponent<AudioSource>();
        m.source.loop = true;
        m.source.ignoreListenerPause = true;
        if(GameManager.instance != null)
        {
            // Routes to the first mixer group matching Music; without GameManager, MusicPlayer
            // fills in a group later.
            m.source.outputAudioMixerGroup = GameManager.instance.audioMixer.FindMatchingGroups("Music")[0];
        }

        return m;
    }
}
