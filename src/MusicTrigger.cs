/*
 * Asks MusicManager to play the configured song whenever this component is enabled.
 */
using UnityEngine;

public class MusicTrigger : MonoBehaviour
{
    public float fadeTime = 0;
    public string song = string.Empty;
    public bool syncWithPrevious = false;
    public bool playIntro = false;

    private void OnEnable()
    {
        Debug.Log("Play " + song);
        MusicManager.Play(song, fadeTime, syncWithPrevious, playIntro);
    }
}
