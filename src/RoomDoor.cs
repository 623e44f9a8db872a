/*
 * Moves the player between doors in the same scene. ReadyTeleport starts a transition with an
 * empty scene name and a 0.5 s countdown, and when Update runs the countdown out, the player is
 * placed at targetDoor and the camera refocuses. Initialize pairs doors of the same color when no
 * target is set.
 */
using UnityEngine;

public class RoomDoor : MonoBehaviour
{
    public RoomDoor targetDoor;

    public DoorColor doorColor = DoorColor.None;

    private float transitionWait;

    public void Initialize()
    {
        if (doorColor != DoorColor.None && targetDoor == null)
        {
            RoomDoor[] allDoors = GameObject.FindObjectsOfType<RoomDoor>();
            foreach (RoomDoor rD in allDoors)
            {
                // If several other doors share the color, the last one found becomes the target.
                if (rD.doorColor == doorColor && rD != this)
                {
                    targetDoor = rD;
                }
            }
        }
    }

    private void Update()
    {
        if (transitionWait > 0)
        {
            transitionWait -= Time.deltaTime;
            if (transitionWait <= 0)
            {
                TeleportPlayer();
            }
        }
    }

    public void ReadyTeleport()
    {
        // transitionWait of 0 means no teleport is pending, so calls during the wait are ignored.
        if (targetDoor != null && transitionWait == 0)
        {
            GameManager.instance.CreateTransition(string.Empty, false);
            transitionWait = .5f;
        }
    }

    public void TeleportPlayer()
    {
        if (targetDoor != null)
        {
            Player.player.transform.position = targetDoor.transform.position;
            CameraMovement.main.FocusOnPlayer();
            transitionWait = 0;
        }
    }


    public enum DoorColor
    {
        Red,
        Blue,
        Green,
        Yellow,
        None
    }
}
