/*
 * A world button: highlighting it previews that world's level pane through UpdateLevelPane, and
 * SelectWorld enables the matching pane with its buttons and takes the world-select pane off
 * screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuObjectWorldSelectButton : ExtendedButton {

	public World world;

	MenuObjectLevelSelect levelSelect;
	MenuObjectWorldSelectPane worldSelect;

	public void Initialize(MenuObjectWorldSelectPane inSelect) {
		levelSelect = GetComponentInParent<MenuObjectLevelSelect> ();
		worldSelect = inSelect;
	}

	public override void TriggerSelected() {
		base.TriggerSelected ();
		levelSelect.UpdateLevelPane (world);
	}

	public void SelectWorld() {
		for (int y = 0; y < levelSelect.panes.Length; y++) {
			if (levelSelect.panes [y].world == world) {
				levelSelect.panes [y].EnablePane ();
				worldSelect.DisablePane (false);
				break;
			}
		}
	}

}
