/*
 * Defeated-boss enemy whose damage reaction reveals three orbs and replays the Hit animation.
 */
using UnityEngine;

public class HanchoDefeated : Enemy
{
    #region Variables

    public GameObject orb1;
    public GameObject orb2;
    public GameObject orb3;

    [Header("Hancho Defeated")]
    public float maxSpeed = 5f;
    public float decayRate = 1f;
    private float speedMult = 1f;

    #endregion

    #region MonoBehaviour built-ins

    private void Update()
    {
    }

    public override void Damage()
    {
        // The orbs switch on only while the first is inactive, so once they are shown later hits
        // just replay Hit.
        if (!orb1.activeSelf)
        {
            if (orb1 != null)
            {
                orb1.SetActive(true);
            }

            if (orb2 != null)
            {
                orb2.SetActive(true);
            }

            if (orb3 != null)
            {
                orb3.SetActive(true);
            }
        }

        anim.Play("Hit");
    }

    #endregion
}
