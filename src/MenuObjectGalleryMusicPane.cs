/*
 * Shows a scrolling list of music tracks as buttons and lets the player preview one track at a
 * time, locked until the save records the game as completed. Initialize binds each child button to
 * an entry of the music list, removes surplus buttons, stacks them vertically and remembers the
 * song that was active so it can be restored later. Each selection calls UpdateScreenPosition,
 * which sets a target offset that Update slides the container toward frame by frame. PlaySong
 * toggles between a chosen track and that remembered song, and the saved "extrasSeen" value
 * decides whether the icon shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuObjectGalleryMusicPane : MenuObjectGalleryPane {

    public List<Music> music = new List<Music>();

    public float paddingBetweenMusic;

    public float moveTowardsStep = 15f;

    private List<MenuObjectGalleryMusic> musicObjects = new List<MenuObjectGalleryMusic>();
    private GameObject musicContainer;
    private GameObject lockCover;
    private GameObject icon;

    private MenuObjectGalleryMusic currentlyPlayingMusic;

    private int prevSelectedIndex = 0;
    private float distBetweenButtons;
    private bool moveToPosition = false;
    private Vector3 newMoveToPos;
    private string defaultSong;
    private bool initialized = false;

    public override void Initialize(int index) {
        // The guard stops repeated calls from adding the children to musicObjects again and from
        // overwriting the remembered default song.
        if(!initialized) {
            base.Initialize(index);
            // Inactive children are included. The next line needs at least one button, and it
            // takes the first button's parent as the container that scrolls.
            musicObjects.AddRange(GetComponentsInChildren<MenuObjectGalleryMusic>(true));
            musicContainer = musicObjects[0].transform.parent.gameObject;
            foreach(Transform child in transform) {
                if(child.name.Contains("LockCover"))
                    lockCover = child.gameObject;
                else if(child.name.Contains("Icon"))
                    icon = child.gameObject;

            }
            AlignAndPlaceMusicObjects();

            defaultSong = MusicManager.GetActiveSong();
            CheckIconStatus();
        }

    }

    //inits all music objects to show all of the music in order, destroying and removing any that don't have music attached
    private void AlignAndPlaceMusicObjects() {
        // With 3 music entries and 5 buttons, buttons 3 and 4 are destroyed.
        for(int i = 0; i < musicObjects.Count; i++) {
            if(i < music.Count) {

                musicObjects[i].Initialize(music[i], i, this, gallery);
                
            }
            else {
                Destroy(musicObjects[i].gameObject);
                musicObjects.RemoveAt(i);
                // Stepping back after RemoveAt stops the loop from skipping the button that shifts
                // into slot i.
                i--;
            }
        }

        Vector3 tempVec = Vector3.zero;
        Vector3 lastVec = Vector3.zero;
        // Each active button after the first goes below the previous button's position by its own
        // height plus padding. For example, a previous button at y=0 with height 40 and padding 10
        // puts this one at y=-50.
        for(int i = 0; i < musicObjects.Count; i++) {
            if(i > 0 && musicObjects[i].gameObject.activeSelf) {
                lastVec = tempVec;
                lastVec.y -= (musicObjects[i].GetYSize() + paddingBetweenMusic);
                musicObjects[i].transform.localPosition = lastVec;
            }
            tempVec = musicObjects[i].transform.localPosition;
            
        }
        // The gap between the first two buttons is the scroll step, so at least two music entries
        // must remain.
        distBetweenButtons = Tools.QuickDist(musicObjects[0].transform.localPosition,
                                            musicObjects[1].transform.localPosition );
    }

    public override void EnablePane(int siblingPos) {

        base.EnablePane(siblingPos);

        foreach(MenuObjectGalleryMusic mog in musicObjects)
            mog.EnableButton(false);

        // Opening the pane always starts the list at the top with no scroll in progress.
        musicContainer.transform.localPosition = Vector3.zero;
        moveToPosition = false;

        if(SaveManager.GetBool("gameCompleted")) {
            if(icon.gameObject.activeInHierarchy) {
                icon.gameObject.SetActive(false);
                
            }
            // Maps 0 to 2 and 1 to 3. CheckIconStatus shows the icon for 0 or 1 and hides it for 2
            // or 3, so opening the unlocked pane marks it as seen.
            if(SaveManager.GetInt("extrasSeen") == 0)
                SaveManager.Set("extrasSeen", 2);
            else if(SaveManager.GetInt("extrasSeen") == 1)
                SaveManager.Set("extrasSeen", 3);
            
            if(lockCover != null) {
                lockCover.SetActive(false);
            }
            // Only an unlocked pane gets a selected button.
            gallery.SetActiveObject(musicObjects[0].GetMenuButton());


        }
        else {
            
            if(lockCover != null) {
                lockCover.SetActive(true);
            }
            
            gallery.SetActiveObject(null);
        }
    }
    public override void DisablePane() {
        base.DisablePane();

        foreach(MenuObjectGalleryMusic mog in musicObjects)
            mog.DisableButton(false, false);

        musicContainer.transform.localPosition = Vector3.zero;
        moveToPosition = false;

        gallery.SetActiveObject(null);
    }

    private void Update() {
        // Moves at most moveTowardsStep units per frame until the target is reached.
        if(moveToPosition && musicContainer.transform.localPosition != newMoveToPos) {
            musicContainer.transform.localPosition = Vector3.MoveTowards(musicContainer.transform.localPosition, newMoveToPos, moveTowardsStep);
        }
        else if(moveToPosition) {
            // The target is cleared once reached, so later moves start from the container's real
            // position.
            moveToPosition = false;
            newMoveToPos = Vector3.zero;
        }
        
    }

    public void UpdateScreenPosition(int buttonIndex) {
        //Move the container towards its new position until it reaches it
        Debug.Log("Phweep");

        if(buttonIndex == prevSelectedIndex) //Don't do anything if they just chose the same index
            return;
        else if(buttonIndex > prevSelectedIndex) { //User went down
            // With 8 buttons, moving down to index 3 through 6 scrolls the list.
            if(buttonIndex > 2 && buttonIndex < musicObjects.Count -1) { //Don't shift if the top is selected or there are not enough buttons to move
                // While a slide is still running, the step is added to the pending target, so
                // quick presses each count as a full step.
                newMoveToPos = moveToPosition ? newMoveToPos : musicContainer.transform.localPosition;
                newMoveToPos.y += distBetweenButtons;
                moveToPosition = true;
            }
        }
        else if(buttonIndex < prevSelectedIndex) { //User went up
            // Moving up scrolls only for index 2 through Count-3, which is 2 through 5 with 8
            // buttons.
            if(buttonIndex > 1 && buttonIndex < musicObjects.Count -2) {
                newMoveToPos = moveToPosition ? newMoveToPos : musicContainer.transform.localPosition;
                newMoveToPos.y -= distBetweenButtons;
                moveToPosition = true;
            }
                
        }

        // Tells the gallery whether the selection is at the top (-1), the bottom (1) or between
        // them (0).
        if(buttonIndex == 0) {
            gallery.UpdateScrollArea(-1);
        }
        else if(buttonIndex == musicObjects.Count-1) {
            gallery.UpdateScrollArea(1);
        }
        else
            gallery.UpdateScrollArea(0);

        prevSelectedIndex = buttonIndex;
    }

    public void PlaySong(MenuObjectGalleryMusic inMusic) {

        if(currentlyPlayingMusic != null) {
            currentlyPlayingMusic.UpdatePlayingSprite(0); //Change the icon of the last song to not playing
        }

        // Choosing the playing track again brings back the remembered default song and leaves no
        // track marked as playing.
        if(currentlyPlayingMusic == inMusic) { //Would mean they've pressed the same song, so we gotta just start the menu song actively again
            MusicManager.Play(defaultSong, 1, false, false);
            currentlyPlayingMusic.UpdatePlayingSprite(0); //Change the icon of the last song to not playing
            currentlyPlayingMusic = null;


        }
        else {
            MusicManager.Play(inMusic.GetAttachedMusic().songFile, 0, false, false);
            inMusic.UpdatePlayingSprite(1);
            currentlyPlayingMusic = inMusic;


        }
    }

    private void CheckIconStatus() {
        if(SaveManager.GetBool("gameCompleted")) {
            // Nothing changes before the game is completed.
            int iconStatus = SaveManager.GetInt("extrasSeen");
            if(iconStatus == 0 || iconStatus == 1)
                icon.gameObject.SetActive(true);
            else if(iconStatus == 2 || iconStatus == 3)
                icon.gameObject.SetActive(false);

        }
    }
}
