/*
 * Moves a spawned shot in a straight line at the direction and speed its spawner sets.
 */
using UnityEngine;

public class HanchoProjectileBehaviour : MonoBehaviour
{
    #region Variables

    private float speed;
    private Vector2 direction;

    #endregion

    #region MonoBehaviour built-ins

    private void Start()
    {
        
    }

    private void Update()
    {
        // Translate works in local space, which matches world space for shots spawned unrotated.
        transform.Translate(direction * speed * Time.deltaTime);
    }

    #endregion

    public void SetDirection(Vector2 direction)
    {
        this.direction = direction;
    }

    public void SetSpeed(float speed)
    {
        this.speed = speed;
    }
}
