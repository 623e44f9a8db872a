/*
 * Shows the interaction menu for an NPC: a name header and a vertical stack of talk, give item,
 * build case and exit buttons. Initialize finds the buttons once, then writes the NPC name, sets
 * the labels, chooses and lays out the visible buttons and selects one. Each Trigger method hands
 * the choice to the owning NPC. It then closes the menu through CleanAndStore, which destroys this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NPCSpeechOptions : MenuObject
{
    [SerializeField]
    public LocalizedText nameOfInterest;
    private NPC owner;
    private NPCSpeechBubble fromBubble;
    private List<Button> activeButtons = new List<Button>();
    private Button talk;
    private Button showItem;
    private Button buildCase;
    private Button exit;

    public void Initialize(NPC newOwner, NPCSpeechBubble bubble, NPC.InteractOptions buttonSelection)
    {
        if (!initialized)
        {
            nameOfInterest.Initialize();
            BuildButtonArea();

            initialized = true;
        }

        owner = newOwner;
        fromBubble = bubble;
        gameObject.SetActive(true);
        // owner must be non-null here; the header shows NPC.NPCName.
        nameOfInterest.Write(owner.NPCName);
        UpdateButtonText(buttonSelection.altInteractionNames);
        UpdateButtonSelection(buttonSelection);

        MenuInput.SetInputStatus(true);

        // Focus goes to the first listed button if it can be pressed, otherwise the second; this
        // relies on at least two buttons having been added.
        if (activeButtons[0].interactable)
        {
            MenuInput.instance.SetCurrentSelectedObject(activeButtons[0]);
        }
        else
        {
            MenuInput.instance.SetCurrentSelectedObject(activeButtons[1]);
        }
    }

    public void BuildButtonArea()
    {
        // Look for our buttons
        Button[] myButtons = GetComponentsInChildren<Button>(true);

        for (int i = 0; i < myButtons.Length; i++)
        {
            // Matched by name in this order; the show-item button is the one whose name contains
            // Connect.
            if (myButtons[i].name.Contains("Talk"))
            {
                talk = myButtons[i];
            }
            else if (myButtons[i].name.Contains("Connect"))
            {
                showItem = myButtons[i];
            }
            else if (myButtons[i].name.Contains("Case"))
            {
                buildCase = myButtons[i];
            }
            else if (myButtons[i].name.Contains("Exit"))
            {
                exit = myButtons[i];
            }
        }
    }

    public void UpdateButtonText(bool altNames)
    {
        // Only the talk and show-item labels change: Examine and Compare replace Talk and Give
        // Item.
        if (altNames)
        {
            talk.GetComponentInChildren<LocalizedText>().Write("Examine");
            showItem.GetComponentInChildren<LocalizedText>().Write("Compare");
        }
        else
        {
            talk.GetComponentInChildren<LocalizedText>().Write("Talk");
            showItem.GetComponentInChildren<LocalizedText>().Write("Give Item");
        }
    }

    public void UpdateButtonSelection(NPC.InteractOptions buttonOptions)
    {
        Vector3 originalPos = talk.transform.localPosition;
        Vector3 startPos = originalPos;

        // Each option is enabled (listed and interactable), visible only (listed but disabled) or
        // absent; absent buttons are neither added nor positioned here.
        if (buttonOptions.talk)
        {
            activeButtons.Add(talk);
            talk.interactable = true;
        }
        else if (buttonOptions.talkVisible)
        {
            activeButtons.Add(talk);
            talk.interactable = false;
        }

        if (buttonOptions.showItem)
        {
            activeButtons.Add(showItem);
            showItem.interactable = true;
        }
        else if (buttonOptions.showItemVisible)
        {
            activeButtons.Add(showItem);
            showItem.interactable = false;
        }

        if (buttonOptions.buildCase)
        {
            bool existingCase = false;

            // The case button is interactable only if at least one boss profile case is ready to
            // hand in; otherwise it is still listed but disabled.
            foreach (string caseName in InvestigationManager.instance.GetNamesOfType(InvestigationType.bossProfile))
            {
                if (InvestigationManager.instance.GetCaseReadyToHandIn(caseName))
                {
                    existingCase = true;
                }
            }

            if (existingCase)
            {
                activeButtons.Add(buildCase);
                buildCase.interactable = true;
            }
            else
            {
                activeButtons.Add(buildCase);
                buildCase.interactable = false;
            }
        }
        else if (buttonOptions.buildCaseVisible)
        {
            activeButtons.Add(buildCase);
            buildCase.interactable = false;
        }

        // Exit is appended only when some other button was listed, and it always comes last.
        if (activeButtons.Count > 0)
        {
            activeButtons.Add(exit);
        }

        for (int i = 0; i < activeButtons.Count; i++)
        {
            activeButtons[i].gameObject.SetActive(true);
            // Each button sits below the talk button's original position by its index times its
            // own height; with 60-unit buttons the offsets are 0, -60, -120. startPos is reset on
            // each pass so offsets do not add up.
            startPos.y -= i * activeButtons[i].transform.GetComponent<RectTransform>().sizeDelta.y;
            activeButtons[i].gameObject.transform.localPosition = startPos;
            startPos = originalPos;
        }
    }

    public void TriggerConversation()
    {
        owner.StartConversation();
        // Talking clears menu input but leaves it on; deduction and case leave it untouched; exit
        // clears it and turns it off.
        CleanAndStore(true);
    }

    public void TriggerDeduction()
    {
        owner.StartDeduction();
        CleanAndStore();
    }

    public void TriggerCase()
    {
        owner.StartCaseFile();
        CleanAndStore();
    }

    public void TriggerExit()
    {
        owner.ExitMenu();
        CleanAndStore(true, true);
    }

    private void CleanAndStore(bool clearButton = false, bool turnOffMenuInput = false)
    {
        Debug.Log("Closing the interaction menu");
        nameOfInterest.text = string.Empty;

        if (clearButton)
        {
            MenuInput.instance.ClearMenuInput(turnOffMenuInput);
        }

        gameObject.SetActive(false);
        // The object is deactivated at once and destroyed at frame end, so this menu is not
        // reused; owner is cleared so GetOwner returns null afterwards.
        Destroy(gameObject);
        owner = null;
    }

    public NPC GetOwner()
    {
        return owner;
    }
}
