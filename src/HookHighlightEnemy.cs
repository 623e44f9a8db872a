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
    void Update()
    {
        // Check if the enemy is hookable.
        if (enemy.hookable)
        {
            TurnOnAnchorHighlight();
        }
    }
}
