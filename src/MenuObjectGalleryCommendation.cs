/*
 * Displays one achievement row that is not selectable. The row's look follows three cases:
 * unlocked, locked but visible, and locked and hidden. Child texts and images are found by name on
 * the first Initialize, and UpdateObject recolors and retexts the row from the attached
 * achievement each time it runs. The two MenuColors sets supply the blue scheme for visible rows
 * and the red scheme for hidden ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectGalleryCommendation : MonoBehaviour {

    public MenuColors lockedRed;
    public MenuColors unlockedBlue;

    Text name;
    Text description;
    Image icon;
    Image iconFrame;
    Image infoFrame;
    Image infoBackground;

    GameObject attentionIcon;
    Achievement attachedAchievement;

    bool initialized;

    public void Initialize (Achievement inAchievement) {
        if (!initialized) {
            foreach (Text i in GetComponentsInChildren<Text> (true)) {
                if (i.name.Contains ("Title")) {
                    name = i;
                } else if (i.name.Contains ("Description")) {
                    description = i;
                }
            }

            foreach (Image i in GetComponentsInChildren<Image> (true)) {
                if (!i.name.Contains ("Frame")) {
                    if (i.name.Contains ("Icon")) {
                        icon = i;

                        // GetComponentsInChildren includes the object itself first, so [1] is the
                        // first Image under the icon. The icon object must have at least one child
                        // Image.
                        iconFrame = i.GetComponentsInChildren<Image>(true)[1];
                    } else if (i.name.Contains ("Info")) {
                        infoBackground = i;
                        infoFrame = i.GetComponentsInChildren<Image> (true) [1];
                    }
                }
            }

            initialized = true;
        }
        attachedAchievement = inAchievement;
        UpdateObject ();

    }

    public void UpdateObject () {
        // Font swaps are checked on every refresh so the row matches the current language.
        LocalizationDictionary.CheckFontSwap (name);
        LocalizationDictionary.CheckFontSwap (description);


        // Equivalent to unlocked or not hidden. Only locked hidden achievements reach the else
        // branch.
        if (attachedAchievement.GetUnlocked() || !attachedAchievement.GetUnlocked () && !attachedAchievement.hidden) {
            name.text = LocalizationDictionary.Translate (attachedAchievement.name).ToUpper ();
            description.text = LocalizationDictionary.Translate (attachedAchievement.description);
            icon.sprite = attachedAchievement.icon;

            if (attachedAchievement.GetUnlocked ()) {
                infoBackground.color = unlockedBlue.tertiaryColor;
                name.color = unlockedBlue.outlineColor;
                description.color = unlockedBlue.outlineColor;
                infoFrame.color = unlockedBlue.outlineColor;
                iconFrame.color = unlockedBlue.outlineColor;
                icon.color = Color.white;
            } else {
                // Locked but visible rows show their real text in the dimmer tertiary color with a
                // grey icon.
                name.color = unlockedBlue.tertiaryColor;
                description.color = unlockedBlue.tertiaryColor;
                infoFrame.color = unlockedBlue.tertiaryColor;
                iconFrame.color = unlockedBlue.tertiaryColor;
                infoBackground.color = unlockedBlue.backgroundColor;
                icon.color = Color.grey;
            }
        } else if (attachedAchievement.hidden) {
            // A hidden row does not set the icon sprite, so it keeps whatever sprite it already
            // had.
            name.text = LocalizationDictionary.Translate ("Classified: Top Secret").ToUpper ();
            description.text = LocalizationDictionary.Translate ("Access Denied").ToUpper ();
            name.color = lockedRed.outlineColor;
            description.color = lockedRed.outlineColor;
            infoBackground.color = lockedRed.backgroundColor;
            infoFrame.color = lockedRed.outlineColor;
            iconFrame.color = lockedRed.outlineColor;
            icon.color = Color.white;
        }
    }

    public float GetYSize () {
        return infoBackground.rectTransform.sizeDelta.y;
    }

    public Achievement GetAttachedAchievement () {
        return attachedAchievement;
    }
}
