/*
 * Acts as a goo eraser: every collider entering this object's trigger goes to
 * GooManager.DestroyGoo, which removes it only when it carries a GooTile.
 */
using UnityEngine;

public class GooCleaner : MonoBehaviour
{
    private Collider2D col;

    private void Start()
    {
        col = GetComponent<Collider2D>();
        if (col == null)
        {
            col = GetComponentInChildren<Collider2D>();
            if (col == null && transform.parent != null)
                col = GetComponentInParent<Collider2D>();
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        GooManager.instance.DestroyGoo(col.gameObject);
    }
}
