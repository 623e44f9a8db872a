using UnityEngine;
using System.Collections.Generic;

public class HookHighlight : MonoBehaviour 
{
	private PhysObject phys;
	[Header("Hook highlight")]
	public GameObject prefabHighlight;
	[Header("Connect effect")]
	public string onEnterEffect;
	private SpriteRenderer[] sprites;
	/// <summary>
	/// Static and shared by every highlight, so it is set once from the first SpringHook found and
	/// stays nonzero afterwards.
	/// </summary>
	protected static float distance;

	private Dictionary<SpriteRenderer, Animator> animatorHash = new Dictionary<SpriteRenderer, Animator>();
																												
																												
	private const float arrowShowtime = 0.8f; // so the arrow doesn't flicker as soon as the player is in the zone for a frame it stays up for this long 
	private float arrowTimer = arrowShowtime; 
	private bool lockArrow = false;

	private bool tweening = false;

	private bool enableArrow;
	private bool initialized = false;

	private GameObject spawnedHighlight = null;

	private System.Action turnOnCallback;
	private System.Action turnOffCallback;

	private const string hookTag = "HookIndicator";

	private float alpha = 0.05f;

	private ArrowIndicator arrow = null;

	private EffectTrigger effectTrigger; //attached to arrow indicator

	private Anchor anchor = null;

	private static SpringHook springHook;

	protected void Start()
	{
		phys = GetComponent<PhysObject>();

		if(springHook == null)
		{
			springHook = FindObjectOfType<SpringHook>();
		}

		if(prefabHighlight == null)
		{
			// Start needs a SpringHook in the scene when no highlight prefab is assigned;
			// springHook is also static and reused across instances.
			springHook.FetchDefaultHighlight();
			prefabHighlight = springHook.defaultHighlight;
		}

		GameObject obj = Instantiate(prefabHighlight) as GameObject;
		obj.transform.parent = this.transform;
		obj.transform.localPosition = Vector3.zero;
		spawnedHighlight = obj;


		//the interactable range should be max range for hook - some spacing
		if(distance == 0)
		{
			// Half a unit under the hook's reach, so the highlight appears only where a hook can
			// actually connect.
			distance = FindObjectOfType<SpringHook>().maxDist - 0.5f;
		}

		arrow = obj.GetComponentInChildren<ArrowIndicator>();
		effectTrigger = obj.GetComponent<EffectTrigger>();
		anchor = GetComponent<Anchor>();

		enableArrow = MayEnableArrow();



		// The arrow starts inactive and only returns if MayEnableArrow allows it, so non-arrow
		// objects never show it.
		arrow.gameObject.SetActive(false); //turn it off to start then turn it back on if the arrow is enabled
		if (enableArrow)
			arrow.gameObject.SetActive( true );


		SpriteRenderer arrowSprite = arrow.GetComponent<SpriteRenderer>();
		Color arrowC = arrowSprite.color;
		// The arrow is active but fully transparent until faded in.
		arrowC.a = 0.0f;
		arrowSprite.color = arrowC;

		sprites = obj.GetComponentsInChildren<SpriteRenderer>();

		//set them all to alpha = 0
		Color c;
		for(int k = 0; k < sprites.Length; ++k)
		{
			// The highlight's own sprites are faded out; the host's sprite is nulled so later
			// loops never alter it.
			if (sprites[k].gameObject != this.gameObject) //exclude the enemy sprite
			{
				c = sprites[k].color;
				c.a = 0.0f;
				sprites[k].color = c;
			}
			else
			{
				sprites[k] = null;
			}
		}

		initialized = true;
	}


	protected void Update()
	{
		// Turning on stops once alpha reaches 1; turning off stops once alpha reaches 0, so
		// neither fade reruns each frame.
		if (Tools.QuickDist(transform.position, Player.player.transform.position) < distance && alpha < 1.0f && !phys.GetHeld() && phys.hookable)
		{
			TurnOnAnchorHighlight();
		}
		else if ((Tools.QuickDist(transform.position, Player.player.transform.position) > distance || phys.GetHeld() || !phys.hookable) )
		{
			if(alpha > 0.0f) // prevents from spamming
				TurnOffAnchorHighlight();
		}

		KeepArrowDisplaying(); //if the player has done the action where the arrow should appear, make it appear a little bit while they're in the zone

		// only update this stuff if the highlight is on
		if(alpha != 0.0f)
		{


			//if the player is touching the enemy, just set the arrow to invisible
			if (phys.GetHeld())
			{
				lockArrow = true;
				arrowTimer = 0.0f;
			}

			if (!lockArrow)
				ShowDirectionalArrow();

			// Being the player's grab target snaps alpha back to 0.05, so the fade restarts from
			// near invisible.
			if (Player.player.GetGrabTar() == phys)
				alpha = 0.05f;

			for(int i = 0; i < sprites.Length; ++i)
			{
				if (sprites[i] != null && sprites[i].gameObject.tag == hookTag && sprites[i].gameObject != arrow.gameObject)
				{
					// Resetting parent rotation keeps indicators upright when the host rotates.
					sprites[i].transform.parent.rotation = Quaternion.identity;
				}
			}
		}

	}

