/*
 * Lays out the options screen's scrolling tutorial list and moves it as the selection changes. On
 * first use, Initialize pairs the child entries with the tutorial screen's list and stacks them
 * vertically; each call then selects the first entry. When an entry is selected it calls
 * UpdateScreenPosition, which sets a target for the shared container, and Update eases the
 * container toward it. Arrow colors mark the first and last entries.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuObjectOptionsTutorials : MonoBehaviour {
    List<MenuObjectOptionsTutorial> tutObjects = new List<MenuObjectOptionsTutorial>();
    public GameObject pageUpDownMarkers;
    public float paddingBetweenTuts;
    GameObject tutorialsContainer;
    public float moveTowardsStep = 15;
    int prevSelectedIndex;
    float distBetweenButtons;

    //Page arrows
    bool moveToPosition;
    Vector3 newMoveToPos;
    Image upArrow, downArrow;
    MenuColors menuColor;
    bool initialized;

    public void Initialize() {
        if (!initialized) {
            tutObjects.AddRange(GetComponentsInChildren<MenuObjectOptionsTutorial>(true));
            // All entries share this parent, and it is the object that scrolls.
            tutorialsContainer = tutObjects[0].transform.parent.gameObject;
            AlignAndPlaceTutorialObjects();
            foreach (Image i in pageUpDownMarkers.GetComponentsInChildren<Image>(true)) {
                if (i.name.Contains("Up")) {
                    upArrow = i;
                } else if (i.name.Contains("Down")) {
                    downArrow = i;
                }
            }


            menuColor = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue);
            initialized = true;
        }
        MenuInput.instance.SetCurrentSelectedObject(tutObjects[0].GetMenuButton());
        gameObject.SetActive(true);
    }

    void AlignAndPlaceTutorialObjects() {
        List<MenuObjectTutorial.TutorialInfo> tutList = MenuController.instance.GetTutorialScreen().tutorialScreens;
        // Entries beyond the tutorial count are destroyed. The i-- stops the entry that shifts
        // into slot i from being skipped.
        for (int i = 0; i < tutObjects.Count; i++) {
            if (i < tutList.Count) {
                tutObjects[i].Initialize(tutList[i], i, this);
            } else {
                Destroy(tutObjects[i].gameObject);
                tutObjects.RemoveAt(i);
                i--;
            }
        }
        Vector3 prevPos = Vector3.zero,
        newPos = Vector3.zero;
        // Each active entry after the first sits below the previous one by its own height plus
        // padding: previous at y 0, height 80 and padding 10 give y -90. Inactive entries keep
        // their position but still serve as the reference for the next one.
        for (int i = 0; i < tutObjects.Count; i++) {
            if (i > 0) {
                if (tutObjects[i].gameObject.activeSelf) {
                    newPos = prevPos;
                    newPos.y -= tutObjects[i].GetYSize() + paddingBetweenTuts;
                    tutObjects[i].transform.localPosition = newPos;
                }
            }
            prevPos = tutObjects[i].transform.localPosition;
        }
        // Scroll step used by UpdateScreenPosition, taken from the gap between the first two
        // entries.
        distBetweenButtons = Tools.QuickDist(tutObjects[0].transform.localPosition, tutObjects[1].transform.localPosition);
    }

    void Update() {
        if (moveToPosition) {
            if (tutorialsContainer.transform.localPosition != newMoveToPos) {
                // Moves at most moveTowardsStep units per frame until the target is reached.
                tutorialsContainer.transform.localPosition = Vector3.MoveTowards(tutorialsContainer.transform.localPosition, newMoveToPos, moveTowardsStep);
                
            } else {
                moveToPosition = false;
                newMoveToPos = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Scrolls one step only inside a middle band. With 8 entries, moving down onto index 3, 4 or 5
    /// raises the container, and moving up onto 2, 3 or 4 lowers it. During a move, the step is
    /// added to the current target, so fast input keeps every step.
    /// </summary>
    public void UpdateScreenPosition(int buttonIndex) {
        if (buttonIndex == prevSelectedIndex)
            return;
        if (buttonIndex > prevSelectedIndex) {
            if (buttonIndex > 2 && buttonIndex < tutObjects.Count - 2) {
                newMoveToPos = moveToPosition ? newMoveToPos : tutorialsContainer.transform.localPosition;
                newMoveToPos.y += distBetweenButtons;
                moveToPosition = true;
            }
        } else if (buttonIndex < prevSelectedIndex) {
            if (buttonIndex > 1 && buttonIndex < tutObjects.Count - 3) {
                newMoveToPos = moveToPosition ? newMoveToPos : tutorialsContainer.transform.localPosition;
                newMoveToPos.y -= distBetweenButtons;
                moveToPosition = true;
            }
        }
        if (buttonIndex == 0) {
            UpdateScrollArea(-1);
        } else if (buttonIndex == tutObjects.Count - 1) {
            UpdateScrollArea(1);
        } else {
            UpdateScrollArea();
        }
        prevSelectedIndex = buttonIndex;
    }

    /// <summary>
    /// The container reset is guarded because the container is only known after Initialize.
    /// </summary>
    public void CloseTutorialArea() {
        gameObject.SetActive(false);
        if (initialized) {
            tutorialsContainer.transform.localPosition = Vector3.zero;
            moveToPosition = false;
        }
    }

    public void EnableAllButtons(bool enable) {
        foreach (MenuObjectOptionsTutorial tut in tutObjects) {
            tut.GetMenuButton().interactable = enable;
        }
    }

    /// <summary>
    /// A value of -1 marks the first entry by giving the up arrow tertiaryColor, 1 gives
    /// tertiaryColor to the down arrow for the last entry, and 0 sets both to outlineColor.
    /// </summary>
    public void UpdateScrollArea(int atTop = 0) {
        switch (atTop) {
            case -1:
                upArrow.color = menuColor.tertiaryColor;
                downArrow.color = menuColor.outlineColor;
                break;
            case 0:
                upArrow.color = menuColor.outlineColor;
                downArrow.color = menuColor.outlineColor;
                break;
            case 1:
                upArrow.color = menuColor.outlineColor;
                downArrow.color = menuColor.tertiaryColor;
                break;
        }
    }
}
