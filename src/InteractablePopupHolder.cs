using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the button prompts of interactables under the menu canvas, one prefab per popup type.
/// </summary>
public class InteractablePopupHolder : MonoBehaviour
{
    public enum PopupType { Interact, NPC }

    [System.Serializable]
    public class PopupPrefab
    {
        public PopupType type;
        public InteractablePopup prefab;
    }

    public static InteractablePopupHolder instance;
    public PopupPrefab[] popupPrefabs = new PopupPrefab[0];
    private List<InteractablePopup> spawnedPopups = new List<InteractablePopup>();

    private void Awake()
    {
        if (instance == null)
            instance = this;
    }

    /// <summary>
    /// Returns null when no prefab is set for the type.
    /// </summary>
    public InteractablePopup SpawnInteractablePopup(PopupType type, GameObject owner, Vector3 offset)
    {
        foreach (PopupPrefab entry in popupPrefabs)
        {
            if (entry.type == type && entry.prefab != null)
            {
                InteractablePopup popup = Instantiate(entry.prefab, transform);
                popup.Initialize(type, owner, offset);
                spawnedPopups.Add(popup);
                return popup;
            }
        }
        return null;
    }

    public void ClearAllPopups()
    {
        foreach (InteractablePopup popup in spawnedPopups)
            if (popup != null)
                Destroy(popup.gameObject);
        spawnedPopups.Clear();
    }
}
