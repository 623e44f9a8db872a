/*
 * One music voice driven by MusicManager. Play, Pause and Resume set a fade, and Update raises the
 * volume if this is the active player, or lowers it to silence and then pauses if it is not. As an
 * intro player it plays once without looping and resumes otherMP when the intro ends.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public AudioSource source;
    public MusicPlayer otherMP;
    private float fadeTime;
    private float totalFade;
    private bool isIntro;
    private bool startedIntro;

    private int lastSample;
    private bool usedSync;

    private void Update()
    {
        if (fadeTime > 0)
        {
            UpdateFade();
        }
        else if(source.volume != 1)
        {
            source.volume = 1;
        }

        if (isIntro && source.isPlaying)
        {
            // timeSamples*2 - lastSample estimates the next frame's position from the last step,
            // so the main track resumes about one frame early. Example: 9,900 after 9,800 in a
            // 10,000-sample clip gives 10,000, which ends the intro.
            if(source.timeSamples * 2 - lastSample >= source.clip.samples)
            {
                startedIntro = false;
                source.Stop();
                otherMP.Resume();
                Debug.Log("Intro Done");
            }
            lastSample = source.timeSamples;
        }
        else if (isIntro && !source.isPlaying && startedIntro)
        {
            startedIntro = false;
            otherMP.Resume();
            Debug.Log("Intro Alt Done");
        }

        if (source.outputAudioMixerGroup == null && GameManager.instance != null)
        {
            source.outputAudioMixerGroup = GameManager.instance.audioMixer.outputAudioMixerGroup;
        }
    }

    public void Play(AudioClip clip, float fade = 0, float syncTime = 0)
    {
        source.Stop();
        source.clip = clip;
        if (clip != null)
        {
            source.Play();
            SetProgress(syncTime);
        }
        SetFade(fade);
    }

    public void Pause(float fade = 0)
    {
        // With a fade, UpdateFade pauses the source at the end only if this is no longer the
        // active player.
        if (fade > 0)
        {
            SetFade(fade);
        }
        else
        {
            source.Pause();
        }
    }

    public void Resume(float fade = 0)
    {
        if (source.clip != null)
        {
            source.UnPause();
        }
        SetFade(fade);
    }

    void UpdateFade()
    {
        fadeTime -= Time.unscaledDeltaTime;
        if (CheckActive())
        {
            // The fade-in rises from 0 to 1: halfway through a 2 s fade, 1 - 1/2 = 0.5. The
            // fade-out mirrors it.
            source.volume = Mathf.Clamp01(1 - fadeTime / totalFade);
        }
        else
        {
            source.volume = Mathf.Clamp01(fadeTime / totalFade);
            if (fadeTime <= 0)
            {
                Pause();
            }
        }
    }

    public void InitIntro(MusicPlayer nextMP)
    {
        otherMP = nextMP;
        isIntro = true;
        startedIntro = true;
        source.loop = false;
    }

    bool CheckActive()
    {
        return MusicManager.ActiveMP() == this;
    }

    void SetFade(float newFade)
    {
        fadeTime = newFade;
        totalFade = newFade;
    }

    public float GetProgress()
    {
        if(source.clip == null)
        {
            return 0;
        }
        return (float)source.timeSamples / source.clip.samples;
    }

    public void SetProgress(float progress)
    {
        // The modulo wraps progress 1.0 back to the start; a clip must be set.
        source.timeSamples = Mathf.FloorToInt(source.clip.samples * progress) % source.clip.samples;
    }
}
