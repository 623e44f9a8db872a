/*
 * Switches to targetLevel when the countdown runs out; when skippable, the plus button skips it.
 * In credits mode it also leaves once this object rises above y = 10, first rolling back dialogue
 * variables and setting gameCompleted.
 */
using UnityEngine;

public class LoadLevel : MonoBehaviour
{
    public float countdown;
    public string targetLevel;
    public bool skippable = false;
    public bool credits = false;

    private void Update()
    {
        countdown -= Time.deltaTime;

        if (skippable && InputParser.PlusDown(1))
        {
            countdown = 0;
        }

        if (countdown <= 0)
        {
            GameManager.instance.CreateTransition(targetLevel, false);
        }

        if (credits)
        {
            if (transform.position.y > 10)
            {
                DialogueHandler.instance.RollBackVariables();
                SaveManager.Set("gameCompleted", true);
                GameManager.instance.CreateTransition(targetLevel, false);
            }
        }
    }
}
