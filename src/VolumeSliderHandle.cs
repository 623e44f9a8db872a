/*
 * Updates a volume slider handle's visuals. Initialize finds the parent slider, the counter text
 * and the frame and volume-off images, and must run before the other methods. UpdateVisual
 * switches between a numbered state and a muted state, and UpdateColors tints whichever state is
 * showing according to selection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VolumeSliderHandle : MonoBehaviour
{
    /// <summary>
    /// Index 0 is the tint used when unselected and index 1 the tint used when selected, as picked
    /// in UpdateColors.
    /// </summary>
    public Color[] tintShades = new Color[2];

    public Sprite[] handleFrameSprites = new Sprite[2];
    public Color[] frameColor = new Color[2];

    // otherside values to change
    private Text counter;
    private Image frame;
    private Image volOffImage;

    //tie back for an update
    private ExtendedSlider slider;


    public void Initialize()
    {
        slider = GetComponentInParent<ExtendedSlider>();

        counter = GetComponentInChildren<Text>(true);


        Image[] imageArray = GetComponentsInChildren<Image>(true);

        foreach(Image image in imageArray)
        {
            if (image.name.Contains("Frame"))
            {
                frame = image;
            }
            else if (image.name.Contains("VolumeIcon"))
            {
                volOffImage = image;
            }
        }
    }

    public void UpdateVisual(int volAmount)
    {
        Debug.Log(volAmount.ToString());
        if (volAmount > 0)
        {
            // The numbered layout is only restored when leaving the muted state, so repeated
            // positive values just update the counter text.
            if (volOffImage.gameObject.activeSelf)
            {
                volOffImage.gameObject.SetActive(false);
                frame.color = frameColor[0] * tintShades[1];
                frame.sprite = handleFrameSprites[0];
                counter.gameObject.SetActive(true);
            }

            counter.text = volAmount.ToString();
        }
        else
        {
            counter.gameObject.SetActive(false);
            frame.sprite = handleFrameSprites[1];
            frame.color = frameColor[1] * tintShades[1];
            volOffImage.gameObject.SetActive(true);
        }
    }

    public void UpdateColors(bool selected)
    {
        // Turns selection into an array index: false picks element 0 and true picks element 1.
        int selectedBool = selected ? 1 : 0;

        // In the muted state, frame color index 1 tints the frame and index 0 tints the icon;
        // otherwise index 0 tints both frame and counter.
        if (volOffImage.gameObject.activeSelf)
        {
            volOffImage.color = frameColor[0] * tintShades[selectedBool];
            frame.color = frameColor[1] * tintShades[selectedBool];
        }
        else
        {
            frame.color = frameColor[0] * tintShades[selectedBool];
            counter.color = frameColor[0] * tintShades[selectedBool];
        }

    }



}
