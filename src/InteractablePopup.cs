/*
 * Shows a prompt over an interactable object. Initialize stores the popup type, owner and offset,
 * activates the popup and, on platforms other than Switch, sets the first Image found to
 * steamSprite. Each frame it hides itself once the owner is destroyed or inactive. Otherwise it
 * follows the owner only between InRange and OutOfRange calls, and only while the owner has an
 * Interactable component.
 */
using UnityEngine;
using UnityEngine.UI;

public class InteractablePopup : MonoBehaviour
{
    public Sprite steamSprite;
    public Sprite xboxSprite;
    protected InteractablePopupHolder.PopupType type;
    protected GameObject owner;
    protected Interactable interactableOwner;
    protected Animator anim;
    protected Vector2 offset;
    /// <summary>
    /// A new popup stays where it is until InRange is called.
    /// </summary>
    private bool updatePos = false;
    [Range(0f, 1f)]
    public float progressToOffset = 1f;

    public virtual void Initialize(InteractablePopupHolder.PopupType inType, GameObject inOwner, Vector2 inOffsetFromOwner)
    {
        type = inType;
        owner = inOwner;
        // If the owner has no Interactable, Update never repositions the popup.
        interactableOwner = owner.GetComponent<Interactable>();
        offset = inOffsetFromOwner;
        gameObject.SetActive(true);
        anim = GetComponent<Animator>();

        if (Application.platform != RuntimePlatform.Switch)
        {
            // The search includes this object and inactive children, so the first Image found may
            // be the popup's own.
            Image buttonPrompt = GetComponentInChildren<Image>(true);

            if(buttonPrompt != null)
            {
                buttonPrompt.sprite = steamSprite;
            }
        }
    }

    protected virtual void Update()
    {
        if(owner == null || !owner.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
        else if (interactableOwner != null && updatePos)
        {
            UpdatePosition();
        }
    }

    protected virtual void UpdatePosition()
    {
        // The popup moves only when Tools.OnCamera accepts the owner's position with 30; otherwise
        // it keeps its last position.
        if(owner != null && MenuController.instance != null && CameraMovement.main != null && Tools.OnCamera(owner.transform.position, 30f))
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(owner.gameObject.transform.position + (Vector3)offset);
            transform.position = MenuController.instance.GetCanvasCamera().ScreenToWorldPoint(screenPos);
        }
    }

    public void OutOfRange()
    {
        updatePos = false;
    }

    public void InRange()
    {
        updatePos = true;
    }

    public InteractablePopupHolder.PopupType GetPopupType()
    {
        return type;
    }

    public GameObject GetOwner()
    {
        return owner;
    }

    public void SetNewOffset(Vector3 newOffeset)
    {
        offset = newOffeset;
    }

    public Animator GetAnim()
    {
        return anim;
    }
}
