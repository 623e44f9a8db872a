/*
 * Animates two letterbox bars, the child Images named Up and Down, sliding them in and out by
 * height and alpha together. Callers pick the direction with StartTransitionIn or
 * StartTransitionOut. Each frame Update moves a shared 0 to 1 progress value toward that target
 * and applies it to both bars.
 */
using UnityEngine;
using UnityEngine.UI;

public class Letterbox : MonoBehaviour
{
    static Letterbox privInstance;
    public float screenProporion = 0.2f;
    public float transitionSpeed = 0.05f;

    bool fastTransition;
    CanvasScaler canvas;
    Image up;
    Image down;
    float currentValue;
    float privLetterboxValue;
    float loadingPercentage;
    bool isOn;

    public static Letterbox instance
    {
        get
        {
            // Lazy lookup for callers that run before Start; Start then overwrites it with this
            // instance.
            if (privInstance == null)
            {
                privInstance = FindObjectOfType<Letterbox>();
            }
            return privInstance;
        }
    }

    public float extraOffset
    {
        get
        {
            // Ten percent of the canvas reference height, e.g. 108 for a 1080-high reference.
            return canvas.referenceResolution.y * 0.1f;
        }
    }

    public float letterboxValue
    {
        get
        {
            return privLetterboxValue;
        }
    }

    // Use this for initialization
    void Start()
    {
        privInstance = this;
        canvas = FindObjectOfType<CanvasScaler>();

        foreach (Transform child in transform)
        {
            if (child.name == "Up")
            {
                up = child.GetComponent<Image>();
            }
            if (child.name == "Down")
            {
                down = child.GetComponent<Image>();
            }
        }

        Vector2 upSize = up.rectTransform.sizeDelta;
        // Full bar height is half of screenProporion of the reference height: 1080 * 0.2 * 0.5 =
        // 108 units per bar.
        privLetterboxValue = upSize.y = canvas.referenceResolution.y * screenProporion * 0.5f;
    }

    // Update is called once per frame
    void Update()
    {

        if (fastTransition)
        {
            loadingPercentage = 1;
        }
        else if (isOn)
        {
            // Steps by a fixed amount per frame, not per second: at 0.05 a full slide takes 20
            // frames.
            loadingPercentage += transitionSpeed;
        }
        else
        {
            loadingPercentage -= transitionSpeed;
        }
        // Clamping keeps the value in 0..1, so frames past the end leave the bars fully shown or
        // fully hidden.
        loadingPercentage = Mathf.Clamp(loadingPercentage, 0, 1);


        Vector2 upSize = up.rectTransform.sizeDelta;
        upSize.y = letterboxValue * loadingPercentage;
        up.rectTransform.sizeDelta = upSize;
        // Both bars share one size and one colour, so they always move in step.
        down.rectTransform.sizeDelta = upSize;

        Color startingColor = up.color;
        startingColor.a = loadingPercentage;
        up.color = startingColor;
        down.color = startingColor;

    }

    public void StartTransitionIn(bool fast = false)
    {
        isOn = true;
        fastTransition = fast;
    }

    public void StartTransitionOut()
    {
        isOn = false;
        // Clearing fast here lets a letterbox that snapped in still slide out gradually.
        fastTransition = false;
    }

}
