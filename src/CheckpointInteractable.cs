using UnityEngine;
using UnityEngine.UI;

public class CheckpointInteractable : Interactable  {

    public string tutorialID;

	/// <summary>
	/// Leveled players who finished the tutorial get upgrades; anyone who has not finished it gets
	/// the tutorial first; level 0 after the tutorial shows the locked popup.
	/// </summary>
	protected override void ActivateInteractable()
    {
        //if you have leveled up and played the tutorial
        if (UpgradeManager.playerLevel > 0 && SaveManager.GetBool("tutorial Upgrades"))
        {
            MenuController.instance.GetUpgradeScreen().Initialize();
            //go to upgrade screen if you completed the tutorial
        }
        else if (!SaveManager.GetBool("tutorial Upgrades"))
        {
            //else go to the tutorial
            MenuController.instance.GetTutorialScreen().OpenTutorial(MenuController.instance.GetTutorialScreen().FindTutorialByName("Upgrades"),false);
        }
        else
        {
            //pop up locked if you dont have upgrades
            MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.UpgradeLocked));
        }
    }
}
