/*
 * Lists art buttons in a vertical column inside a masked container, pairs each button with an
 * entry from the art list, and scrolls the container to keep the selection in view. Initialize
 * lays the buttons out once. EnablePane and DisablePane reset the scroll. UpdateScreenPosition,
 * called by each button on selection, sets a target that Update approaches frame by frame. Access
 * depends on the saved "gameCompleted" flag: before completion a lock cover is shown and nothing
 * is selected, and after it the pane moves the "extrasSeen" save value along.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MenuObjectGalleryArtPane : MenuObjectGalleryPane {

    public List<Art> art = new List<Art> ();
    public float moveTowardsStep = 15.0f;
    public float paddingBetweenArt;

    List<MenuObjectGalleryArt> artPieces = new List<MenuObjectGalleryArt> ();
    GameObject artContainer;
    GameObject lockCover;
    GameObject icon;
    RectTransform artMask;

    int prevSelectedIndex;
    float distBetweenButtons;

    bool moveToPosition;
    Vector3 newMoveToPos;

    public override void Initialize (int index) {
        base.Initialize (index);
        // Includes inactive buttons, since the gallery can be hidden during setup.
        artPieces.AddRange (GetComponentsInChildren<MenuObjectGalleryArt> (true));

        // Only direct children are searched for the lock cover and the attention icon.
        foreach (Transform t in transform) {
            if (t.name.Contains ("LockCover")) {
                lockCover = t.gameObject;
            } else if (t.name.Contains ("Icon")) {
                icon = t.gameObject;
            }
        }

        artContainer = artPieces[0].transform.parent.gameObject;
        AlignAndPlaceArtObjects ();
        CheckIconStatus ();
    }

    /// <summary>
    /// Requires at least two buttons left after trimming, because the spacing is measured between
    /// the first two.
    /// </summary>
    void AlignAndPlaceArtObjects () {
        for (int i = 0; i < artPieces.Count; i++) {
            if (i < art.Count) { 
                artPieces[i].Initialize (art[i], i, this, gallery);
            } else {
                // Buttons beyond the art count are destroyed and removed. i-- keeps the next
                // button, which shifts into slot i, from being skipped.
                Destroy (artPieces[i].gameObject);
                artPieces.RemoveAt (i);
                i--;
            }
        }
        Vector3 lastPlacedObjectPos = Vector3.zero;
        Vector3 newPlacePos = Vector3.zero;

        // The first button keeps its editor position, and each later active button goes below the
        // previous one by its own height plus padding. For example, first at y 0, height 100,
        // padding 10 gives the second y -110 and the third y -220. An inactive button keeps its
        // position but still becomes the reference for the next.
        for (int i = 0; i < artPieces.Count; i++) {
            if (i > 0 && artPieces[i].gameObject.activeSelf) {
                newPlacePos = lastPlacedObjectPos;
                newPlacePos.y = newPlacePos.y - (artPieces[i].GetYSize () + paddingBetweenArt);
                artPieces[i].transform.localPosition = newPlacePos;
            }
            lastPlacedObjectPos = artPieces[i].transform.localPosition;
        }

        // This spacing is the scroll step used by UpdateScreenPosition.
        distBetweenButtons = Tools.QuickDist (artPieces[0].transform.localPosition, artPieces[1].transform.localPosition);
        artContainer = artPieces[0].transform.parent.gameObject;
        artMask = (RectTransform) artContainer.transform.parent;
    }

    public override void EnablePane (int siblingPos) {
        base.EnablePane (siblingPos);
        foreach (MenuObjectGalleryArt i in artPieces) {
            i.EnableButton (false);
        }
        // Reopening always starts at the top of the list.
        artContainer.transform.localPosition = Vector3.zero;
        moveToPosition = false;

        if (SaveManager.GetBool ("gameCompleted")) {
            if (icon.gameObject.activeInHierarchy) {
                icon.SetActive (false);
            }

            // Viewing the unlocked pane advances "extrasSeen" from 0 to 1 or from 2 to 3. Values 1
            // and 3 are left as they are.
            if (SaveManager.GetInt ("extrasSeen") == 0) {
                SaveManager.Set ("extrasSeen", 1);
            } else if (SaveManager.GetInt ("extrasSeen") == 2) {
                SaveManager.Set ("extrasSeen", 3);
            }

            if (lockCover != null) {
                lockCover.SetActive (false);
            }
            gallery.SetActiveObject (artPieces[0].GetMenuButton ());
        } else {
            if (lockCover != null) {
                lockCover.SetActive (true);
            }
            // A locked pane leaves nothing selected, so its buttons cannot be navigated.
            gallery.SetActiveObject (null);
        }

        
    }

    public override void DisablePane () {
        base.DisablePane ();
        foreach (MenuObjectGalleryArt i in artPieces) {
            i.DisableButton (false);
        }
        artContainer.transform.localPosition = Vector3.zero;
        moveToPosition = false;
        gallery.SetActiveObject (null);
    }

    void Update () {
        if (moveToPosition) {
            // Moves at most moveTowardsStep units per frame. Once the target is reached, the
            // movement stops and the target is cleared.
            if (artContainer.transform.localPosition != newMoveToPos) {
                artContainer.transform.localPosition = Vector3.MoveTowards (artContainer.transform.localPosition, newMoveToPos, moveTowardsStep);
            } else if (moveToPosition) {
                moveToPosition = false;
                newMoveToPos = Vector3.zero;
            }
        }
    }

    public void UpdateScreenPosition (int buttonIndex) {
        Debug.Log ("Phweep");

        if (buttonIndex == prevSelectedIndex) {
            return;
        }

        // Moving down, selecting indices 2 through Count-2 raises the container one spacing, and
        // selecting the last index raises it half a spacing. With 5 buttons and a spacing of 110,
        // going from 1 to 2 adds 110 and going from 3 to 4 adds 55.
        if (buttonIndex > prevSelectedIndex) {    
            if (buttonIndex > 1 && buttonIndex < artPieces.Count - 1) {
                // While a move is in progress, the new step is added to the pending target rather
                // than the current position, so rapid presses accumulate.
                newMoveToPos = moveToPosition ? newMoveToPos : artContainer.transform.localPosition;
                newMoveToPos.y += distBetweenButtons;
                moveToPosition = true;
            } else if (buttonIndex > 1 && buttonIndex <= artPieces.Count - 1) {
                newMoveToPos = moveToPosition ? newMoveToPos : artContainer.transform.localPosition;
                newMoveToPos.y += (distBetweenButtons * 0.5f);
                moveToPosition = true;
            }
        } else if (buttonIndex < prevSelectedIndex) {
            // Moving up, selecting index Count-2 lowers the container half a spacing, undoing the
            // half step at the end, and any other index above 0 lowers it a full spacing.
            // Selecting 0 does not move it.
            if (buttonIndex == artPieces.Count - 2) {
                Debug.Log ("Half Move");
                newMoveToPos = moveToPosition ? newMoveToPos : artContainer.transform.localPosition;
                newMoveToPos.y -= distBetweenButtons * 0.5f;
                moveToPosition = true;
            } else if (buttonIndex > 0) {
                newMoveToPos = moveToPosition ? newMoveToPos : artContainer.transform.localPosition;
                Debug.Log("Full Move");
                newMoveToPos.y -= distBetweenButtons;
                moveToPosition = true;
            }
        }

        if (buttonIndex == 0) {
            gallery.UpdateScrollArea (-1);
        } else if (buttonIndex == artPieces.Count - 1) {
            gallery.UpdateScrollArea (1);
        } else {
            gallery.UpdateScrollArea (0);
        }
        prevSelectedIndex = buttonIndex;
    }

    /// <summary>
    /// Runs once at setup. The icon shows for "extrasSeen" 0 or 1 and hides for 2 or 3, and it is
    /// left alone while the game is not completed.
    /// </summary>
    void CheckIconStatus () {
        if (SaveManager.GetBool ("gameCompleted")) {
            int status = SaveManager.GetInt ("extrasSeen");
            if (status == 0 || status == 1) {
                icon.gameObject.SetActive (true);
            } else if (status == 2 || status == 3) {
                icon.gameObject.SetActive (false);
            }
        }
    }
}
