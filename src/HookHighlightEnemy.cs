using UnityEngine;
/// <summary>
/// A class for highlighting enemies that can be interacted with by the hook.
/// </summary>
public class HookHighlightEnemy : HookHighlight
{
    private Enemy enemy;
    private void Start()
    {
        base.Start();
        enemy = GetComponent<Enemy>();
    }
    // Update is called once per frame
    new void Update()
    {
        // Check if the enemy is hookable; the base update fades the highlight in or out by the
        // player's distance and the held state.
        if (enemy.hookable)
        {
            base.Update();
        }
        else
            TurnOffAnchorHighlight();
    }
}
