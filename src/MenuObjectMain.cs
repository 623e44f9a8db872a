/*
 * Sets up the main menu once: it finds the play, extras, options and quit buttons by name, drops
 * the quit button outside Windows, selects play and shows or hides an attention icon on extras
 * from save data. Other code can disable or enable all buttons together and fetch the options and
 * extras buttons.
 */
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.UI;

public class MenuObjectMain : MenuObject
{

    MenuObjectMainButton startGameButton;
    MenuObjectMainButton extrasButton;
    MenuObjectMainButton optionsButton;
    MenuObjectMainButton exitButton;
    MenuObjectOptions options;
    string appPlat;

    public override void Initialize()
    {
        if (!initialized)
        {
            MenuObjectMainButton[] allButtons = GetComponentsInChildren<MenuObjectMainButton>(true);

            foreach (MenuObjectMainButton menuButton in allButtons)
            {
                // Names are checked in this order and each button goes to the first match, so one
                // whose name contains both Play and Options counts as Play.
                if (menuButton.name.Contains("Play"))
                {
                    startGameButton = menuButton;
                }
                else if (menuButton.name.Contains("Extras"))
                {
                    extrasButton = menuButton;
                }
                else if (menuButton.name.Contains("Options"))
                {
                    optionsButton = menuButton;
                }
                else if (menuButton.name.Contains("Quit"))
                {
                    exitButton = menuButton;
                }
            }

            appPlat = Application.platform.ToString();
           
            // Outside the Windows player and editor the quit button is destroyed. Destroy is
            // deferred to frame end, after which exitButton compares equal to null and the checks
            // below skip it.
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                RemoveQuitButton();
            }

            base.Initialize();

            gameObject.SetActive(true);
            SetActiveObject(startGameButton.GetMenuButton());
            GetGameCompletionStatus();
            // initialized is set last, so the whole block runs only once per object.
            initialized = true;
        }
    }

    public void DisableAllButtons()
    {
        startGameButton.DisableButton();
        extrasButton.DisableButton();
        optionsButton.DisableButton();
        if (exitButton != null)
        {
            exitButton.DisableButton();
        }
    }

    public void EnableAllButtons()
    {
        startGameButton.EnableButton();
        extrasButton.EnableButton();
        optionsButton.EnableButton();
        if (exitButton != null)
        {
            exitButton.EnableButton();
        }
    }

    public void GetGameCompletionStatus()
    {
        // The icon is shown while the game is completed and extrasSeen is below 3, and hidden from
        // 3 on; when the game is not completed the icon is left as it was.
        if (SaveManager.GetBool("gameCompleted") && SaveManager.GetInt("extrasSeen") < 3)
        {
            extrasButton.UpdateAttenIcon(true);
        }
        else if (SaveManager.GetBool("gameCompleted") && SaveManager.GetInt("extrasSeen") >= 3)
        {
            extrasButton.UpdateAttenIcon(false);
        }
    }

    public MenuButton GetOptionsButton()
    {
        return optionsButton.GetMenuButton();
    }

    public MenuButton GetExtrasButton()
    {
        return extrasButton.GetMenuButton(); ;
    }

    void RemoveQuitButton()
    {
        Destroy(exitButton.gameObject);
    }
}
