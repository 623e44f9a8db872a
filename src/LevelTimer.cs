/*
 * Counts level play time in a static field, so the total carries over between LevelTimer
 * instances. Time is added in UpdateTimer only while the timer is started, and only if the
 * instance was built when Time.time was nonzero.
 */
using UnityEngine;

public class LevelTimer
{
    private bool timerActive = false;
    private bool timerPaused = false;

    private static float levelTime;

    private bool initialized = false;

    public LevelTimer()
    {
        // An instance built while Time.time is 0 never counts. The total is reset only when the
        // level start has not been shown yet.
        if(Time.time != 0)
        {
            initialized = true;
            if (!LevelManager.shownLevelStart)
            {
                levelTime = 0;
            }
        }
    }

    public void UpdateTimer()
    {
        if (initialized)
        {
            if (timerActive)
            {
                levelTime += Time.deltaTime;
            }
        }
    }

    public void PauseTimer()
    {
        timerActive = false;
        timerPaused = true;
    }

    public void StartTimer()
    {
        timerActive = true;
        timerPaused = false;
    }

    public void ClearTimer()
    {
        levelTime = 0.0f;
        timerActive = false;
    }

    public float GetCurrentTime()
    {
        return levelTime;
    }
}
