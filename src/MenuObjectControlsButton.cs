/*
 * Lets one button rebind one CustomInput action for keyboard or controller. AssignKey puts the
 * button into listening mode, blocks its sibling buttons through the owning pane and turns menu
 * input off. Update first waits until no key or controller button is held, then takes the next one
 * pressed, stores it and hands control back to the pane. A short unscaled cooldown after binding
 * passes before menu input is switched back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuObjectControlsButton : ExtendedButton
{
    public CustomInput.InputIndex input;
    Text inputText;
    LocalizedText locText;
    bool assigningKey;
    bool waitForAllKeysReleased;
    MenuObjectControlsPane ownerPane;
    ControlType controlType;
    /// <summary>
    /// Infinity means no cooldown is pending; AssignKey sets 0.2 s and Update re-enables menu input
    /// once it reaches zero.
    /// </summary>
    float assignedCooldown = Mathf.Infinity;

    public void Initialize(MenuObjectControlsPane inOwner, ControlType inControlType)
    {
        ownerPane = inOwner;
        controlType = inControlType;
        Text[] ourText = GetComponentsInChildren<Text>(true);
        for (int i = 0; i < ourText.Length; i++)
        {
            if (ourText[i].name.Contains("Key"))
            {
                inputText = ourText[i];
                locText = ourText[i].GetComponent<LocalizedText>();
            }
        }

        if (controlType == ControlType.Keyboard)
        {
            // Only slot 0 is read or written by this class.
            inputText.text = CustomInput.ToString(0, (int)input);
        }
        else
        {
            inputText.text = CustomInput.JoyToString(0, (int)input);
        }
    }

    public void AssignKey()
    {
        inputText.text = string.Empty;
        assigningKey = true;
        // Waiting for release keeps the key or button that triggered AssignKey from being taken as
        // the new binding.
        waitForAllKeysReleased = true;
        ownerPane.BlockOtherButtons(this);
        assignedCooldown = 0.2f;
        // Menu input stays off while listening and through the cooldown that follows the binding.
        MenuInput.SetInputStatus(false);
    }

    void Update()
    {
        switch (controlType)
        {
            case ControlType.Controller:
                ReadControllerBinding();
                break;
            case ControlType.Keyboard:
                ReadKeyboardBinding();
                break;
        }

        // The cooldown only runs once assigning has ended. Example: 0.2 s of unscaled time after a
        // binding (about 12 frames at 60 fps, even while paused), menu input is turned back on and
        // the cooldown reset to infinity. The infinity default never counts down to zero.
        if (assignedCooldown > 0 && !assigningKey)
        {
            assignedCooldown -= Time.unscaledDeltaTime;
        }
        else if (assignedCooldown <= 0 && !MenuInput.instance.active)
        {
            assignedCooldown = Mathf.Infinity;
            MenuInput.SetInputStatus(true);
        }
    }

    void ReadControllerBinding()
    {
        if (assigningKey && !waitForAllKeysReleased)
        {
            // A return of 0 means nothing is pressed; any other value is the pressed code, which
            // is passed to Unbind before being stored for this input.
            int checkingKeys = CustomInput.CheckControllers();
            if (checkingKeys != 0)
            {
                CustomInput.Unbind(checkingKeys);
                CustomInput.SetJoy(0, input, checkingKeys);
                KeyAssigned();
            }
        }
        else if (assigningKey && waitForAllKeysReleased)
        {
            if (CustomInput.CheckControllers() == 0)
            {
                waitForAllKeysReleased = false;
            }
        }
    }

    void ReadKeyboardBinding()
    {
        if (assigningKey && !waitForAllKeysReleased)
        {
            int checkingKeys = CustomInput.CheckKeysDown();
            if (checkingKeys != 0)
            {
                CustomInput.Unbind(checkingKeys);
                CustomInput.Set(0, input, checkingKeys);
                KeyAssigned();
            }
        }
        else if (assigningKey && waitForAllKeysReleased)
        { 
            if (CustomInput.CheckKeysDown() == 0)
            {
                waitForAllKeysReleased = false;
            }
        }
    }

    void KeyAssigned()
    {
        // Keyboard text is written here even for controller buttons, but UnlockAllButtons then
        // calls UpdateButton on every button, which rewrites it with the joystick name.
        inputText.text = CustomInput.ToString(0, (int)input);
        assigningKey = false;
        ownerPane.UnlockAllButtons();
    }

    public void UpdateButton()
    {
        if (controlType == ControlType.Keyboard)
        {
            inputText.text = CustomInput.ToString(0, (int)input);
        }
        else
        {
            inputText.text = CustomInput.JoyToString(0, (int)input);
        }

        // An unbound input reads N/A and is shown instead as the translated, upper-cased prompt.
        if (inputText.text == "N/A")
        {
            inputText.text = LocalizationDictionary.Translate("Enter input", true, false).ToUpper();
        }
    }

    public bool GetAssigningKey()
    {
        return assigningKey;
    }

    public string GetAssignedKey()
    {
        // Always the keyboard name, whatever the control type.
        return CustomInput.ToString(0, (int)input);
    }
}
