/*
 * Drives the left/right paging control of the tutorial screen. Horizontal moves call
 * ChangeActiveImage on the tutorial screen from MenuController, throttled by a cooldown. The two
 * arrow images are recoloured from the Blue menu palette to show whether the first, a middle or
 * the last screen is showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectTutorialMotionButton : ExtendedButton
{
    /// <summary>
    /// The first move after selection waits the full 1 second; each move then lowers this to 0.2
    /// for quicker repeats, and TriggerSelected puts it back to 1.
    /// </summary>
    public float activationCooldown = 1;

    int markerState = 1;
    Image leftArrow;
    Image rightArrow;
    Animator anim;
    bool updateMarkers = false;
    bool playingBounce = false;
    float activationCooldownTimer = 0;
    bool initialized = false;


    private void Start()
    {
        if (!initialized)
        {
            Initialize();
        }
    }


    public void Initialize()
    {
        // Starting the timer full lets the first move act at once.
        activationCooldownTimer = activationCooldown;
        anim = GetComponent<Animator>();
        Image[] images = GetComponentsInChildren<Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            // Any image with Left in its name becomes the left arrow; every other image, including
            // one on this object itself, overwrites rightArrow, so the last one found wins.
            if (images[i].name.Contains("Left"))
            {
                leftArrow = images[i];
            }
            else
            {
                rightArrow = images[i];
            }
        }
        initialized = true;
    }


    public override bool TriggerMoveLeft()
    {
        if (activationCooldownTimer >= activationCooldown)
        {
            activationCooldownTimer = 0;
            activationCooldown = .2f;
            MenuController.instance.GetTutorialScreen().ChangeActiveImage(false);
        }
        return false;
    }


    public override bool TriggerMoveRight()
    {
        if (activationCooldownTimer >= activationCooldown)
        {
            activationCooldownTimer = 0;
            activationCooldown = .2f;
            MenuController.instance.GetTutorialScreen().ChangeActiveImage(true);
        }
        return false;
    }


    public override void TriggerSelected()
    {
        base.TriggerSelected();
        activationCooldown = 1;
    }


    void Update()
    {
        // Unscaled time keeps the cooldown running while the time scale is zero.
        if (activationCooldownTimer < activationCooldown)
        {
            activationCooldownTimer += Time.unscaledDeltaTime;
        }
    }


    void UpdateMarkers()
    {
        // State 0 gives the left arrow the tertiary colour, state 2 gives it to the right arrow,
        // state 1 leaves both on the outline colour, and any other value changes nothing.
        switch (markerState)
        {
            case 0:
                leftArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).tertiaryColor;
                rightArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
                break;
            case 1:
                leftArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
                rightArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
                break;
            case 2:
                leftArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
                rightArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).tertiaryColor;
                break;
            default:
                break;
        }
        updateMarkers = false;
    }


    public void PlayBounce(bool left)
    {
        if (left)
        {
            anim.Play("Move Left");
        }
        else
        {
            anim.Play("Move Right");
        }
        UpdateMarkers();
    }


    public void SetMarkerUpdate(int inState)
    {
        // Repaints only on a change, so repeated calls with the same state do nothing.
        if (inState != markerState)
        {
            markerState = inState;
            UpdateMarkers();
        }
    }


    public void ResetMarkers()
    {
        // May run before Start, so the arrow lookups are done here if still missing.
        if (!initialized)
        {
            Initialize();
        }
        // Paints the state 0 colours without changing markerState.
        leftArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).tertiaryColor;
        rightArrow.color = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue).outlineColor;
    }
}
