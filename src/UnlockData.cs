/*
 * Waits each frame until InvestigationManager exists, then discovers every listed name and removes
 * this component, so it runs once.
 */
using UnityEngine;

public class UnlockData : MonoBehaviour {

    #region Variables

    public string[] unlocks;

    #endregion

    #region Methods

    private void Update() {
        if(InvestigationManager.instance != null) {
            for(int i = 0; i < unlocks.Length; i++) {
                InvestigationManager.instance.Discover(unlocks[i]);
            }
            Destroy(this);
        }
    }

    #endregion
}
