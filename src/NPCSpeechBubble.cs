using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An NPC's prompt bubble: shows the alert sprite while the NPC has news and opens its options menu.
/// </summary>
public class NPCSpeechBubble : InteractablePopup
{
    public NPCSpeechOptions speechOptionsPrefab;
    public Image bubbleImage;
    public Sprite speechSprite;
    public Sprite alertSprite;

    public override void Initialize(InteractablePopupHolder.PopupType inType, GameObject inOwner, Vector2 inOffsetFromOwner)
    {
        base.Initialize(inType, inOwner, inOffsetFromOwner);
        ChangeSprite(GetAlert());
    }

    /// <summary>
    /// Spawns the options menu beside the bubble, on the same canvas, for the owning NPC.
    /// </summary>
    public NPCSpeechOptions SpawnSpeechOptions(NPC.InteractOptions options)
    {
        NPCSpeechOptions spawned = Instantiate(speechOptionsPrefab, transform.parent);
        spawned.transform.position = transform.position;
        spawned.Initialize((NPC)interactableOwner, this, options);
        return spawned;
    }

    public void ChangeSprite(bool alert)
    {
        if (bubbleImage != null)
        {
            bubbleImage.sprite = alert ? alertSprite : speechSprite;
        }
    }

    /// <summary>
    /// The owning NPC's alert, which its state options set before or after the bubble spawns.
    /// </summary>
    public bool GetAlert()
    {
        return ((NPC)interactableOwner).GetAlertPopup();
    }
}