	private void KeepArrowDisplaying()
	{
		if(arrowTimer < arrowShowtime)
		{
			arrowTimer += Time.deltaTime;
		}
		else
		{
			lockArrow = false;
		}
	}
	public void TurnOnAnchorHighlight()
	{
		if (spawnedHighlight != null)
			spawnedHighlight.transform.localScale = Vector3.one;

		// At 2 per second a full fade from 0 to 1 takes half a second.
		alpha = Mathf.MoveTowards(alpha, 1.0f, 2f * Time.deltaTime);
		Color c;
		for(int k = 0; k < sprites.Length; ++k) //update sprites
		{
			
			if (sprites[k] != null && sprites[k].gameObject.tag == hookTag)
			{
				c = sprites[k].color; // retrieve the color
				c.a = alpha; // edit alpha
				sprites[k].color = c; // update color
			}
		}
	}

	public void TurnOffAnchorHighlight()
	{

		alpha = Mathf.MoveTowards(alpha, 0.0f, 2f * Time.deltaTime);
		Color c;
		for (int k = 0; k < sprites.Length; ++k) //update sprites
		{
			
			if (sprites[k] != null && sprites[k].gameObject.tag == hookTag)
			{
				c = sprites[k].color; // retrieve the color
				c.a = alpha; // edit alpha
				sprites[k].color = c; // update color
			}
		}
	}

	private void ShowDirectionalArrow()
	{
		if (enableArrow)
		{
			// Only objects without an Anchor reach the branches below, so the two anchor branches
			// never run.
			if (arrow != null && anchor == null)
			{
				if (anchor != null && (anchor.overrideXVel || anchor.overrideYVel) )
				{
					Vector3 dir = this.transform.position - Player.player.transform.position;
					if (anchor.overrideXVel)
						dir.x = anchor.xOverride * ( anchor.useFacingForX? Mathf.Sign(dir.x) : 1);
					if (anchor.overrideYVel)
						dir.y = anchor.yOverride;

					dir.z = 0;

					// Vector2.Angle is unsigned 0 to 180; multiplying by the sign of -dir.x
					// rotates left for targets on the right, matching Unity's counterclockwise z.
					arrow.gameObject.transform.rotation = Quaternion.Euler( 0, 0, Vector2.Angle( Vector3.up, dir) * Mathf.Sign(-dir.x));

				}
				else if (anchor != null && anchor.zipline != null)
				{
					Vector3 dir = anchor.zipline.movements[anchor.zipline.movements.Length - 1].waypoint.position - transform.position;

					dir.z = 0;
					arrow.gameObject.transform.rotation = Quaternion.Euler( 0, 0, Vector2.Angle( Vector3.up, dir) * Mathf.Sign(-dir.x));

				}
				else
				{
					//turn on arrow
					if (!arrow.gameObject.activeSelf)
						arrow.gameObject.SetActive(true);

					//point the arrow
					Vector3 dir = this.transform.position - Player.player.transform.position;
					dir.z = 0;
					arrow.gameObject.transform.rotation = Quaternion.Euler(0, 0, Vector2.Angle(Vector3.up, dir) * Mathf.Sign(-dir.x));
				}
			}
		}
	}


	//returns true if the point of the arrow should display
	private bool MayEnableArrow()
	{

		// The arrow is limited to static, hookable, heavy or immovable objects without an Anchor.
		if(phys.GetRB().bodyType == RigidbodyType2D.Static && phys.hookable)
		{
			if(phys.weight == PhysObject.Weight.Heavy || phys.weight == PhysObject.Weight.Immovable) //only do the arrow indicator for non-movable objects
			{
				if(anchor == null) //	NOT A POINT, so it isn't a rotation affordance or a swing point
				{
						return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// These calls step the fade only one frame; Update continues it.
	/// </summary>
	private void OnEnable()
	{
		if(initialized)
		{
			TurnOnAnchorHighlight();
		}
	}

	private void OnDisable()
	{
		if(initialized)
		{
			TurnOffAnchorHighlight();
		}
	}
}
