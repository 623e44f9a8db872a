/*
 * One entry in the options tutorial list. It shows its tutorial's translated, upper-cased name and
 * tells its owner its index when selected, so the list can scroll. On opening, it hands the
 * tutorial to the tutorial screen and disables the list's buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectOptionsTutorial : ExtendedButton {
    Text name;
    Image objectBackground;
    MenuObjectTutorial.TutorialInfo attachedTutorial;
    MenuObjectOptionsTutorials owner;
    int index;
    
    bool initialized;

    /// <summary>
    /// The first call fixes the index and owner; later calls only swap the tutorial and update the
    /// label.
    /// </summary>
    public void Initialize(MenuObjectTutorial.TutorialInfo inTut, int inIndex, MenuObjectOptionsTutorials inOwner) {
        if (!initialized) {
            name = GetComponentInChildren<Text>(true);
            objectBackground = GetComponent<Image>();
            index = inIndex;
            owner = inOwner;
            initialized = true;
        }
        attachedTutorial = inTut;
        UpdateObject();
    }

  
    void UpdateObject() {
        name.text = LocalizationDictionary.Translate(attachedTutorial.name).ToUpper();
    }

    public float GetYSize() {
        return objectBackground.rectTransform.sizeDelta.y;
    }

    public override void TriggerSelected() {
        base.TriggerSelected();
        owner.UpdateScreenPosition(index);
    }

    public void OpenTutorial() {
        MenuInput.instance.SetActiveMenuObject(null);
        MenuController.instance.GetTutorialScreen().OpenTutorial(attachedTutorial, true);
        owner.EnableAllButtons(false);
    }
}
