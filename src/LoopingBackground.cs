/*
 * Scrolls a row of sprites left at movingSpeed and wraps each one to the far end of the row. This
 * makes a background that never ends.
 */
using UnityEngine;

public class LoopingBackground : MonoBehaviour {
    public SpriteRenderer[] scrollingBackgrounds;
    public float movingSpeed = 1;

    [Tooltip("how many samples of the sprite should be translated to the back before it goes to the front?")]
    public int spriteExtension = 1;

    // Use this for initialization
    void Start()
    {
        // Sprite i starts at (i - spriteExtension) sprite widths from this object; for example,
        // with 3 sprites and extension 1, the offsets are -1, 0 and +1 widths.
        int j = -spriteExtension;
        for (int i = 0; i < scrollingBackgrounds.Length; i++)
        {
            scrollingBackgrounds[i].transform.position = new Vector3(scrollingBackgrounds[i].bounds.extents.x * 2 * j + this.transform.position.x, scrollingBackgrounds[i].transform.position.y, 0);
            j++;
        }
    }

    // Update is called once per frame
    void Update()
    {
        MoveSprites();
    }

    void MoveSprites()
    {
        for (int i = 0; i < scrollingBackgrounds.Length; i++)
        {
            scrollingBackgrounds[i].transform.position -= new Vector3(1, 0, 0)* Time.deltaTime * movingSpeed;
            //move the left sprites to the back
            if (scrollingBackgrounds[i].transform.position.x - transform.position.x < -spriteExtension * scrollingBackgrounds[i].bounds.extents.x * 2)
            {
                // Jumping by Length widths keeps the spacing even only when all sprites share one
                // width.
                scrollingBackgrounds[i].transform.position += new Vector3(scrollingBackgrounds.Length * scrollingBackgrounds[i].bounds.extents.x * 2, 0, 0); //The sprite is swapped to the back
            }
        }
    }
}
