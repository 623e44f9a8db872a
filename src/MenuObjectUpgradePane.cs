using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One pane of the upgrade menu. The Equip pane holds the equip slots and one button per upgrade
/// prefab; the Permanents pane holds one button per permanent upgrade. Buttons past the end of
/// their list are hidden; upgrades above the player's level are locked.
/// </summary>
public class MenuObjectUpgradePane : MonoBehaviour
{
    public enum PaneType { Equip, Permanents }

    public PaneType type;

    private List<MenuObjectUpgradeButton> buttons = new List<MenuObjectUpgradeButton>();
    private List<MenuObjectUpgradeButton> equipSlots = new List<MenuObjectUpgradeButton>();
    private List<MenuObjectUpgradeButton> equippables = new List<MenuObjectUpgradeButton>();
    private int siblingPos = -1;

    /// <summary>
    /// Fills the buttons from the manager, the save and the player's level. A negative
    /// frontSiblingPos keeps the first position the pane was found at as its front position.
    /// </summary>
    public void Initialize(int frontSiblingPos)
    {
        if (frontSiblingPos >= 0)
        {
            siblingPos = frontSiblingPos;
        }
        else if (siblingPos < 0)
        {
            siblingPos = transform.GetSiblingIndex();
        }
        MenuObjectUpgrade menu = GetComponentInParent<MenuObjectUpgrade>();
        buttons = new List<MenuObjectUpgradeButton>(GetComponentsInChildren<MenuObjectUpgradeButton>(true));
        equipSlots.Clear();
        equippables.Clear();
        int permanents = 0;
        foreach (MenuObjectUpgradeButton button in buttons)
        {
            button.Initialize(menu);
            if (button.type == MenuObjectUpgradeButton.ButtonType.Eqiupped)
            {
                button.SetUpgrade(UpgradeManager.instance.GetSlotUpgrade(equipSlots.Count), false);
                equipSlots.Add(button);
            }
            else if (button.type == MenuObjectUpgradeButton.ButtonType.Equippable)
            {
                List<GameObject> prefabs = UpgradeManager.instance.upgradePrefabs;
                Upgrade upgrade = equippables.Count < prefabs.Count ? prefabs[equippables.Count].GetComponent<Upgrade>() : null;
                button.gameObject.SetActive(upgrade != null);
                button.SetUpgrade(upgrade, upgrade != null && upgrade.unlockLevel > UpgradeManager.playerLevel);
                equippables.Add(button);
            }
            else
            {
                List<PermanentUpgradeInfo> infos = UpgradePermanentsHolder.instance.upgrades;
                PermanentUpgradeInfo info = permanents < infos.Count ? infos[permanents] : null;
                button.gameObject.SetActive(info != null);
                button.SetPermanent(info, info != null && info.unlockLevel > UpgradeManager.playerLevel);
                permanents++;
            }
        }
    }

    /// <summary>
    /// Brings the pane to the front and makes its buttons usable. The pane holds a single page,
    /// so page is not used.
    /// </summary>
    public void EnablePane(int frontSiblingPos, int page)
    {
        transform.SetSiblingIndex(frontSiblingPos);
        foreach (MenuObjectUpgradeButton button in buttons)
        {
            button.EnableButton(true);
        }
    }

    public void DisablePane()
    {
        foreach (MenuObjectUpgradeButton button in buttons)
        {
            button.DisableButton();
        }
    }

    public int GetSiblingPos()
    {
        return siblingPos;
    }

    public List<MenuObjectUpgradeButton> GetAllButtons()
    {
        return buttons;
    }

    public List<MenuObjectUpgradeButton> GetAllEquipSlots()
    {
        return equipSlots;
    }

    public List<MenuObjectUpgradeButton> GetAllEquippableUpgrades()
    {
        return equippables;
    }

    public void DisableAllEquipSlots()
    {
        foreach (MenuObjectUpgradeButton slot in equipSlots)
        {
            slot.DisableButton();
        }
    }

    public void DisableAllEquippableButtons()
    {
        foreach (MenuObjectUpgradeButton button in equippables)
        {
            button.DisableButton();
        }
    }

    /// <summary>
    /// The equip slot holding the upgrade, or null when none does.
    /// </summary>
    public MenuObjectUpgradeButton GetButtonByUpgrade(Upgrade upgrade)
    {
        foreach (MenuObjectUpgradeButton slot in equipSlots)
        {
            if (slot.GetAttachedEqiuppableUpgrade() == upgrade)
            {
                return slot;
            }
        }
        return null;
    }
}
