/*
 * Drives one art entry's button. It caches its child labels and images, titles itself by the art's
 * type, and reports selection to its pane so the list scrolls. When the large art viewer is open,
 * selecting the button also swaps the viewer to this art. Index, pane and gallery are fixed by the
 * first Initialize call, and later calls only swap the art.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectGalleryArt : ExtendedButton {

    Text name;
    Text description;
    Image infoBackground;
    Image icon;
    GameObject attentionIcon;

    Art attachedArt;
    MenuObjectGalleryArtPane pane;
    MenuObjectGallery gallery;

    bool initialized;
    int index;

    /// <summary>
    /// Children are found by name once. Calling again only rebinds the art and refreshes the title
    /// and icon.
    /// </summary>
    public void Initialize (Art inArt, int inIndex, MenuObjectGalleryArtPane owner, MenuObjectGallery ownerGallery) {
        if (!initialized) {
            foreach (Text i in GetComponentsInChildren<Text> (true)) {
                if (i.name.Contains ("Title")) {
                    name = i;
                } else if (i.name.Contains ("Description")) {
                    description = i;
                }
            }

            foreach (Image i in GetComponentsInChildren<Image> (true)) {
                // Skipping names containing "Frame" stops a frame image (for example one named
                // with "Info" and "Frame") from being taken as the background or icon.
                if (!i.name.Contains ("Frame")) {
                    if (i.name.Contains ("Info")) {
                        infoBackground = i;
                    } else if (i.name.Contains ("Icon")) {
                        icon = i;
                    }
                }
            }

            index = inIndex;
            pane = owner;
            gallery = ownerGallery; 
            initialized = true;
        }

        attachedArt = inArt;
        UpdateObject ();
    }

    void UpdateObject () {
        // The title comes from a localization key chosen by art type, not from the art itself. An
        // unlisted type leaves the previous title in place.
        switch (attachedArt.artType) {
            case ArtType.Concept: {
                    name.text = LocalizationDictionary.Translate ("Gallery Concept").ToUpper ();
                    break;
                }
            case ArtType.Design: {
                    name.text = LocalizationDictionary.Translate ("Gallery Design").ToUpper ();
                    break;
                }
            case ArtType.Early: {
                    name.text = LocalizationDictionary.Translate ("Gallery Early").ToUpper ();
                    break;
                }
            case ArtType.Key: {
                    name.text = LocalizationDictionary.Translate ("Gallery Key").ToUpper ();
                    break;
                }
            case ArtType.Special: {
                    name.text = LocalizationDictionary.Translate ("Gallery Special").ToUpper ();
                    break;
                }
        }

        icon.sprite = attachedArt.icon;
    }

    public void OpenArt () {
        // Ignored while the viewer is already open, so a second press does not reinitialize it.
        if (!gallery.artArea.GetActive ()) {
            gallery.OpenArtArea (this);
        }
    }

    public float GetYSize () {
        // The pane uses this height to space the buttons vertically.
        return infoBackground.rectTransform.sizeDelta.y;
    }

    public override void TriggerSelected () {
        base.TriggerSelected ();
        Debug.Log (pane.name);
        // Scrolls the list first, which also updates the arrows and the viewer's arrows.
        pane.UpdateScreenPosition (index);

        if (gallery.artArea.GetActive ()) {
            gallery.artArea.UpdateArt (this);
        }
    }

    public Art GetAttachedArt () {
        return attachedArt;
    }

    public int GetIndex () {
        return index;
    }
}
