/* Script Details: This will only holds the references to some components on the HUD object,
the reason for this if is allow the player scripting to access the contents in a non failure way.
This also holds the on screen boolean in which the UI will change porportions have the health bar component


Used by: Player
 */

using UnityEngine;

/// <summary>
/// Caches the HUD's child components for player scripts and drives the Animator "On Screen" bool.
/// </summary>
public class PlayerHUDHandler : MonoBehaviour
{
    private Animator anim;

    // high level components that will be attached to the Hud object
    private PlayerHealthBar healthBar;
    private PlayerBeatBar beatBar;
    private PlayerSkillMarkers markers;

    private bool onScreen;
    public float timeUntilTransparent;

    // Start is called before the first frame update
    void Start()
    {
        // With no Animator, Update does nothing and the HUD never changes visibility.
        anim = GetComponent<Animator>();

        // We will pull the first one that will work
        healthBar = GetComponentInChildren<PlayerHealthBar>();
        beatBar = GetComponentInChildren<PlayerBeatBar>();
        markers = GetComponentInChildren<PlayerSkillMarkers>();
    }

    // Update is called once per frame
    void Update()
    {
        if(anim != null)
        {
            CheckOnScreen();
            anim.SetBool("On Screen", onScreen);
        }

    }

    bool CheckPlayerState()
    {
        return false;
    }

    /// <summary>
    /// The HUD hides during a cutscene, the level start, a full-screen dialogue, or when there is
    /// no player. MenuController.instance must be set.
    /// </summary>
    void CheckOnScreen()
    {
        // 1 Cutscene event
        // 2 menu controller activeStart
        // 3 player null
        // 4 dialogue event also

        if (CutsceneEvent.active || MenuController.instance.GetLevelStartInfo().GetActive() || (DialogueHandler.activeHandler != null && DialogueHandler.activeHandler.GetDialogueBox().type == DialogueHandler.BoxType.FullScreen) || Player.player == null)
        {
            onScreen = false;
        }
        else
        {
            onScreen = true;
        }
    }

    // accessors

    public PlayerHealthBar GetHealthBar()
    {
        return healthBar;
    }

    public PlayerBeatBar GetBeatBar()
    {
        return beatBar;
    }

    public PlayerSkillMarkers GetMarkers()
    {
        return markers;
    }
   
}
