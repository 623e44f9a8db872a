/*
 * Shows a canvas sprite when the player, measured at this object's height, comes within a set
 * distance while still behind this object in its facing direction. A second distance hides it
 * again. The sprite is created on the first trigger and reactivated later. A lockout stops it from
 * re-arming until the player moves level with or past this object.
 */
using UnityEngine;

public class SpawnSpriteFromDistance : MonoBehaviour
{
    [Tooltip("A spawn offset from the center of the canvas space, this means the center of the screen is (0,0), assume that everything that is done on the right side will be fipped in code automatically")]
    public Vector2 spawnOffsetFromScreenCenter;

    public GameObject spawnSprite;

    /// <summary>
    /// x is the distance that shows the sprite and y the distance used to hide it; the hide check
    /// only runs when the show check fails.
    /// </summary>
    public Vector2 effectDistances;
    public bool movingRight;

    private Canvas canvas;


    private bool canActivateSprite;
    private bool spawnLockOut;
    private bool spriteActive;

    private GameObject spawnedSpriteHolder;

    private void Start()
    {
        // Uses the first active Canvas found in the scene as the parent for the spawned sprite.
        canvas = FindObjectOfType<Canvas>();
    }


    private void Update()
    {
        // check our orientation to the source
        if (Vector3.Dot(movingRight ? transform.right : -transform.right, (transform.position - new Vector3(Player.player.transform.position.x, transform.position.y, 0)).normalized) > 0)
        {
            // if we are also spawned then we wont spawn this sprite again
            if(!spawnLockOut && !canActivateSprite)
            {
                canActivateSprite = true;
            }
        }
        else
        {
            // if we were locked out, we arent anymore since we moved out of distance
            if (spawnLockOut)
            {
                spawnLockOut = false;
            }
        }

        // if we are in the distance specified
        if (Tools.QuickDist(new Vector2(Player.player.transform.position.x, transform.position.y), transform.position) < effectDistances.x && canActivateSprite)
        {
            bool newSpriteSpawned = false;
            if(canvas != null && spawnedSpriteHolder == null)
            {
                   spawnedSpriteHolder = Instantiate(spawnSprite, canvas.transform);
                newSpriteSpawned = true;
            }
            else if(canvas != null && spawnedSpriteHolder != null)
            {
                spawnedSpriteHolder.SetActive(true);
            }

            canActivateSprite = false;
            spawnLockOut = true;

            // set the tooltip position based on our screen from (0, 0)
            if (spawnedSpriteHolder.transform is RectTransform)
            {
                RectTransform tempRect = spawnedSpriteHolder.GetComponent<RectTransform>();
                // Mirrors the x offset when facing left; for example, an offset of (200, 50)
                // becomes (-200, 50).
                tempRect.anchoredPosition = new Vector2(spawnOffsetFromScreenCenter.x * (movingRight ? 1 : -1), spawnOffsetFromScreenCenter.y);
            }

        }
        else if(Tools.QuickDist(new Vector2(Player.player.transform.position.x, transform.position.y), transform.position) < effectDistances.y)
        {
            if (spawnedSpriteHolder != null)
            {
                spawnedSpriteHolder.SetActive(false);
            }
        }
    }
}
