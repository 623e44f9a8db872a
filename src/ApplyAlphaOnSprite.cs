/*
 * Fades the alpha of the SpriteRenderers on a holder object and its children by following a curve.
 * It moves forward along the curve while a Trigger reports active and back along it when the
 * Trigger does not.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplyAlphaOnSprite : MonoBehaviour
{
    [Header("Required references")]
    public Trigger activator;
    public GameObject spritesHolder;

    [Header("Settings")]
    public AnimationCurve transparencyBehaviour;
    [Range(0f, 10f)]
    public float changeSpeed = 0.05f;

    private bool transparencyOn = false;
    /// <summary>
    /// Position on transparencyBehaviour, clamped to 0..1. It steps by changeSpeed every frame, so
    /// a speed of 0.05 crosses the whole curve in 20 frames.
    /// </summary>
    private float curveIndex = 0.0f;

    private List<SpriteRenderer> sprites = new List<SpriteRenderer>();

    private void Start()
    {
        if (spritesHolder.GetComponent<SpriteRenderer>() != null)
        {
            sprites.Add(spritesHolder.GetComponent<SpriteRenderer>());
        }
        SpriteRenderer[] spritesInChildren = spritesHolder.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprite in spritesInChildren)
        {
            sprites.Add(sprite.GetComponent<SpriteRenderer>());
        }
    }

    private void Update()
    {
        if (activator != null)
        {
            // Without an activator, transparencyOn keeps its initial false value, so curveIndex
            // settles at 0.
            transparencyOn = activator.IsActive();
        }

        if (transparencyOn == true)
        {
            curveIndex += changeSpeed;
        }
        else
        {
            curveIndex -= changeSpeed;
        }

        curveIndex = Mathf.Clamp(curveIndex, 0.0f, 1.0f);

        for (int i = 0; i < sprites.Count; ++i)
        {
            Color spriteAlphaColor = sprites[i].color;
            spriteAlphaColor.a = transparencyBehaviour.Evaluate(curveIndex);
            sprites[i].color = spriteAlphaColor;
        }
    }
}
