/*
 * Shows an interaction prompt on this object once the player has stayed within distanceUntilActive
 * for longer than timeUntilShown, and hides it again when the player moves out of range.
 * FixedUpdate runs the timer and picks between CheckForPrompt, which reuses or spawns the prompt
 * object, and ResetButtonPrompt, which closes it through its Animator's "Open" flag or by
 * deactivating it. promptActive keeps the prompt from being shown again every physics step while
 * it is already up.
 */
using UnityEngine;


public class ButtonPrompt : MonoBehaviour
{
    [Header("Triggers")]
    [Tooltip("How long does the player have to stand by the object before the prompt appears, if 0 it will appear immediately")]
    public float timeUntilShown;
    [Tooltip("How close does the player have to be to the object for the timer to start. If 0 then it will always be active")]
    public int distanceUntilActive;

    [Header("Sprite Settings")]
    public GameObject spritePrefab;
    public Vector2 SpritePos;
    public Vector2 SpriteScale;

    float timeCounter;
    bool promptActive;

    [HideInInspector]
    public GameObject spawnedButtonPrompt;
    GameObject spawnedButtonParticle;
    public GameObject countdownParticleEffect;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void FixedUpdate()
    {
        // A distance is never less than 0, so a zero range always falls through to the next branch
        // and shows the prompt without waiting.
        if (Vector3.Distance(Player.player.transform.position, gameObject.transform.position) < distanceUntilActive && !promptActive)
        {
            // With timeUntilShown 0, the first step in range still adds one step of time (0 <= 0),
            // and the prompt shows on the next step.
            if (timeCounter <= timeUntilShown)
            {
                timeCounter += Time.deltaTime;
            }
            else
            {
                CheckForPrompt();
            }
        }
        else if(distanceUntilActive == 0 && !promptActive)
        {
            CheckForPrompt();
        }

        else if (Vector3.Distance(Player.player.transform.position, gameObject.transform.position) > distanceUntilActive && timeCounter != 0f)
        {
            ResetButtonPrompt();
        }



    }

    public void ResetButtonPrompt()
    {
        promptActive = false;
        if (spawnedButtonPrompt != null)
        {
            if (spawnedButtonPrompt.GetComponent<Animator>())
            {
                spawnedButtonPrompt.GetComponent<Animator>().SetBool("Open", false);
            }
            else
            {
                spawnedButtonPrompt.SetActive(false);
            }
        }
      
        timeCounter = 0f;
    }

    void CheckForPrompt()
    {
        promptActive = true;
        if (spawnedButtonPrompt != null)
        {
            if (spawnedButtonPrompt.GetComponent<Animator>())
            {
                spawnedButtonPrompt.GetComponent<Animator>().SetBool("Open", true);
            }
            // This runs even when an Animator is present, so a prompt that was hidden by
            // deactivation comes back either way.
            spawnedButtonPrompt.SetActive(true);
        }
        else
        {
            SpawnSprite();
        }
        
    }

    void SpawnSprite()
    {
        // The prompt is parented to this object, so SpritePos and SpriteScale are local values;
        // each Vector2 converts with its z set to 0.
        spawnedButtonPrompt = Instantiate(spritePrefab, gameObject.transform);
        spawnedButtonPrompt.transform.localPosition = SpritePos;
        spawnedButtonPrompt.transform.localScale = SpriteScale;
        spawnedButtonPrompt.name = "Interact Sprite" + gameObject.name;
        if (spawnedButtonPrompt.GetComponent<Animator>())
        {
            spawnedButtonPrompt.GetComponent<Animator>().SetBool("Open", true);
        }
    }

    public ParticleSystem GetParticle()
    {
        if (spawnedButtonParticle != null)
        {
            return spawnedButtonParticle.GetComponent<ParticleSystem>();
        }
        return null;
    }

}
