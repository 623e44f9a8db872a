using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button of the upgrade menu: an equip slot, an equippable upgrade or a permanent upgrade.
/// A picks a slot or an upgrade and then its partner to slot it; X empties a filled slot.
/// Its own Image is the border; a child Image named "Icon" shows the upgrade.
/// </summary>
public class MenuObjectUpgradeButton : ExtendedButton
{
    public enum ButtonType { Eqiupped, Equippable, Permanent }

    public ButtonType type;

    private MenuObjectUpgrade menu;
    private Upgrade upgrade;
    private PermanentUpgradeInfo permanent;
    private bool locked;
    private Image border;
    private Image icon;
    private Color borderColor;

    public void Initialize(MenuObjectUpgrade owner)
    {
        if (menu == null)
        {
            menu = owner;
            border = GetComponent<Image>();
            borderColor = border.color;
            foreach (Image image in GetComponentsInChildren<Image>(true))
            {
                if (image.name.Contains("Icon"))
                {
                    icon = image;
                }
            }
        }
    }

    public void SetUpgrade(Upgrade newUpgrade, bool isLocked)
    {
        upgrade = newUpgrade;
        locked = isLocked;
        UpdateIcon(newUpgrade != null ? newUpgrade.image : null);
    }

    public void SetPermanent(PermanentUpgradeInfo info, bool isLocked)
    {
        permanent = info;
        locked = isLocked;
        UpdateIcon(info != null ? info.image : null);
    }

    /// <summary>
    /// Gives this slot the upgrade of the other button; null empties it.
    /// </summary>
    public void SetUpgradeInfo(MenuObjectUpgradeButton other)
    {
        SetUpgrade(other != null ? other.upgrade : null, false);
    }

    public Upgrade GetAttachedEqiuppableUpgrade()
    {
        return upgrade;
    }

    public void ResetBorderColor()
    {
        border.color = borderColor;
    }

    void UpdateIcon(Sprite sprite)
    {
        icon.sprite = sprite;
        icon.color = sprite != null && !locked ? Color.white : Color.clear;
    }

    /// <summary>
    /// Locked buttons stay disabled; an upgrade already in a slot is shown dimmed.
    /// </summary>
    public override void EnableButton(bool makeVisible = false)
    {
        GetMenuButton().interactable = !locked;
        if (type == ButtonType.Equippable && upgrade != null && !locked)
        {
            icon.color = menu.CheckIfEquipped(upgrade) ? Color.gray : Color.white;
        }
    }

    public override bool TriggerButton(ActivatedBy pressedButton)
    {
        MenuObjectUpgrade.UpgradeMenuState state = menu.GetState();
        if (pressedButton == ActivatedBy.A && type != ButtonType.Permanent)
        {
            if (state == MenuObjectUpgrade.UpgradeMenuState.EquipScreen)
            {
                border.color = menu.GetEquipColor().tertiaryColor;
                menu.SetUseButton(this);
            }
            else if (type == ButtonType.Equippable && state == MenuObjectUpgrade.UpgradeMenuState.SelectingEquipsFromSlot
                || type == ButtonType.Eqiupped && state == MenuObjectUpgrade.UpgradeMenuState.SelectingEquipsFromUpgrade)
            {
                menu.SlotUpgrade(this);
            }
            return true;
        }
        if (pressedButton == ActivatedBy.X && type == ButtonType.Eqiupped && upgrade != null && state == MenuObjectUpgrade.UpgradeMenuState.EquipScreen)
        {
            SetUpgradeInfo(null);
            TriggerSelected();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Shows the upgrade in the menu's highlight; the Unequip hint shows on a filled slot.
    /// </summary>
    public override void TriggerSelected()
    {
        if (locked || (upgrade == null && permanent == null))
        {
            menu.ClearMenuInfo();
        }
        else if (upgrade != null)
        {
            menu.SetInfoForMenu(upgrade);
        }
        else
        {
            menu.SetInfoForMenu(permanent);
        }
        menu.GetUnequipButton().gameObject.SetActive(type == ButtonType.Eqiupped && upgrade != null);
    }
}
