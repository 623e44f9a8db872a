/*
 * Shows or hides an attention icon on a main menu button, looking the icon up among child images
 * only once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectMainButton : ExtendedButton
{
    GameObject attenIcon;
    /// <summary>
    /// Stops repeat searches when the button has no icon; the last child image whose name contains
    /// Icon is used.
    /// </summary>
    bool attemptedFind;

    public void UpdateAttenIcon(bool activate)
    {
        if (attenIcon == null && !attemptedFind)
        {
            FindAttenIcon();
        }

        if (attenIcon != null)
        {
            attenIcon.gameObject.SetActive(activate);
        }
    }

    void FindAttenIcon()
    {
        Image[] images = GetComponentsInChildren<Image>(true);

        foreach(Image im in images)
        {
            if (im.name.Contains("Icon"))
            {
                attenIcon = im.gameObject;
            }
        }

        attemptedFind = true;
    }
}
