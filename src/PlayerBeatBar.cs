/*
Script Details: This will handle some color changes with the beat bar,
which is just an image that has the cut off value change, this will call those values and change them
(either 1 or 0), this will also call the fill colors, is this is done on a update loop in
order to always be accurate.


Used by: Player
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each frame, fills and colors one segment image per beat segment from Player.player.beatMeter.
/// Segment i covers i * beatSegmentSize up to (i + 1) * beatSegmentSize of the meter.
/// </summary>
public class PlayerBeatBar : MonoBehaviour
{
    // will be used to check if we should do this update
    private bool pauseUpdate = false;

    // will be used to change each piece of beat bar
    private List<Image> beatBars = new List<Image>();

    // checks against the 0 - 1 percent in which a level segment is enabled
    private float checkBarPerc;

    // visual values that will be changed in code
    public Color[] fillColors = new Color[2];

    // Start is called before the first frame update
    void Start()
    {
        // Inactive children are included, so the last segment is collected even while the upgrade
        // check below keeps it hidden.
        Image[] imageArray = GetComponentsInChildren<Image>(true);

        int number = 0;
        string[] fixedString = new string[2];


        foreach (Image image in imageArray)
        {
            if (!image.name.Contains("Frame"))
            {
                fixedString = image.name.Split('_');
                // Every non-frame child name must end in "_" followed by an integer, or int.Parse
                // throws here.
                number = int.Parse(fixedString[fixedString.Length - 1]);

                // The list follows hierarchy order, and Update uses that order as the segment
                // index.
                beatBars.Add(image);
                image.material = Instantiate(image.material); /// we want to ensure that the meterial doesnt persist
                image.material.SetFloat("_CutoffPerc", 0);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.player != null && !pauseUpdate)
        {
            for (int i = 0; i < beatBars.Count; i++)
            {
                // InverseLerp clamps to 0..1. With a segment size of 25 and a meter of 60,
                // segments 0 and 1 get 1, segment 2 gets 0.4 and segment 3 gets 0.
                checkBarPerc = Mathf.InverseLerp(i * Player.player.beatSegmentSize, (i + 1) * Player.player.beatSegmentSize, Player.player.beatMeter);

                beatBars[i].material.SetFloat("_CutoffPerc", checkBarPerc);

                // 1 is equal too a fully charged segment
                if (checkBarPerc >= 1f)
                {
                    beatBars[i].material.SetColor("_Color", fillColors[1]);
                }
                else
                {
                    beatBars[i].material.SetColor("_Color", fillColors[0]);
                }
            }

        }

        // This runs even while paused. It needs at least one segment, or index -1 throws.
        // SetActive is only called when the state changes.
        if(UpgradeManager.instance.CheckEquipped("Nice To Meter You") && !beatBars[beatBars.Count - 1].gameObject.activeSelf)
        {
            beatBars[beatBars.Count - 1].gameObject.SetActive(true);
        }
        else if(!UpgradeManager.instance.CheckEquipped("Nice To Meter You") && beatBars[beatBars.Count - 1].gameObject.activeSelf)
        {
            beatBars[beatBars.Count - 1].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pausing stops only the fill and color writes. The last-segment visibility check still runs.
    /// </summary>
    public void SetUpdatePause(bool inPause)
    {
        pauseUpdate = inPause;
    }
}
