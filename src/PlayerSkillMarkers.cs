/*
Script Details: This will handle some animation calls for the skill markers only,
these will be updating on a update loop


Used by: PlayerHUDHandler
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives a list of skill marker entries. Start initializes each one. Every frame, each marker
/// refreshes its animator, and the third marker's activation threshold follows whether the named
/// upgrade is equipped.
/// </summary>
public class PlayerSkillMarkers : MonoBehaviour
{
    // Main markers that will be used in code
    public List<Marker> markers = new List<Marker>();

    // Start is called before the first frame update
    void Start()
    {
        for(int i = 0; i < markers.Count; i++)
        {
            // Initialize must run before UpdateMarker, since it fills in the image and animator
            // references that UpdateMarker uses.
            markers[i].Initialize();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Player.player != null && Player.player.CheckActState(Player.ActionState.Attacking))
        {
   
        }

        for (int i = 0; i < markers.Count; i++)
        {
            markers[i].UpdateMarker();
        }

        if (UpgradeManager.instance != null)
        {
            // Indexes the third marker directly, so the list needs at least three entries. The
            // upgrade lowers its threshold from 3 to 2 beat segments, and the inequality checks
            // keep the value from being rewritten every frame.
            if (UpgradeManager.instance.CheckEquipped("Energy Efficent") && markers[2].beatToActivate != 2)
            {
                markers[2].beatToActivate = 2;
            }
            else if (!UpgradeManager.instance.CheckEquipped("Energy Efficent") && markers[2].beatToActivate != 3)
            {
                markers[2].beatToActivate = 3;
            }
        }
       
    }

    // Illagel stuff
    #region illgel stuff

    Marker GetMarkerFromName(string markerName)
    {
        // Scans the whole list without stopping, so when several names contain the text, the last
        // match wins; returns null when nothing matches.
        Marker checkMarker = null;
        for(int i = 0; i < markers.Count; i++)
        {
            if (markers[i].markerName.Contains(markerName))
            {
                // we got the one we wanted
                checkMarker = markers[i];
            }
        }
        return checkMarker;
    }

    #endregion

    /// <summary>
    /// Serializable so that each entry's public fields can be edited in the inspector as list
    /// items.
    /// </summary>
    [System.Serializable]
    public class Marker
    {
        
        public string markerName;
        public GameObject markerObject;
        public string watchAttack = "";

        public int beatToActivate;

        public bool watchHeal;
        public float fillAlpha;
        public float overlayAlpha;

        private bool readyToUse;
        private bool activating;

        private Image marker;
        private Image fill;
        private Image overlay;
        private Animator anim;

        private Color markerColor;
        private Color overlayColor;

        public void Initialize()
        {
            Image[] images = markerObject.GetComponentsInChildren<Image>();

            foreach(Image image in images)
            {
                if (image.name.Contains("Fill"))
                {
                    fill = image;
                }
                else if (image.name.Contains("Overlay"))
                {
                    overlay = image;
                }
            }
            overlay = markerObject.GetComponentInChildren<Image>();
            // markerName is replaced with the marker object's name, which is the text
            // GetMarkerFromName matches against.
            markerName = markerObject.name;

            anim = markerObject.GetComponent<Animator>();

            markerObject.transform.localPosition = new Vector2(markerObject.transform.localPosition.x, 0);
        }

        // animation wise
        public void UpdateMarker()
        {
            if (Player.player != null)
            {
                // update the activation if our skill has started
                if (watchHeal)
                {
                    // look at the heal timer
                    if (Player.player.GetBeatHealTimer() > 0)
                    {
                        // While the heal timer is positive the marker counts as activating; this
                        // clears once the timer is zero or below.
                        activating = true;
                    }
                    else if(Player.player.GetBeatHealTimer() <= 0 && activating)
                    {
                        activating = false;
                    }
                }

                // update the activation status

                if (Player.player.beatMeter / Player.player.beatSegmentSize >= beatToActivate)
                {
                    // Ready when the meter holds at least beatToActivate full segments; for
                    // example, a beatMeter of 75 with a segment size of 25 gives 3, which meets a
                    // threshold of 3 but not 4.
                    readyToUse = true;
                }
                else
                {
                    readyToUse = false;
                }


                // Pushes both flags to the animator every frame; with no player, nothing is set
                // and the previous values remain.
                anim.SetBool("ready", readyToUse);
                anim.SetBool("activating", activating);
            }
        }
    }
}
