/*
 * Shows one art piece at full size over the gallery, opened and closed through an Animator "Open"
 * flag. It swaps the image as the selection changes and plays a move animation in the direction
 * the index changed. Its active flag, read by the gallery and the art buttons, stays true from
 * Initialize until FinishedClose, not until CloseArtArea.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectGalleryLargeArt : MonoBehaviour {

    Animator anim;

    Image artArea;
    Image scrollUp;
    Image scrollDown;

    MenuObjectGallery gallery;

    int currentIndex;
    bool initiailized;
    bool active;

    public void Initialize (MenuObjectGallery galleryObject, MenuObjectGalleryArt inArt) {
        if (!initiailized) {
            // Checks run in order, so a name containing "Up" wins over "Down" or "LargeArt".
            foreach (Image i in GetComponentsInChildren<Image> (true)) {
                if (i.name.Contains ("Up")) {
                    scrollUp = i;
                } else if (i.name.Contains ("Down")) {
                    scrollDown = i;
                } else if (i.name.Contains ("LargeArt")) {
                    artArea = i;
                }
            }

            anim = GetComponent<Animator> ();
            initiailized = true;
        }
        active = true;
        // The index is set before UpdateArt, so opening plays no move animation.
        currentIndex = inArt.GetIndex ();
        UpdateArt (inArt);
        
        UpdateScrollColors (-1, galleryObject.GetActivePane ().paneColor);
        gameObject.SetActive (true);
        anim.SetBool ("Open", true);
    }

    public void UpdateArt (MenuObjectGalleryArt inArt) {
        artArea.sprite = inArt.GetAttachedArt ().fullImage;
        // The image is resized to the sprite's own pixel size each time.
        artArea.SetNativeSize ();
        
        if (currentIndex != inArt.GetIndex ()) {
            // A higher index, meaning further down the list, triggers "MoveDown" and a lower index
            // triggers "MoveUp". An equal index triggers neither.
            if (currentIndex < inArt.GetIndex ()) {
                anim.SetTrigger ("MoveDown");
            } else {
                anim.SetTrigger ("MoveUp");
            }
            currentIndex = inArt.GetIndex ();
        }
    }

    public void CloseArtArea () {
        // Only starts the close animation. The viewer stays active and keeps taking GoBack and
        // selection updates until FinishedClose runs.
        anim.SetBool ("Open", false);
    }

    public void FinishedClose () {
        active = false;
        gameObject.SetActive (false);
    }

    /// <summary>
    /// Uses the same -1, 0, 1 convention as MenuObjectGallery.UpdateScrollArea.
    /// </summary>
    public void UpdateScrollColors (int atTop, MenuColors useColor) {
        switch (atTop) {
            case -1: {
                    scrollUp.color = useColor.tertiaryColor;
                    scrollDown.color = useColor.outlineColor;
                    break;
                }
            case 0: {
                    scrollUp.color = useColor.outlineColor;
                    scrollDown.color = useColor.outlineColor;
                    break;
                }
            case 1: {
                    scrollUp.color = useColor.outlineColor;
                    scrollDown.color = useColor.tertiaryColor;
                    break;
                }
        }
    }

    public bool GetActive () {
        return active;
    }
}
