/// <summary>
/// Kinds of popup; SaveManager.SaveFile spawns a Saving one when told to show it.
/// </summary>
public enum PopupType { Achievement, Arcade, Clue, ControllerDisconnect, Counter, MonsterCloset, NotebookNotif, Saving, Timer, Upgrade, UpgradeLocked, Upgradium, UserChanged }
