/*
 * Drives one music track button. It shows the track's translated name and a swappable playing
 * indicator, and forwards play and selection to its pane. Its index and owners are fixed by the
 * first Initialize call, and later calls only rebind the track.
 */
using UnityEngine;
using UnityEngine.UI;


public class MenuObjectGalleryMusic : ExtendedButton {

    public Sprite[] playingSprite;

    Text name;
    Image infoBackground;
    Image playing;

    Music attachedMusic;

    MenuObjectGallery gallery;
    MenuObjectGalleryMusicPane pane;

    bool initialized;
    int index;


    public void Initialize (Music inMusic, int inIndex, MenuObjectGalleryMusicPane owner, MenuObjectGallery ownerGallery) {

        if (!initialized) {
            // Takes the first Text found, including inactive ones, as the label.
            name = GetComponentInChildren<Text> (true);

            foreach (Image i in GetComponentsInChildren<Image> (true)) {
                if (!i.name.Contains ("Frame")) {
                    if (i.name.Contains ("Playing")) {
                        playing = i;
                    } if (i.name.Contains ("Info")) {
                        infoBackground = i;
                    }
                }
            }

            index = inIndex;
            gallery = ownerGallery; 
            pane = owner;
            initialized = true;
        }

        attachedMusic = inMusic;
        UpdateObject ();
    }

    void UpdateObject () {  
        name.text = LocalizationDictionary.Translate (attachedMusic.name).ToUpper ();
    }

    public void PlaySong () {
        pane.PlaySong (this);
    }

    public float GetYSize () {
        return infoBackground.rectTransform.sizeDelta.y;
    }

    public void UpdatePlayingSprite (int useSprite) {
        // useSprite must be a valid index into playingSprite.
        playing.sprite = playingSprite[useSprite];
    }

    public override void TriggerSelected () {
        base.TriggerSelected ();
        // Lets the pane scroll to keep this button in view.
        pane.UpdateScreenPosition (index);
    }

    public Music GetAttachedMusic () {
        return attachedMusic;
    }
}
