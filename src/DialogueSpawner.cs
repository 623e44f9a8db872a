/*
 * Serializable description of one dialogue to start: box type, source file and conversation,
 * timing, placement and what happens afterwards. CallSpawnDialogue fills unset values from
 * DialogueHandler defaults and then passes itself to DialogueHandler.SpawnDialogue.
 */
using UnityEngine;

[System.Serializable]
public class DialogueSpawner
{
    public DialogueHandler.BoxType boxType;
    public string XMLName = string.Empty;

    public string conversationID = string.Empty;
    private int conversationIDNum = 0;
    public string sentenceID = string.Empty;
    private int sentenceIDNum = 0;
    public float timeBetweenLetters = -1f;
    public float proceedAfterSeconds = -1f;
    public Vector2 boxPosition;
    public bool showLevelStart;
    public bool playSpawnAnim;
    public bool endOfLevel;
    public Switch activateAfterDialogue;
    //These have to do with default variables for other scenes.
    public string startingBackground = string.Empty;
    public string startingMusic = string.Empty;
    [HideInInspector]
    public bool finalDialogueInLevel;
    public string endOfLevelLocation = string.Empty;

    public void CallSpawnDialogue(string overrideConvID = "")
    {
        // Defaults are written into the fields themselves, so later calls see the values already
        // resolved.
        if (timeBetweenLetters == -1 || timeBetweenLetters == 0)
        {
            timeBetweenLetters = DialogueHandler.instance.dTimeBetweenLetters;
        }
        
        // A value of 0 takes the handler default except for InLevelNoPause boxes, and -1 becomes
        // positive infinity.
        if (proceedAfterSeconds == 0 && boxType != DialogueHandler.BoxType.InLevelNoPause)
        {
            proceedAfterSeconds = DialogueHandler.instance.dProceedAfterSeconds;
        }
        else if (proceedAfterSeconds == -1)
        {
            proceedAfterSeconds = float.PositiveInfinity;
        }

        if (overrideConvID != string.Empty)
        {
            conversationID = overrideConvID;
        }
            
        if (startingMusic == string.Empty)
        {
            startingMusic = DialogueHandler.instance.dMusic;
        }
        DialogueHandler.instance.SpawnDialogue(this);
    }
    
    public void SetConversationIDNum(int id)
    {
        this.conversationIDNum = id;
    }
    public int GetConversationIDNum()
    {
        return conversationIDNum;
    }
    public void SetSentenceIDNum(int id)
    {
        this.sentenceIDNum = id;
    }
    public int GetSentenceIDNum()
    {
        return sentenceIDNum;
    }

}
