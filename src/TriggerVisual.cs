/*
 * Tints the attached SpriteRenderer every frame with onColor or offColor, following the sibling
 * Trigger's IsActive state. In Start it removes itself if either component is missing.
 */
using UnityEngine;

public class TriggerVisual : MonoBehaviour {
    public Color onColor;
    public Color offColor;
    private Trigger myTrigger;
    private SpriteRenderer mySprite;

	void Start () {
	    myTrigger = GetComponent<Trigger>();
        mySprite = GetComponent<SpriteRenderer>();
        if(myTrigger==null || mySprite==null) {
            Destroy(this);
        }
	}
	
	void Update () {
        mySprite.color = myTrigger.IsActive() ? onColor : offColor;
	}
}
