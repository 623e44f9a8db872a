/*
 * Base for gallery panes, holding the pane's colors, scroll speed, gallery link and ring index.
 * EnablePane makes the pane active, moves it into the shared sibling slot and resets the arrows to
 * the top state.
 */
using UnityEngine;

public class MenuObjectGalleryPane : MonoBehaviour {

    public MenuColors paneColor;
    public float scrollSpeed;

    protected MenuObjectGallery gallery;
    protected int paneIndex;

    public virtual void Initialize (int index) {
        // Searches from the root object, inactive objects included, for the gallery.
        gallery = transform.root.GetComponentInChildren<MenuObjectGallery> (true);
        paneIndex = index;
    }

    public virtual void EnablePane (int siblingPos) {
        gallery.SetActivePane (this);
        transform.SetSiblingIndex (siblingPos);
        gallery.UpdateScrollArea (-1);
    }

    public virtual void DisablePane () {
    }

    public int GetPaneIndex () {
        return paneIndex;
    }
}
