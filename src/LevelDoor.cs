/*
 * Lets the player leave the level through a door: touching its trigger marks it in the shared
 * static playerInDoor, and while it is marked, pushing right without aiming starts a transition to
 * targetScene.
 */
using UnityEngine;

public class LevelDoor : MonoBehaviour
{
    public static LevelDoor playerInDoor;

    public string targetScene;

    // Update is called once per frame
    void Update()
    {
        if(playerInDoor == this)
        {
            // The mark is cleared if the player is more than 5 units away, even when no trigger
            // exit arrives.
            if(Vector3.Distance(transform.position, Player.player.transform.position) > 5)
            {
                playerInDoor = null;
            }

            if(Player.player.GetPlayerIn().currMove.x > 0 && !Player.player.CheckActState(Player.ActionState.Aiming))
            {
                ChangeLevel();
            }
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            playerInDoor = this;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            playerInDoor = null;
        }
    }

    void ChangeLevel()
    {
        GameManager.instance.CreateTransition(targetScene, false);
    }
}
