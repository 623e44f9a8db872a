/*
 * Keeps a reticle sprite on the mouse position, easing its color and size toward an on or off look
 * while mouse aiming is in use and fading it out otherwise.
 */
using UnityEngine;

public class MouseReticle : MonoBehaviour
{

    public SpriteRenderer sprite;
    public float onSize;
    public Color onColor;
    public float offSize;
    public Color offColor;
    public float camRatio = 0.1f;
    public float lerpSpeed = 1f;


    void Start()
    {
        transform.parent = null; // This is to make the item AFK, otherwise the mouse movements will lag
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (Time.timeScale > 0f)
        {
            transform.position = InputParser.MousePos();
            // The on or off look follows the player's cursor flag; otherwise the target is
            // transparent white.
            Color newColor = (CustomInput.lastWasKeyboard && Cursor.aimWithMouse) ? Player.player.GetCursor() ? onColor : offColor : new Color(1f, 1f, 1f, 0f);
            float newSize = (CustomInput.lastWasKeyboard && Cursor.aimWithMouse) ? Player.player.GetCursor() ? onSize : offSize : 0f;
            // The size follows the camera zoom, e.g. onSize 1, camRatio 0.1 and orthographic size
            // 5 give 0.5.
            newSize *= camRatio * Camera.main.orthographicSize;
            sprite.color = Tools.HSVLerp(sprite.color, newColor, lerpSpeed * Time.deltaTime);
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * newSize, lerpSpeed * Time.deltaTime);
        }
    }
}
