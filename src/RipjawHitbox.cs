/*
 * A Hitbox that skips hits on colliders in its ignoreList and on the Titanus boss. The boss is
 * looked up once and shared by every instance through a static field.
 */
using System.Collections.Generic;
using UnityEngine;

public class RipjawHitbox : Hitbox
{
    public static Titanus boss;
    public List<Collider2D> ignoreList = new List<Collider2D>();
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
        if(boss == null)
        {
            boss = FindObjectOfType<Titanus>();
        }
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    public override void Hit(Hurtbox target)
    {
        // Ignored targets return before base.Hit, so none of the base hit handling runs for them.
        if(ColliderIsIgnorable(target.GetCollider()) || target.gameObject == boss.gameObject)
        {
            return;
        }
        base.Hit(target);
    }
    public bool ColliderIsIgnorable(Collider2D collider)
    {
        for (int i = 0; i < ignoreList.Count; i++)
        {
            // Null entries are skipped, so a null collider never counts as ignored.
            if(ignoreList[i] != null && ignoreList[i] == collider)
            {
                return true;
            }
        }
        return false;
    }
}
