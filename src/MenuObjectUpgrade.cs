/*
 * Runs the upgrade menu as a small state machine over two panes: panes[0] holds equip slots and
 * equippable upgrades, panes[1] the permanent upgrades. Initialize opens the menu, pausing time
 * and unequipping everything, and SetMenuState switches screens. A pick goes through SetUseButton,
 * which remembers the button and enters a selection state, then SlotUpgrade, which pairs it with
 * the second pick. CloseUpgradeMenu re-equips whatever sits in the slots, saves each slot and
 * restores time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectUpgrade : MenuObject
{
    public enum UpgradeMenuState
    {
        EquipScreen,
        Permanents,
        SelectingEquipsFromSlot,
        SelectingEquipsFromUpgrade
    }

    /// <summary>
    /// Needs at least two entries: index 0 is the equip pane and index 1 the permanents pane.
    /// </summary>
    public List<MenuObjectUpgradePane> panes = new List<MenuObjectUpgradePane>();
    public Selectable startingSelectButton;
    private int prevPage = -1;
    public int maxTotalHealth;
    [Header("Sound Effects")]
    public string openEffect;
    public string equipEffect;
    public string pageChangeEffect;

    private UpgradeMenuState upgradeMenuState;
    private MenuObjectUpgradeHighlight highlight;
    private MenuObjectUpgradeButton useUpgradeButton;
    private ControlsDisplay selectDisplay;
    private ControlsDisplay bumperDisplay;
    private ControlsDisplay unequip;
    private Text levelText;
    private MenuColors permColor;
    private MenuColors equipColor;
    private Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();


    public void Initialize()
    {
        // One-time lookups run only on the first call; everything after this block runs on every
        // opening.
        if (!initialized)
        {
            base.Initialize();
            permColor = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Orange);
            equipColor = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue);
            highlight = GetComponentInChildren<MenuObjectUpgradeHighlight>(true);
            highlight.Initialize(panes[0].type);
            Text[] texts = GetComponentsInChildren<Text>(true);
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i].name.Contains("Level"))
                {
                    levelText = texts[i];
                }
            }
            initialized = true;
            selectDisplay = FindControlsByName("Select");
            bumperDisplay = FindControlsByName("Change Pane");
            unequip = FindControlsByName("Unequip");
        }
        for (int i = 0; i < panes.Count; i++)
        {
            panes[i].Initialize(-1);
        }
        if (effectTrigger != null)
        {
            effectTrigger.PlayEffect(openEffect);
        }
        gameObject.SetActive(true);
        // Time scale is set to 0 while the menu is open and back to 1 in CloseUpgradeMenu.
        Tools.SetTimeScale(0);
        MenuInput.SetInputStatus(true);
        levelText.text = LocalizationDictionary.Translate("LVL") + " " + UpgradeManager.playerLevel.ToString();
        SetMenuState(UpgradeMenuState.EquipScreen);
        // All upgrades are dequipped while browsing; CloseUpgradeMenu equips again only what the
        // slots hold.
        UpgradeManager.instance.DequipAll();
    }


    private void Update()
    {
        base.Update();
        UpdateAnim();
    }
    

    void UpdateAnim()
    {

    }


    void EnableEquippableScreen()
    {
        selectDisplay.gameObject.SetActive(true);
        bumperDisplay.gameObject.SetActive(true);
        selectDisplay.ChangeControlText("Select Upgrade");
        // prevPage is passed once and then reset to -1, so later returns to this screen pass -1.
        panes[0].EnablePane(panes[0].GetSiblingPos(), prevPage);
        MenuController.instance.selector.UpdateColors(equipColor);
        prevPage = -1;
        if (useUpgradeButton != null)
        {
            useUpgradeButton.ResetBorderColor();
        }
        // Returning to the equip screen ends any pending pick, so the remembered button's border
        // is reset and the reference dropped.
        useUpgradeButton = null;
        panes[1].DisablePane();
        highlight.ChangeColor(equipColor, false);
        SetActiveObject(panes[0].GetAllButtons()[0].GetMenuButton());
    }


    void EnableEquipSlots()
    {
        bumperDisplay.gameObject.SetActive(false);
        selectDisplay.ChangeControlText("Select Slot");
        panes[0].DisableAllEquippableButtons();
        List<MenuObjectUpgradeButton> equipSlots = panes[0].GetAllEquipSlots();
        // Focuses the first empty slot; if every slot is filled, focus falls back to slot 0, and
        // an empty slot list changes nothing.
        for (int i = 0; i < equipSlots.Count; i++)
        {
            if (equipSlots[i].GetAttachedEqiuppableUpgrade() == null)
            {
                SetActiveObject(equipSlots[i].GetMenuButton());
                break;
            }
            if (i + 1 == equipSlots.Count)
            {
                SetActiveObject(equipSlots[0].GetMenuButton());
            }
        }
    }


    void EnableEquipUpgrades()
    {
        bumperDisplay.gameObject.SetActive(false);
        selectDisplay.ChangeControlText("Select Slot");
        panes[0].DisableAllEquipSlots();
        SetActiveObject(panes[0].GetAllEquippableUpgrades()[0].GetMenuButton());
    }


    void EnablePermanentsScreen()
    {
        selectDisplay.gameObject.SetActive(false);
        // The permanents pane is placed at the equip pane's sibling position.
        panes[1].EnablePane(panes[0].GetSiblingPos(), -1);
        MenuController.instance.selector.UpdateColors(permColor);
        panes[0].DisablePane();
        highlight.ChangeColor(permColor, false);
        SetActiveObject(panes[1].GetAllButtons()[0].GetMenuButton());
    }


    public void SetInfoForMenu(Upgrade inUpgrade)
    {
        highlight.SetInfo(inUpgrade);
    }


    public void SetInfoForMenu(PermanentUpgradeInfo inUpgrade)
    {
        highlight.SetInfo(inUpgrade);
    }


    public void ClearMenuInfo()
    {
        highlight.ClearInfo();
    }


    public void SetMenuState(UpgradeMenuState newState)
    {
        // The selection states are named after where the pick started: starting from a slot shows
        // the upgrades to choose, starting from an upgrade shows the slots.
        switch (newState)
        {
            case UpgradeMenuState.Permanents:
                EnablePermanentsScreen();
                break;
            case UpgradeMenuState.EquipScreen:
                EnableEquippableScreen();
                break;
            case UpgradeMenuState.SelectingEquipsFromSlot:
                EnableEquipUpgrades();
                break;
            case UpgradeMenuState.SelectingEquipsFromUpgrade:
                EnableEquipSlots();
                break;
            default:
                break;
        }
        // The state is stored after the screen change, so the Enable methods run while the old
        // state is still set.
        upgradeMenuState = newState;
    }


    public void GoBack()
    {
        MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.backEffect);
        // Backing out of a pick returns to the equip screen; backing out of either top screen
        // closes the menu.
        switch (upgradeMenuState)
        {
            case UpgradeMenuState.SelectingEquipsFromSlot:
            case UpgradeMenuState.SelectingEquipsFromUpgrade:
                SetMenuState(UpgradeMenuState.EquipScreen);
                break;
            case UpgradeMenuState.EquipScreen:
            case UpgradeMenuState.Permanents:
                CloseUpgradeMenu();
                break;
            default:
                break;
        }
    }


    public void TransitionScreen(bool toEquippables)
    {
        // Ignored while a pick is pending; the page change effect plays even when the requested
        // screen is already shown.
        if (upgradeMenuState != UpgradeMenuState.SelectingEquipsFromSlot && upgradeMenuState != UpgradeMenuState.SelectingEquipsFromUpgrade)
        {
            if (effectTrigger != null)
            {
                effectTrigger.PlayEffect(pageChangeEffect);
            }
            if (toEquippables && upgradeMenuState != UpgradeMenuState.EquipScreen)
            {
                SetMenuState(UpgradeMenuState.EquipScreen);
            }
            else if (!toEquippables && upgradeMenuState != UpgradeMenuState.Permanents)
            {
                SetMenuState(UpgradeMenuState.Permanents);
            }
        }
    }


    public bool CheckIfEquipped(Upgrade checkUpgrade)
    {
        if (panes[0].GetButtonByUpgrade(checkUpgrade) != null)
        {
            return true;
        }
        return false;
    }


    public void SlotUpgrade(MenuObjectUpgradeButton useButton)
    {
        MenuObjectUpgradeButton otherButton = null;
        // Whichever of the two picks is the slot receives the other's upgrade info, so otherButton
        // ends up as the button supplying the upgrade.
        if (useButton.type == MenuObjectUpgradeButton.ButtonType.Eqiupped)
        {
            otherButton = useUpgradeButton;
            useButton.SetUpgradeInfo(otherButton);
        }
        else if (useButton.type == MenuObjectUpgradeButton.ButtonType.Equippable)
        {
            otherButton = useButton;
            useUpgradeButton.SetUpgradeInfo(otherButton);
        }
        if (effectTrigger != null)
        {
            effectTrigger.PlayEffect(equipEffect);
        }
        List<MenuObjectUpgradeButton> equipSlots = panes[0].GetAllEquipSlots();
        // Clears the same upgrade from any other slot: with upgrade A in slot 1, picking A and
        // then slot 2 puts A in slot 2 and empties slot 1.
        for (int i = 0; i < equipSlots.Count; i++)
        {
            if (equipSlots[i].GetAttachedEqiuppableUpgrade() == otherButton.GetAttachedEqiuppableUpgrade() &&
                equipSlots[i] != useUpgradeButton && equipSlots[i] != useButton)
            {
                equipSlots[i].SetUpgradeInfo(null);
            }
        }
        useButton.ResetBorderColor();
        otherButton.ResetBorderColor();
        SetMenuState(UpgradeMenuState.EquipScreen);
    }


    public void SetUseButton(MenuObjectUpgradeButton inUpgrade)
    {
        useUpgradeButton = inUpgrade;
        // An Equippable pick waits for a slot and an Eqiupped slot pick waits for an upgrade; any
        // other type only stores the button.
        if (useUpgradeButton.type == MenuObjectUpgradeButton.ButtonType.Equippable)
        {
            SetMenuState(UpgradeMenuState.SelectingEquipsFromUpgrade);
        }
        else if (useUpgradeButton.type == MenuObjectUpgradeButton.ButtonType.Eqiupped)
        {
            SetMenuState(UpgradeMenuState.SelectingEquipsFromSlot);
        }
    }


    public MenuObjectUpgradeButton GetUseButton()
    {
        return useUpgradeButton;
    }


    public void CloseUpgradeMenu()
    {
        gameObject.SetActive(false);
        UpgradeManager.instance.DeactivateAll();
        // Slots are saved by position as UpgradeSlot_ plus the index, holding the upgrade's index
        // from UpgradeManager, or the fixed value 20 for an empty slot.
        List<MenuObjectUpgradeButton> equipSlots = panes[0].GetAllEquipSlots();
        for (int i = 0; i < equipSlots.Count; i++)
        {
            if (equipSlots[i].GetAttachedEqiuppableUpgrade() != null)
            {
                UpgradeManager.instance.ActivateAndEquip(equipSlots[i].GetAttachedEqiuppableUpgrade().name);
                SaveManager.Set("UpgradeSlot_" + i, UpgradeManager.instance.GetUpgradeIndex(equipSlots[i].GetAttachedEqiuppableUpgrade()));
            }
            else
            {
                SaveManager.Set("UpgradeSlot_" + i, 20);
            }
        }
        // Clears any pending pick and leaves the equip screen set before menu input is cleared and
        // time resumes.
        SetMenuState(UpgradeMenuState.EquipScreen);
        MenuInput.instance.ClearMenuInput(true);
        MenuController.instance.GetMenuSelector().Reset();
        Tools.SetTimeScale(1);
    }


    public Dictionary<string, Sprite> GetLoadedSprites()
    {
        // Returns the dictionary itself, so callers share and can fill the same cache.
        return loadedSprites;
    }


    public MenuColors GetPermColor()
    {
        return permColor;
    }


    public MenuColors GetEquipColor()
    {
        return equipColor;
    }


    public UpgradeMenuState GetState()
    {
        return upgradeMenuState;
    }


    public ControlsDisplay GetUnequipButton()
    {
        return unequip;
    }
}
