/*
 * Moves and resizes a highlight frame onto the element that MenuInput has selected, and shows it
 * only for MenuButtons whose behavior sets useSelector. When the selection changes, Update
 * reparents the frame beside the new element and sets a target position and a size 35 units larger
 * on each axis. Every frame it then eases the position and size toward those targets in unscaled
 * time. Activate shows or hides the frame through its alpha, and hiding forgets the last
 * selection, so the next selection restarts the move.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSelector : MonoBehaviour
{
    public AnimationCurve movementCurve;
    public AnimationCurve sizeCurve;
    public GameObject currentlySelecting;
    
    public float movementLength;
    public float sizeChangeLength;
    public bool active;

    Selectable prevSelectable;
    Color onColor = Color.white;
    

    Image frame;
    Image background;

    float movementTimer;
    float sizeChangeTimer;

    Vector3 startPos;
    Vector3 endPos;
    Vector2 startSize;
    Vector2 endSize;

    void Start()
    {
        Image[] images = GetComponentsInChildren<Image>();

        // This relies on GetComponentsInChildren order: the first Image found is the background
        // and the second is the frame.
        frame = images[1];
        background = images[0];
    }

    // Update is called once per frame
    void Update()
    {
        if (MenuInput.instance.active && MenuInput.instance.GetCurrentSelectedObject() != null)
        {
            // Activate runs every frame, and a false result clears prevSelectable, so the block
            // below is skipped for elements without useSelector.
            if (CheckSelectedObject()) Activate();
            else Activate(false);

            if (prevSelectable != MenuInput.instance.GetCurrentSelectedObject() && active)
            {
                movementTimer = 0;
                sizeChangeTimer = 0;
                prevSelectable = MenuInput.instance.GetCurrentSelectedObject();

                // SetAsFirstSibling and then one step up leave the frame at sibling index 1, drawn
                // after the first sibling and before the rest.
                if (transform.parent != prevSelectable.transform.parent)
                {
                    transform.SetParent(prevSelectable.transform.parent);
                    transform.SetAsFirstSibling();
                    transform.SetSiblingIndex(transform.GetSiblingIndex() + 1);
                }

                endPos = prevSelectable.transform.position;
                endSize = prevSelectable.image.rectTransform.sizeDelta;
                // e.g. a 200 by 50 element gives a 235 by 85 target.
                endSize.x += 35;
                endSize.y += 35;

                startPos = transform.position;
                startSize = background.rectTransform.sizeDelta;
            }
        }
        else
        {
            Activate(false);
        }

        if (transform.position != endPos)
        {
            movementTimer += Time.unscaledDeltaTime;
            // Each frame lerps from the current position rather than startPos, with a curve value
            // of elapsed time over movementLength, so the approach compounds until the curve
            // reaches 1.
            transform.position = Vector3.Lerp(transform.position, endPos, movementCurve.Evaluate(movementTimer / movementLength));
        }        

        // Only the background size is compared; the frame follows with the same factor.
        if (background.rectTransform.sizeDelta != endSize)
        {
            sizeChangeTimer += Time.unscaledDeltaTime;
            background.rectTransform.sizeDelta = Vector3.Lerp(background.rectTransform.sizeDelta, endSize, sizeCurve.Evaluate(sizeChangeTimer / sizeChangeLength));
            frame.rectTransform.sizeDelta = Vector3.Lerp(frame.rectTransform.sizeDelta, endSize, sizeCurve.Evaluate(sizeChangeTimer / sizeChangeLength));
        }

        if (prevSelectable != null) currentlySelecting = prevSelectable.gameObject;
    }

    bool CheckSelectedObject() // Checks to see if the current game object has a single value to go through
    {
        Selectable currentObject = MenuInput.instance.GetCurrentSelectedObject();

        if (currentObject != null && currentObject is MenuButton)
        {
            MenuButton objectAsButton = (MenuButton)currentObject;
            if (objectAsButton != null && objectAsButton.GetButtonBehavior() != null)
            {
                if (objectAsButton.GetButtonBehavior().useSelector)
                {
                    return true;
                }
            }
            
        }
        return false;
    }

    public void Activate(bool on = true)
    {
        active = on;
        if (on)
        {
            frame.color = new Color(frame.color.r, frame.color.g, frame.color.b, 1);
        }
        else
        {
            frame.color = new Color(frame.color.r, frame.color.g, frame.color.b, 0);
            // Clearing this makes the next shown frame treat the same selection as new and restart
            // its move.
            prevSelectable = null;
        }
    }

    public void Reset()
    {
        transform.SetParent(MenuController.instance.transform);
        background.rectTransform.sizeDelta = new Vector2 (0,0);
        frame.rectTransform.sizeDelta = new Vector2(0,0);
    }

    public void UpdateColors(MenuColors newColors)
    {

    }
}
