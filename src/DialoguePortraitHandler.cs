/*
 * Drives one character portrait inside a dialogue box. It registers itself in the box's portraits
 * array, loads sprites by name, and moves between off-screen, focused and unfocused poses through
 * Animator bools while sliding its anchored position. When the character changes, the new sprite
 * waits in changingCharacter until the portrait is off screen. When a move settles, the portrait
 * reports to its parent DialogueBoxHandler through TryEndAnimWait. A three-second timeout reads
 * the Animator's current clip to settle a transition that never reported.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialoguePortraitHandler : MonoBehaviour
{
    public enum PortraitState
    {
        OffScreen,
        OnScreenInFocus,
        OnScreenOffFocus,
        InTransition,
    }

    public int portraitID;
    public Vector2 portraitPosition;

    [HideInInspector]
    public bool startOverride;
    [HideInInspector]
    public bool currentlyTalking;

    public PortraitState portraitState;

    public string characterName = string.Empty;
    private string prevSpriteName = string.Empty;

    [HideInInspector]
    private DialogueBoxHandler.DialogueBox box;
    private DialogueBoxHandler handler;
    private bool readyForDialogue = false;
    private bool initialized;

    [Range(0, 1f)]
    public float progressToPosition;

    private Image portraitImage;

    private Sprite portraitSprite;

    private bool usingRadioMat;

    private bool changingCharacter;

    private Material defaultMaterial;
    private Material instRadioMaterial;

    private Color prevSpriteColor;
    private Color startingScanLineColor;

    private RectTransform rectTransform;

    private Animator anim;

    private Vector2 startPosition;

    private int startSiblingIndex; 

    private bool focus;
    private bool onScreen;
    private bool moveBackOnScreen;

    private float timeInTransition;

    private void Awake()
    {
        handler = GetComponentInParent<DialogueBoxHandler>();
        box = handler.GetDialogueBox();
        // portraitID is one-based: ID 1 fills slot 0.
        box.portraits[portraitID - 1] = this;
        startSiblingIndex = transform.GetSiblingIndex();
    }

    private void Start()
    {
        if (!initialized)
        {
            Initialize();
        }
    }

    /// <summary>
    /// Runs once, from Start or from an earlier SetLoadedSprite, whichever comes first.
    /// </summary>
    private void Initialize()
    {
        initialized = true;
        portraitImage = GetComponent<Image>();
        rectTransform = GetComponent<RectTransform>();
        anim = GetComponent<Animator>();

        startPosition = rectTransform.anchoredPosition;

        if (portraitImage != null)
        {
            defaultMaterial = portraitImage.material;
        }


        if (DialogueHandler.instance.radioMaterial != null)
        {
            // A copy for each portrait, so tinting its scan-line colour does not change the shared
            // material.
            instRadioMaterial = Instantiate(DialogueHandler.instance.radioMaterial);
            startingScanLineColor = instRadioMaterial.GetColor("_OverlayBlendColor");
        }
    }

    private void Update()
    {
        // Applies a deferred character swap as soon as the portrait is off screen.
        if (changingCharacter && portraitState == PortraitState.OffScreen)
        {
            SetPortrait();
        }

        UpdatePosition();
        UpdateAnim();
        if (portraitState == PortraitState.InTransition)
        {
            // Fallback after three seconds in transition: the current clip name decides the
            // settled state, and any other clip name leaves the portrait in transition.
            if (timeInTransition >= 3)
            {
                switch (anim.GetCurrentAnimatorClipInfo(0)[0].clip.name)
                {
                    case "OffScreen":
                        portraitState = PortraitState.OffScreen;
                        handler.TryEndAnimWait();
                        break;
                    case "Focused":
                        portraitState = PortraitState.OnScreenInFocus;
                        handler.TryEndAnimWait();
                        break;
                    case "NotFocused":
                        portraitState = PortraitState.OnScreenOffFocus;
                        handler.TryEndAnimWait();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                timeInTransition += Time.deltaTime;
            }
        }
        else if(timeInTransition != 0)
        {
            timeInTransition = 0;
        }
    }

    public void UpdateAnim()
    {
        anim.SetBool("Focus", focus);
        anim.SetBool("OnScreen", onScreen);
        anim.SetBool("StartOverride", startOverride);
    }

    private void UpdatePosition()
    {
        // A progressToPosition of 0 keeps the start position and 1 reaches portraitPosition; 0.5
        // sits halfway between them.
        rectTransform.anchoredPosition = Vector2.Lerp(startPosition, portraitPosition, progressToPosition);

        // While the radio material is on, the overlay colour follows the image colour: the
        // starting colour multiplied component by component by the tint.
        if (portraitImage.material == instRadioMaterial && prevSpriteColor != portraitImage.color)
        {
            prevSpriteColor = portraitImage.color;
            portraitImage.material.SetColor("_OverlayBlendColor", startingScanLineColor * prevSpriteColor);
        }
    }

    public void SetLoadedSprite(string inCharacterName, string spriteName)
    {
        if (!initialized)
        {
            Initialize();
        }

        // Each call first marks a change; the checks below clear it when the same character can
        // swap at once.
        usingRadioMat = false;
        changingCharacter = true;

        // A null name leaves changingCharacter set and loads nothing.
        if (spriteName == null)
        {
            return;
        }

        // Drops the word "radio" and switches to the radio material; for example, "radio happy"
        // becomes "happy".
        string[] spriteTitle = spriteName.Split(' ');
        spriteName = string.Empty;
        for (int i = 0; i < spriteTitle.Length; i++)
        {
            if (spriteTitle[i] != "radio")
            {
                if (i + 1 == spriteTitle.Length)
                {
                    spriteName += spriteTitle[i];
                }
                else
                {
                    spriteName += spriteTitle[i] + " ";
                }
            }
            else
            {
                usingRadioMat = true;
            }
        }

        // The same character outside a transition swaps at once; a new character, or one in
        // transition, waits for Update or SetPortraitBools.
        if (inCharacterName == characterName)
        {
            if (portraitState == PortraitState.InTransition)
            {
                changingCharacter = true;
            }
            else
            {
                changingCharacter = false;
            }
        }
        else if (inCharacterName != characterName)
        {
            characterName = inCharacterName;
        }

        var loadedSprite = Tools.LoadSprite(spriteName, box.imagePath, DialogueHandler.instance.loadedSprites);
        if (loadedSprite != portraitSprite)
        {
            portraitSprite = loadedSprite;
        }

        if (!changingCharacter)
        {
            SetPortrait();
        }
    }

    private void SetPortrait()
    {
        if (portraitImage != null && portraitImage.sprite != portraitSprite)
        {
            portraitImage.sprite = portraitSprite;
            if (portraitImage.sprite != null)
            {
                prevSpriteName = portraitImage.sprite.name;
            }

            if (usingRadioMat)
            {
                portraitImage.material = instRadioMaterial;
            }
            else
            {
                portraitImage.material = defaultMaterial;
            }
        }
    }

    public void SetPortraitBools(bool inOnScreen, bool inOnFocus, bool inStartOverride)
    {
        // A pending swap happens now if the portrait is off screen; otherwise moveBackOnScreen
        // makes TriggerTransitionFinished swap the sprite after the portrait leaves and then bring
        // it back.
        if (changingCharacter)
        {
            if (portraitState == PortraitState.OffScreen)
            {
                SetPortrait();
                changingCharacter = false;
            }
            else
            {
                moveBackOnScreen = true;
            }
        }
        else
        {
            SetPortrait();
        }


        // If the focus and on-screen flags are unchanged, the animation is skipped and the state
        // settles at once; startOverride is not updated in that case.
        if (focus == inOnFocus && onScreen == inOnScreen)
        {
            TriggerTransitionFinished();
            return;
        }

        focus = inOnFocus;
        onScreen = inOnScreen;
        startOverride = inStartOverride;
       
        // Focused portraits draw above their siblings, and unfocused ones may drop behind.
        if (focus && onScreen)
        {
            SetOnTop();
        }
        else if (!focus && onScreen)
        {
            DropBack();
        }

        portraitState = PortraitState.InTransition;
    }

    public void SetCharacterName(string charName)
    {
        characterName = charName;
    }

    public string GetCharacterName()
    {
        return characterName;
    }

    public PortraitState GetState()
    {
        return portraitState;
    }

    public bool GetOnScreen()
    {
        return onScreen;
    }

    public void SetOnTop()
    {
        transform.SetAsLastSibling();
    }

    public void DropBack()
    {
        // Only portraits with an ID of 3 or more move behind their siblings.
        if (portraitID < 3)
        {
            return;
        }

        transform.SetAsFirstSibling();
    }

    public bool GetReadyForDialogue()
    {
        if (portraitState != PortraitState.InTransition)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Settles the state after an animation. Off screen counts only when progressToPosition is at
    /// most 0.2; above that the portrait stays InTransition and the box is not notified.
    /// </summary>
    public void TriggerTransitionFinished()
    {
        if (focus)
        {
            portraitState = PortraitState.OnScreenInFocus;
        }
        else if (!onScreen && progressToPosition <= 0.2f)
        {
            // The deferred character swap finishes here and the portrait comes back focused; the
            // box is not notified until that second move ends.
            if (moveBackOnScreen == true)
            {
                moveBackOnScreen = false;
                changingCharacter = false;
                SetPortrait();
                SetPortraitBools(true, true, true);
                return;
            }
            portraitState = PortraitState.OffScreen;
        }
        else if (onScreen)
        {
            portraitState = PortraitState.OnScreenOffFocus;
        }
        else
        {
            portraitState = PortraitState.InTransition;
            return;
        }
        handler.TryEndAnimWait();
    }
}
