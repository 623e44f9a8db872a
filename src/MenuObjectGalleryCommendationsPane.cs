/*
 * Shows every achievement as a stacked column of rows and scrolls the column with the up and down
 * input while this pane is the gallery's active pane. The rows are not buttons, so the pane clears
 * the selection and scrolls by moving the container directly. Rows are refreshed on every enable
 * so unlock changes appear, and the scroll is reset on disable.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuObjectGalleryCommendationsPane : MenuObjectGalleryPane {

    public float paddingBetweenCommendations;
    public float maxScrollYPos; 

    List<MenuObjectGalleryCommendation> commendations = new List<MenuObjectGalleryCommendation> ();

    GameObject commendationsContainer;
    RectTransform commendationsMask;

    public override void Initialize (int index) {
        base.Initialize (index);
        // Inactive rows are collected too, as in the art pane, since the gallery opens hidden.
        commendations.AddRange (GetComponentsInChildren<MenuObjectGalleryCommendation> (true));
        AlignAndPlaceCommendations ();
    }

    /// <summary>
    /// One row per achievement, in the achievement manager's order. Surplus rows are destroyed, and
    /// at least one row must remain. Stacking works as in the art pane: each active row goes below
    /// the previous one by its height plus padding.
    /// </summary>
    void AlignAndPlaceCommendations () {
        Achievement[] achevements = AchievementsManager.instance.GetAllAchievements ();
        for (int i = 0; i < commendations.Count; i++) {
            if (i < achevements.Length) {
                commendations[i].Initialize (achevements[i]);
            } else {
                Destroy (commendations[i].gameObject);
                commendations.RemoveAt (i);
                i--;
            }
        }

        Vector3 lastPlacedObjectPos = Vector3.zero, newPlacePos = Vector3.zero;
        for (int i = 0; i < commendations.Count; i++) {
            if (i > 0 && commendations[i].gameObject.activeSelf) {

                newPlacePos = lastPlacedObjectPos;
                newPlacePos.y = newPlacePos.y - (commendations[i].GetYSize () + paddingBetweenCommendations);
                commendations[i].transform.localPosition = newPlacePos;
            }
            lastPlacedObjectPos = commendations[i].transform.localPosition;
        }

        commendationsContainer = commendations[0].transform.parent.gameObject;
        commendationsMask = (RectTransform) commendationsContainer.transform.parent;
    }

    void Update () {
        
        // Only the active pane reads input, because all panes share the same input.
        if (gallery.GetActivePane () == this) {
            // Up lowers the container's y and Down raises it, limited by CheckConstrains.
            if (InputParser.Up (1, false) && CheckConstrains (true)) {
                Vector2 dir = commendationsContainer.transform.localPosition;
                dir.y -= scrollSpeed;
                commendationsContainer.transform.localPosition = dir;
            } else if (InputParser.Down (1, false) && CheckConstrains (false)) {
                Vector2 dir = commendationsContainer.transform.localPosition;
                dir.y += scrollSpeed;
                commendationsContainer.transform.localPosition = dir;
            }
        }
    }

    public override void EnablePane (int siblingPos) {
        base.EnablePane (siblingPos);
        gallery.SetActiveObject (null);
        foreach (MenuObjectGalleryCommendation i in commendations) {
            i.UpdateObject ();
        }
    }

    public override void DisablePane () {
        base.DisablePane ();
        commendationsContainer.transform.localPosition = Vector3.zero;
    }
     
    /// <summary>
    /// The bound is tested before the step, so the container can go one step past it. With y 0 and
    /// a scrollSpeed of 10, Up passes the check and moves to -10, and the next Up finds -10 &lt; 0,
    /// returns false and marks the top. Each call also sets the gallery arrows.
    /// </summary>
    bool CheckConstrains (bool upper) {
        if (upper) {
            if (commendationsContainer.transform.localPosition.y < 0.0f) {
                gallery.UpdateScrollArea (-1);
                return false;
            }
        } else {
            if (commendationsContainer.transform.localPosition.y > maxScrollYPos) {
                gallery.UpdateScrollArea (1);
                return false;
            }
        }
        gallery.UpdateScrollArea (0);
        return true;
    }
     
}
