using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Detail box of the upgrade menu: the highlighted upgrade's name in a child Text named "Name"
/// and its image in a child Image named "Icon"; its own Image is the frame.
/// </summary>
public class MenuObjectUpgradeHighlight : MonoBehaviour
{
    private Image frame;
    private Image icon;
    private Text nameText;

    /// <summary>
    /// Both panes share this layout, so the starting pane type needs nothing of its own.
    /// </summary>
    public void Initialize(MenuObjectUpgradePane.PaneType startingPane)
    {
        frame = GetComponent<Image>();
        foreach (Image image in GetComponentsInChildren<Image>(true))
        {
            if (image.name.Contains("Icon"))
            {
                icon = image;
            }
        }
        foreach (Text text in GetComponentsInChildren<Text>(true))
        {
            if (text.name.Contains("Name"))
            {
                nameText = text;
            }
        }
        ClearInfo();
    }

    /// <summary>
    /// Takes the pane's colours; the shown upgrade is cleared unless keepInfo is set.
    /// </summary>
    public void ChangeColor(MenuColors colors, bool keepInfo)
    {
        frame.color = colors.outlineColor;
        nameText.color = colors.tertiaryColor;
        if (!keepInfo)
        {
            ClearInfo();
        }
    }

    public void SetInfo(Upgrade upgrade)
    {
        Show(upgrade.name, upgrade.image);
    }

    public void SetInfo(PermanentUpgradeInfo upgrade)
    {
        Show(upgrade.name, upgrade.image);
    }

    public void ClearInfo()
    {
        nameText.text = string.Empty;
        icon.sprite = null;
        icon.color = Color.clear;
    }

    void Show(string upgradeName, Sprite image)
    {
        nameText.text = LocalizationDictionary.Translate(upgradeName);
        icon.sprite = image;
        icon.color = Color.white;
    }
}
