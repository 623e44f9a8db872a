/*
 * A Collectable with a card ID and a shared static list of positions; its overrides only defer to
 * the base behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class Card : Collectable {
    public int cardID = 1;
    public static List<Vector2> collectedCards = new List<Vector2>();

    protected override void Initialize() {
        base.Initialize();
    }

    protected override void HitEffect(Collider2D col) {
        base.HitEffect(col);
    }
}
