/*
 * Shows one tutorial at a time. OpenTutorial spawns the chosen prefab under the masked child area
 * and plays the open animation. ChangeActiveImage and ProceedOrDismiss page through its screens,
 * DismissTutorial starts the close animation, and TutorialClosed tears it all down. TutorialOpened
 * must run before any close is accepted, since clearing waitForOpen both starts the countdown in
 * Update and satisfies DismissTutorial. A non-null optionsMenuButton marks the options path, which
 * keeps Dismiss visible, allows closing from any screen and returns focus to that button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectTutorial : MenuObject
{
    [System.Serializable]
    public class TutorialInfo
    {
        public string id;
        public string name;
        public GameObject prefabToSpawn;
    }

    public List<TutorialInfo> tutorialScreens = new List<TutorialInfo>();
    public Vector2[] screenAnimPos;

    private TutorialInfo currentTutorial;
    private int currentTutorialStep = 0;
    private MenuObjectTutorialMotionButton motionButton;
    private GameObject tutorialSpawnArea;
    private MenuObjectTutorialObject activeTutorialObject;
    private Selectable optionsMenuButton;
    /// <summary>
    /// Seconds that must pass after TutorialOpened before DismissTutorial may close; TutorialClosed
    /// puts it back to 1 for the next opening.
    /// </summary>
    private float minWaitTime = 1;
    private bool waitForOpen = true;

    public void Initialize()
    {
        base.Initialize();
        motionButton = GetComponentInChildren<MenuObjectTutorialMotionButton>(true);
        tutorialSpawnArea = GetComponentInChildren<Mask>(true).gameObject;
        initialized = true;
    }


    private void Update()
    {
        // Unscaled time keeps the countdown running while the game's time scale is zero.
        if (minWaitTime > 0 && !waitForOpen)
        {
            minWaitTime -= Time.unscaledDeltaTime;
        }
    }


    public void OpenTutorial(TutorialInfo inInfo, bool fromOptions = false)
    {
        if (!initialized)
        {
            Initialize();
        }
        if (fromOptions)
        {
            // The remembered button gets focus back in TutorialClosed, and its being non-null is
            // what the other methods test to recognise the options path.
            optionsMenuButton = MenuInput.instance.GetCurrentSelectedObject();
            FindControlsByName("Dismiss").gameObject.SetActive(true);
            FindControlsByName("Dismiss").ChangeControlSprite(0, 1);
        }
        else
        {
            FindControlsByName("Dismiss").gameObject.SetActive(false);
            FindControlsByName("Dismiss").ChangeControlSprite(0, 0);
        }
        gameObject.SetActive(true);
        MenuInput.SetInputStatus(true);
        currentTutorial = inInfo;
        currentTutorialStep = 0;
        activeTutorialObject = Instantiate(currentTutorial.prefabToSpawn, tutorialSpawnArea.transform).GetComponent<MenuObjectTutorialObject>();
        // With a single screen there is nothing to page through, so the arrows are hidden and
        // Dismiss is shown at once.
        if (activeTutorialObject.GetNumScreens() > 1)
        {
            motionButton.gameObject.SetActive(true);
        }
        else
        {
            motionButton.gameObject.SetActive(false);
            FindControlsByName("Dismiss").gameObject.SetActive(true);
            FindControlsByName("Dismiss").ChangeControlSprite(0, 1);
        }
        anim.SetTrigger("Open");
        if (effectTrigger != null)
        {
            effectTrigger.PlayEffect("Open");
        }
    }


    public void TutorialOpened()
    {
        waitForOpen = false;
        if (motionButton != null)
        {
            SetActiveObject(motionButton.GetMenuButton());
        }
    }


    /// <summary>
    /// Compares against id, not name; returns the first match, or null when no entry has that id.
    /// </summary>
    public TutorialInfo FindTutorialByName(string name)
    {
        for (int i = 0; i < tutorialScreens.Count; i++)
        {
            if (tutorialScreens[i].id == name)
            {
                return tutorialScreens[i];
            }
        }

        return null;
    }


    public void ChangeActiveImage(bool forward)
    {
        // Stepping past either end returns early, so no effect, bounce, marker change or move
        // happens at the bounds.
        if (forward)
        {
            if (currentTutorialStep + 1 < activeTutorialObject.GetNumScreens())
            {
                currentTutorialStep++;
            }
            else return;
        }
        else
        {
            if (currentTutorialStep - 1 >= 0)
            {
                currentTutorialStep--;
            }
            else return;
        }
        if (effectTrigger != null)
        {
            effectTrigger.PlayEffect("Change Image");
        }
        motionButton.PlayBounce(forward);
        // Marker state is 2 on the last screen, 0 on the first and 1 in between; PlayBounce above
        // repaints the old state, then SetMarkerUpdate repaints only if the state changed.
        if (currentTutorialStep + 1 == activeTutorialObject.GetNumScreens())
        {
            motionButton.SetMarkerUpdate(2);
            FindControlsByName("Dismiss").gameObject.SetActive(true);
        }
        else if (currentTutorialStep == 0 && activeTutorialObject.GetNumScreens() > 1)
        {
            motionButton.SetMarkerUpdate(0);
            FindControlsByName("Dismiss").gameObject.SetActive(false);
        }
        else if (activeTutorialObject.GetNumScreens() > 1)
        {
            motionButton.SetMarkerUpdate(1);
            FindControlsByName("Dismiss").gameObject.SetActive(false);
        }
        // Options-path tutorials keep Dismiss visible on every screen, overriding the hides above.
        if (optionsMenuButton != null)
        {
            FindControlsByName("Dismiss").gameObject.SetActive(true);
        }
        // Slides the whole strip left by the current screen's x so that screen sits at the origin;
        // with 400-wide screens and 200 spacing, step 2 sits at x 1000, so the strip moves to
        // -1000.
        activeTutorialObject.transform.localPosition = new Vector3(-activeTutorialObject.GetPosAtIndex(currentTutorialStep).x, 0, 0);
    }


    public void ProceedOrDismiss()
    {
        if (currentTutorialStep + 1 < activeTutorialObject.GetNumScreens())
        {
            ChangeActiveImage(true);
        }
        else
        {
            DismissTutorial();
        }
    }


    public void DismissTutorial()
    {
        // Closing is refused unless the last screen is showing or the tutorial came from options,
        // and also until TutorialOpened has run and minWaitTime has reached zero.
        if (currentTutorialStep == activeTutorialObject.GetNumScreens() - 1 || optionsMenuButton != null)
        {
            if (minWaitTime <= 0 && !waitForOpen)
            {
                anim.SetTrigger("Close");
                if (effectTrigger != null)
                {
                    effectTrigger.PlayEffect("Close");
                }
            }
        }
    }


    public void TutorialClosed()
    {
        minWaitTime = 1;
        MenuObjectTutorialObject[] tutorialObjects = GetComponentsInChildren<MenuObjectTutorialObject>();
        for (int i = 0; i < tutorialObjects.Length; i++)
        {
            if (tutorialObjects[i] != null && tutorialObjects[i].gameObject != null)
            {
                Destroy(tutorialObjects[i].gameObject);
            }
        }
        Destroy(activeTutorialObject.gameObject);
        activeTutorialObject = null;
        currentTutorialStep = 0;
        // On the options path the options buttons are re-enabled and the remembered one is
        // reselected; otherwise a true flag is saved under "tutorial " plus the id and menu input
        // is cleared.
        if (optionsMenuButton != null)
        {
            optionsMenuButton.GetComponentInParent<MenuObjectOptionsTutorials>().EnableAllButtons(true);
            MenuInput.instance.SetCurrentSelectedObject(optionsMenuButton, true, false);
            optionsMenuButton = null;
        }
        else
        {
            SaveManager.Set("tutorial " + currentTutorial.id, true);
            MenuInput.instance.ClearMenuInput(true);
        }
        motionButton.ResetMarkers();
        currentTutorial = null;
        FindControlsByName("Dismiss").gameObject.SetActive(false);
        gameObject.SetActive(false);
        // Re-arms the open guard so the next tutorial cannot be dismissed before its own
        // TutorialOpened call.
        waitForOpen = true;
    }
}
