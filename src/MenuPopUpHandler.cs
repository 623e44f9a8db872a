/*
 * Keeps a single instance that spawns, reuses and tracks MenuPopUp objects. SpawnPopUp first looks
 * for an existing popup of the requested type, following rules that differ by type. Otherwise it
 * instantiates a prefab chosen by index, under overlayParent or under its own transform, and adds
 * it to the list; either way it then calls Initialize. Popups read the shared slide positions and
 * the default autoAdvanceTime through instance. CleanUp, ClearAllByType and GetActivePopupByType
 * work over the tracked list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuPopUpHandler : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake. Later copies remove their own component.
    /// </summary>
    public static MenuPopUpHandler instance;

    /// <summary>
    /// May hold entries that have been destroyed, for example after MovedOffScreen.
    /// </summary>
    private List<MenuPopUp> popups = new List<MenuPopUp>();

    public GameObject overlayParent;

    /// <summary>
    /// Fullscreen needs start, resting and exit positions (indices 0 to 2). Small needs start and
    /// resting (0 and 1).
    /// </summary>
    public List<Vector3> popUpPositionFullScreen = new List<Vector3>();
    public List<Vector3> popUpPositionSmall = new List<Vector3>();
    /// <summary>
    /// Indexed by the switch in SpawnPopUp, so it must hold twelve entries in that order.
    /// </summary>
    public List<GameObject> popupPrefabs = new List<GameObject>();
    public float autoAdvanceTime=1f;

    private void Awake()
    {
        if(instance != null)
        {
            Destroy(this);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {

    }

    public MenuPopUp SpawnPopUp(PopupInformation info)
    {
        MenuPopUp pop = null;

        Debug.Log("Spawning popup");

        if (popups.Count > 0)
        {
            Debug.Log("Trying to find an already made popup");
            // The loop does not break, so the last matching entry wins. Upgradium and Timer reuse
            // any popup of their type, even one in use, so an orb count or timer updates in place.
            for(int i=0;i<popups.Count;i++)
            {
                if(info.type == PopupType.Upgradium && popups[i].GetPopupType() == info.type)
                {
                    pop = popups[i];
                }
                else if(popups[i].GetPopupType() == info.type)
                {
                    if(info.type == PopupType.Timer)
                    {
                        pop = popups[i];
                    }
                    else if(info.type == PopupType.UserChanged)
                    {
                        // While any UserChanged popup exists, new ones are refused.
                        return null;
                    }
                    else if (info.type == PopupType.UpgradeLocked || info.type == PopupType.NotebookNotif || info.type == PopupType.ControllerDisconnect)
                    {
                        // UpgradeLocked, NotebookNotif and ControllerDisconnect are refused while
                        // one of their type is showing.
                        if (popups[i].GetInUse())
                        {
                            Debug.Log("What the shit dana.");
                            return null;
                        }
                    }
                    // Every other type reuses only an idle popup of its type.
                    if (info.type != PopupType.Timer && !popups[i].GetInUse())
                    {
                        pop = popups[i];
                    }

                }
            }
        }

        if(pop == null)
        {
            bool goToOverlay=false;
            GameObject prefabToSpawn = null;
            switch(info.type)
            {
                case PopupType.Upgrade:
                case PopupType.Clue:
                    goToOverlay = true;
                    prefabToSpawn = popupPrefabs[0];
                    break;
                case PopupType.NotebookNotif:
                    prefabToSpawn = popupPrefabs[1];
                    goToOverlay = true;
                    break;
                case PopupType.Upgradium:
                    prefabToSpawn = popupPrefabs[2];
                    break;
                case PopupType.Arcade:
                    prefabToSpawn = popupPrefabs[3];
                    break;
                case PopupType.MonsterCloset:
                    prefabToSpawn = popupPrefabs[4];
                    break;
                case PopupType.Counter:
                    // Counter uses index 9, out of step with the order of the cases.
                    prefabToSpawn = popupPrefabs[9];
                    break;
                case PopupType.Achievement:
                    prefabToSpawn = popupPrefabs[5];
                    goToOverlay = true;
                    break;
                case PopupType.Timer:
                    prefabToSpawn = popupPrefabs[6];
                    break;
                case PopupType.UpgradeLocked:
                    prefabToSpawn = popupPrefabs[7];
                    break;
                case PopupType.Saving:
                    goToOverlay = true;
                    prefabToSpawn = popupPrefabs[8];
                    break;
                case PopupType.ControllerDisconnect:
                    goToOverlay = true;
                    prefabToSpawn = popupPrefabs[10];
                    break;
                case PopupType.UserChanged:
                    {
                        Debug.Log("User Changed found");
                        goToOverlay = true;
                        prefabToSpawn = popupPrefabs[11];
                    }
                    break;
                default:
                    break;
            }

            // Upgrade, Clue, NotebookNotif, Achievement, Saving, ControllerDisconnect and
            // UserChanged go under overlayParent. The rest go under this object.
            if (goToOverlay)
            {
                pop = Instantiate(prefabToSpawn, overlayParent.transform).GetComponent<MenuPopUp>();
            }
            else
            {
                pop = Instantiate(prefabToSpawn, transform).GetComponent<MenuPopUp>();
            }

            if(pop != null)
            {
                Debug.Log("We have a pop up to spawn");
            }

            // Added even if the prefab had no MenuPopUp component.
            popups.Add(pop);
        }
        else
        {
            // Asking for a Timer with totalTime exactly 0 while one is running dismisses it and
            // returns null.
            if(info.type == PopupType.Timer && info.totalTime == 0f)
            {
                if (pop.GetInUse())
                {
                    pop.DismissPopup(true);
                    return null;
                }

            }
        }

        // Runs for both new and reused popups, so each request re-applies its information.
        pop.Initialize(info);
        return pop;
    }

    public void CleanUp()
    {
        foreach(MenuPopUp pop in popups)
        {
            if (pop != null)
            {
                // Achievement popups are neither dismissed nor destroyed. The Clear below still
                // drops them from tracking.
                if(pop.GetPopupType() != PopupType.Achievement)
                {
                    pop.DismissPopup(true);
                    if (pop.gameObject != null)
                    {
                        Destroy(pop.gameObject);
                    }
                }
            }
        }
        popups.Clear();
    }

    public void ClearAllByType(PopupType inType)
    {
        foreach(MenuPopUp pop in popups)
        {
            if(pop.GetPopupType() == inType)
            {
                // Only dismisses. The popups stay in the list.
                pop.DismissPopup(true);
            }
        }
    }

    public MenuPopUp GetActivePopupByType(PopupType inType)
    {
        foreach (MenuPopUp pop in popups)
        {
            // Returns the first in-use popup of the type, or null if there is none.
            if (pop.GetPopupType() == inType && pop.GetInUse())
            {
                return pop;
            }
        }
        return null;
    }

    /// <summary>
    /// Each constructor fills only its own fields. The rest keep default values, such as 0 for
    /// counts and times and null for references.
    /// </summary>
    public class PopupInformation
    {
        public PopupType type;
        public string imagePath;
        public Sprite image;
        public string popupName;
        public string popupDescription;
        public int totalWaves;
        public float totalTime;
        public ArcadeManager currentGame;
        public Achievement unlockedAchievement;

        public PopupInformation(PopupType inType, string image, string name, string description)
        {
            type = inType;
            imagePath = image;
            popupName = name;
            popupDescription = description;
        }

        public PopupInformation(PopupType inType, Sprite useImage, string name, string description)
        {
            type = inType;
            image = useImage;
            popupName = name;
            popupDescription = description;
        }

        public PopupInformation(PopupType inType, string image)
        {
            type = inType;
            imagePath = image;
        }

        public PopupInformation(PopupType inType, ArcadeManager inGame)
        {
            type = inType;
            currentGame = inGame;
        }

        /// <summary>
        /// Used for MonsterCloset and Counter totals.
        /// </summary>
        public PopupInformation(PopupType inType, int waveCount)
        {
            type = inType;
            totalWaves = waveCount;
        }

        public PopupInformation(PopupType inType, Achievement inAchievement)
        {
            type = inType;
            unlockedAchievement = inAchievement;
        }

        /// <summary>
        /// C# overload resolution sends an integer argument, such as 10, to the int constructor.
        /// Timer requests need a float value, such as 10f, to reach totalTime.
        /// </summary>
        public PopupInformation(PopupType inType, float inTotalTime)
        {
            type = inType;
            totalTime = inTotalTime;
        }

        public PopupInformation(PopupType inType)
        {
            type = inType;
        }
    }
}
