/*
 * A Selectable that acts as a stepped slider driven by left and right navigation. The value is
 * stored as a 0 to 1 fraction and mapped into minMaxSliderValues only while stepping. For
 * LeftRight and RightLeft fills, left and right navigation changes the value and returns null so
 * focus stays on the slider. A cooldown counted in unscaled time limits how fast it steps, so it
 * still works while game time is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtendedSlider : Selectable
{
    public Vector2 minMaxSliderValues;
    public float stepAmount;
    public MotionDirection fillDirection;
    public Image handle;
    public Image background;
    protected bool initialized;
    
    public float increaseDecreaseCooldown = 0.1f;
    private float cooldownTimer = 0f;
    protected float currentAmountInPerc;

    private void Start()
    {
        Initialize();
    }

    public virtual void Initialize()
    {
        if (!initialized)
        {
            initialized = true;
        }
    }

    void Update()
    {
        if(cooldownTimer < increaseDecreaseCooldown)
        {
            cooldownTimer += Time.unscaledDeltaTime;
        }
    }

    public virtual void IncreaseDecreaseSlider(bool increase)
    {
        if (cooldownTimer >= increaseDecreaseCooldown)
        {
            cooldownTimer = 0f;
            // Despite its name, currentPercent holds a value in the slider's range. With range 0
            // to 10 and fraction 0.5 it is 5; an increase by a step of 1 gives 6, stored back as
            // 0.6.
            float currentPercent = Mathf.Lerp(minMaxSliderValues.x, minMaxSliderValues.y, currentAmountInPerc);

            if (increase)
            {
                // A step that would pass the limit is skipped, not clamped: at 9.5 with step 1 and
                // max 10 the value stays. The sound plays only on a real step, but the cooldown
                // restarts either way.
                if((currentPercent + stepAmount) <= minMaxSliderValues.y)
                {
                    MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.changeSelectionEffect, null, Vector2.zero, Vector2.zero);
                    currentPercent += stepAmount;
                }
            }
            else
            {
                if((currentPercent - stepAmount) >= minMaxSliderValues.x)
                {
                    MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.changeSelectionEffect, null, Vector2.zero, Vector2.zero);
                    currentPercent -= stepAmount;
                }
            }

            currentAmountInPerc = Mathf.InverseLerp(minMaxSliderValues.x, minMaxSliderValues.y, currentPercent);
            UpdateHandlePosition();
        }
    }

    public virtual void UpdateHandlePosition()
    {
        Vector2 newPos = Vector2.zero;

        if (fillDirection == MotionDirection.LeftRight)
        {
            // The handle's limits are the background's local position plus or minus half its rect
            // width.
            float max = background.transform.localPosition.x + (background.rectTransform.rect.size.x * 0.5f);
            float min = background.transform.localPosition.x - (background.rectTransform.rect.size.x * 0.5f);
            newPos.x = Mathf.Lerp(min, max, currentAmountInPerc);
        }

        // Fill directions other than LeftRight leave the handle at the local origin, and y is
        // always zero.
        handle.transform.localPosition = newPos;
    }

    public override Selectable FindSelectableOnLeft()
    {
        if(fillDirection == MotionDirection.LeftRight)
        {
            IncreaseDecreaseSlider(false);
            return null;
        }
        else if(fillDirection == MotionDirection.RightLeft)
        {
            IncreaseDecreaseSlider(true);
            return null;
        }

        return base.FindSelectableOnLeft();
    }

    public override Selectable FindSelectableOnRight()
    {
        if (fillDirection == MotionDirection.LeftRight)
        {
            IncreaseDecreaseSlider(true);
            return null;
        }
        else if (fillDirection == MotionDirection.RightLeft)
        {
            IncreaseDecreaseSlider(false);
            return null;
        }

        return base.FindSelectableOnRight();
    }

    /// <summary>
    /// Up and down keep the default Selectable navigation.
    /// </summary>
    public override Selectable FindSelectableOnUp()
    {
        return base.FindSelectableOnUp();
    }

    public override Selectable FindSelectableOnDown()
    {
        return base.FindSelectableOnDown();
    }

    public float GetSliderValue()
    {
        return currentAmountInPerc;
    }

    /// <summary>
    /// The value is stored unclamped, so GetSliderValue returns whatever was passed, while Lerp
    /// keeps the handle within the background.
    /// </summary>
    public virtual void SetSliderValue(float inValue)
    {
        if(!initialized)
        {
            Initialize();
        }

        currentAmountInPerc = inValue;
        UpdateHandlePosition();
    }
}
