/*
 * Runs the gallery screen: it owns a ring of panes, shows one at a time at a fixed sibling slot,
 * and tints the shared scroll arrows for the active pane. Initialize opens the gallery and is
 * later undone by CloseGallery, which hands focus back to the main menu. A short cooldown, counted
 * down in Update, limits how fast SelectNextPane can switch panes. While the large art viewer is
 * open, pane switching is blocked and GoBack closes the viewer instead of the gallery.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectGallery : MenuObject {

    public MenuObjectGalleryPane[] panes;
    public GameObject scrollVisual;
    public MenuObjectGalleryLargeArt artArea;

    MenuObjectGalleryPane activePane;
    Image scrollUpArrow;
    Image scrollDownArrow;

    MenuObjectMain mainMenu;

    int topSiblingPos;

    float paneChangeCooldown = 0.2f;


    public void Initialize (GameObject inMainMenu) {
         
        if (!initialized) {
            base.Initialize ();

            // Each pane's index is its array position, which SelectNextPane uses to find
            // neighbours.
            for (int i = 0; i < panes.Length; i++) {
                panes[i].Initialize (i);
            }

            // A name containing both "Up" and "Down" is taken as the up arrow.
            foreach (Image i in scrollVisual.GetComponentsInChildren<Image>(true)) {
                if (i.name.Contains ("Up")) {
                    scrollUpArrow = i;
                } else if (i.name.Contains ("Down")) {
                    scrollDownArrow = i;
                }
            }
            // Every pane is later moved to this sibling index when enabled, so the visible pane
            // always takes the first pane's slot.
            topSiblingPos = panes[0].transform.GetSiblingIndex ();
            initialized = true;
        }


        mainMenu = inMainMenu.GetComponent<MenuObjectMain> ();
        SetActiveObject (null);
        SetActiveMenuObject (this);
        gameObject.SetActive (true);
        panes[0].EnablePane (topSiblingPos);
    }

    void Update () {
        if (paneChangeCooldown > 0.0f) {
            paneChangeCooldown -= Time.deltaTime;
        }
    }

    public void SetActivePane (MenuObjectGalleryPane newActivePane) {
        activePane = newActivePane;
    }

    public MenuObjectGalleryPane GetActivePane () {
        return activePane;
    }

    /// <summary>
    /// -1 marks the top of a list (up arrow dimmed to tertiary), 1 the bottom (down arrow dimmed),
    /// 0 the middle; any other value leaves the arrows unchanged.
    /// </summary>
    public void UpdateScrollArea (int atTop = 0) {
        switch (atTop) {
            case -1: {
                    scrollUpArrow.color = activePane.paneColor.tertiaryColor;
                    scrollDownArrow.color = activePane.paneColor.outlineColor;
                    break;
                }
            case 0: {
                    scrollUpArrow.color = activePane.paneColor.outlineColor;
                    scrollDownArrow.color = activePane.paneColor.outlineColor;
                    break;
                }
            case 1: {
                    scrollUpArrow.color = activePane.paneColor.outlineColor;
                    scrollDownArrow.color = activePane.paneColor.tertiaryColor;
                    break;
                }
        }

        if (artArea.GetActive ()) {
            artArea.UpdateScrollColors (atTop, activePane.paneColor);
        }
    }

    public void GoBack () {
        if (artArea.GetActive ()) {
            artArea.CloseArtArea ();
        } else {
            CloseGallery ();
        }
    }

    public void OpenArtArea (MenuObjectGalleryArt inArt) {
        artArea.Initialize (this, inArt);
    }

    public void CloseGallery () {
        if (activePane != null) {
            activePane.DisablePane ();
        }
        SetActivePane (null);
        mainMenu.EnableAllButtons ();
        mainMenu.GetGameCompletionStatus ();
        SetActiveObject (mainMenu.GetExtrasButton ());
        gameObject.SetActive (false);
    }

    public void SelectNextPane (int dir) {
        // The cooldown is reset even when the art viewer blocks the switch.
        if (paneChangeCooldown < 0.0f) {
            paneChangeCooldown = 0.2f;

            if (!artArea.GetActive ()) {
                // Wraps around both ways. With 3 panes at index 2 and dir 1, 3 >= 3 enables pane
                // 0; at index 0 with dir -1 it enables pane 2.
                if (activePane.GetPaneIndex () + dir >= panes.Length) {
                    activePane.DisablePane ();
                    panes[0].EnablePane (topSiblingPos);
                } else if (activePane.GetPaneIndex () + dir < 0) {
                    activePane.DisablePane ();
                    panes[panes.Length - 1].EnablePane (topSiblingPos);
                } else {
                    activePane.DisablePane ();
                    // Relies on DisablePane leaving activePane unchanged, so the index read here
                    // is still the old pane's.
                    panes[activePane.GetPaneIndex () + dir].EnablePane (topSiblingPos);
                }
            }
        }
    }
}
