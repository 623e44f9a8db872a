using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.Xml.Serialization;
using System;

/// <summary>
/// Handles all dialogue box within the scene.
/// </summary>
public class DialogueBoxHandler : MonoBehaviour
{
    #region -Variables

    private DialogueBox box = new DialogueBox(); //all items that relate strictly to the box
    private DialogueSpawner dialogueInformation; //Information that relates to the specific dialogue -- player proceeding this information matches with information held in XML
    private bool initialized = false; //Whether or not this dialogue box has been setup to push dialogue yet.

    private MenuPopUp cluePopUp;//For the clue found popup
    private bool triggerClueAfterSentence = false;
    private bool triggerNotebookNotificationOnClose = false;
    private string unlockedClueName = string.Empty;
    //Text items being written into script
    private string currentSentence = null;
    private Sentence currentSentenceObject;
    private int sentenceLetterIndex = 0;
    private int boxTextLetterIndex = 0;
    private int conversationIndex = 0;
    private int sentenceIndex = 0;

    private List<string> inlineEndTag = new List<string>(); //For toggling bold text on and off and etc.

    [Tooltip("The smaller the number faster it'll be")]
    public int dialogueBoxWriteSoundFrequency = 4; //How often we play the typing noise - the smaller the faster it plays

    private float letterTimer = 0;
    private float proceedTimer = 0;
    private float skipTextTimer = 0;

    private bool waitForAnimation = true; //The states of the in level
    private bool waitingToClose = false; // We actively prevent the box from doing things when this this true

    private bool endSongAfterDialogue = true;
    private bool exitAfterSentence = false;
    private bool exitAllAfterSentence = false;

    private bool attemptedSkip = false;
    public bool boxInTransition = false;
    #endregion

    public void Initialize(DialogueSpawner dSpawner)
    {
        // The box is set up once per handler. Later calls only restart the position in the script.
        if (!box.initialized)
        {
            box.Initialize(gameObject, dSpawner);
        }
        //Prevent all other player actions
        DialogueHandler.dialogueInProgress = true;
        DialogueHandler.activeHandler = this;
        dialogueInformation = dSpawner;
        // A full-screen box waits for its opening animation before loading the first sentence, so
        // Update calls this again each frame until then.
        if (!waitForAnimation || box.type != DialogueHandler.BoxType.FullScreen)
        {
            //look at the sentence ID to start on and find the first sentence
            sentenceIndex = dSpawner.GetSentenceIDNum();
            conversationIndex = dSpawner.GetConversationIDNum();

            if (box.type == DialogueHandler.BoxType.FullScreen)
            {
                if (box.dI.dialogues[conversationIndex].starters != null)
                {
                    DialogueStarter ds = null;
                    for (int i = 0; i < box.dI.dialogues[conversationIndex].starters.Length; i++)
                    {
                        ds = box.dI.dialogues[conversationIndex].starters[i];
                        //Add sprite place in the dictionary
                        box.portraits[ds.position - 1].SetLoadedSprite(ds.name, ds.portrait);

                        //Set focus on Sentence Portrait
                        if (ds.name == box.dI.dialogues[conversationIndex].sentences[sentenceIndex].name)
                        {
                            SetPortraitFocus(ds.position - 1, true, true, false, true);
                        }
                        else
                        {
                            SetPortraitFocus(ds.position - 1, true, true, false, false);
                        }
                    }
                }
                else
                {
                    if (!waitForAnimation)
                    {
                        SetCurrentSentence(FindSentence(conversationIndex, sentenceIndex));
                    }
                }
            }
            else
            {
                SetCurrentSentence(FindSentence(conversationIndex, sentenceIndex));
            }

            initialized = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Until setup finishes, each frame retries setup and does nothing else.
        if(!initialized)
        {
            Initialize(dialogueInformation);
            return;
        }
        if (initialized && DialogueHandler.dialogueInProgress && !waitForAnimation && !waitingToClose)
        {
            //Freeze player so you can't move and etc.
            if ((LevelManager.levelManager != null && !LevelManager.levelManager.GetPaused()) || LevelManager.levelManager == null)
            { 

                if (box.type == DialogueHandler.BoxType.FullScreen || box.type == DialogueHandler.BoxType.InLevel)
                {
                    Vector2 v = new Vector2();
                    if (Player.player != null)
                    {
                        v = Player.player.GetRB().velocity;
                    }

                    // Only horizontal velocity is zeroed, so the player can still fall while
                    // talking.
                    v.x = 0;

                    if (Player.player != null)
                    {
                        Player.player.GetRB().velocity = v;
                    }

                }

                //Skip dialogue if needed
                if (((Application.platform == RuntimePlatform.Switch && InputParser.ADown(1) || Application.platform != RuntimePlatform.Switch && InputParser.BDown(1)) || Input.GetKeyDown(KeyCode.LeftControl))
                    && skipTextTimer > 0.2f && box.type != DialogueHandler.BoxType.InLevelNoPause && cluePopUp == null)
                {
                    WriteSentence(true);
                    skipTextTimer = 0;
                }
                else
                {
                    //prevent the player from skipping on accident when reaching the clue screen
                    if (!InputParser.ADown(1) || !InputParser.BDown(1))
                    {
                        skipTextTimer += Time.unscaledDeltaTime;
                        WriteSentence();
                    }
                }

                // The skip for the whole scene needs a completed level, skipping allowed, no
                // blockSkip, and a full-screen box.
                if (InputParser.PlusDown(1) && DialogueHandler.instance.allowSkipping && !box.blockSkip && LevelManager.levelManager != null && SaveManager.GetBool("LevelComplete " + LevelManager.levelManager.levelName) && (box.type == DialogueHandler.BoxType.FullScreen))
                {
                    CheckAndSkipDialogue();
                }
            }
        }
        else
        {
            if (initialized && waitingToClose)
            {
                TurnOffDialogue();
            }
        }
    }


    /// <summary>
    /// currentSentence uses two markers. string.Empty means the sentence has ended and the next one
    /// is due; null means nothing has been set yet.
    /// </summary>
    private void WriteSentence(bool moveForward = false)
    {
        //End Sentence 
        if (currentSentence == string.Empty)
        {
            proceedTimer = 0;
            NextSentence();
        }
        //Start sentence
        else if (currentSentence == null)
        {
            proceedTimer = 0;
            SetCurrentSentence(FindSentence(conversationIndex, sentenceIndex));
            return;
        }

        //Allow other skipping resource to skip sentence
        if(moveForward)
        {
            // The line is already fully shown, so this press advances with the submit sound.
            if(sentenceLetterIndex >= currentSentence.Length)
            {
                proceedTimer = 0;
                MenuInput.instance.GetEffectTrigger().PlayEffect(MenuInput.instance.submitEffect);
                NextSentence();
                return;
            }
            else
            {
                // A skip press shows the whole translated line at once. Setting
                // sentenceLetterIndex to the end makes the next press go to the next sentence
                // instead of retyping.
                box.currentText.text = InsertLineBreaks(LocalizationDictionary.Translate(box.dI.dialogues[conversationIndex].sentences[sentenceIndex].text));
                sentenceLetterIndex = currentSentence.Length;
            }
            return;
        }

        //Otherwise write sentence like normal
        if (currentSentence != null && sentenceLetterIndex < currentSentence.Length)
        {
            // Typing pauses while a clue pop-up is open.
            if (cluePopUp == null)
            {
                // The timer can cover several letters in one frame. With timeBetweenLetters 0.02
                // and 0.05 s banked, two letters are typed and 0.01 s carries over to the next
                // frame.
                while (letterTimer >= box.timeBetweenLetters && sentenceLetterIndex < currentSentence.Length)
                {
                    //Check for inline tags
                    if (currentSentence[sentenceLetterIndex] == '<')
                    {
                        //Start of tag
                        if (currentSentence[sentenceLetterIndex + 1] != '/')
                        {
                            ReadInlineTag(sentenceLetterIndex, true);
                        }
                        //End of tag
                        else
                        {
                            ReadInlineTag(sentenceLetterIndex, false);
                        }

                    }

                    if (sentenceLetterIndex < currentSentence.Length)
                    {
                        // Letters are inserted at boxTextLetterIndex rather than appended, because
                        // ReadInlineTag has already placed a closing tag after the cursor. Typing
                        // between the pair keeps the partial text a balanced rich-text string.
                        // After "<b>" the box holds "<b></b>" with the cursor between the two
                        // tags.
                        box.currentText.text = box.currentText.text.Insert(boxTextLetterIndex, currentSentence[sentenceLetterIndex].ToString());

                        sentenceLetterIndex += 1;
                        boxTextLetterIndex += 1;
                        // A sound plays once every dialogueBoxWriteSoundFrequency letters; with 4
                        // it plays on letters 4, 8, 12 and so on. The value must be above zero,
                        // because modulo by zero throws.
                        if (boxTextLetterIndex % dialogueBoxWriteSoundFrequency == 0 && box.effectTrigger != null)
                        {
                            box.effectTrigger.PlayEffect("typing");
                        }
                    }

                    // The interval is subtracted rather than the timer reset, so the leftover time
                    // counts toward the next letter and the typing speed does not depend on frame
                    // rate.
                    letterTimer -= box.timeBetweenLetters;
                }
                // Unscaled time keeps the typing going while Time.timeScale is changed.
                letterTimer += Time.unscaledDeltaTime;
            }
        }
        else
        {
            // The forward arrow appears only once every letter is typed. The line then moves on by
            // itself after proceedAfterSeconds.
            if (box.forwardArrow != null && box.type != DialogueHandler.BoxType.InLevelNoPause)
                box.forwardArrow.gameObject.SetActive(true);
            if (proceedTimer >= box.proceedAfterSeconds)
            {
                proceedTimer = 0;
                NextSentence();
            }
            else
            {
                proceedTimer += Time.unscaledDeltaTime;
            }
        }
    }

    private Sentence FindSentence(int conversationID, int sentenceID)
    {
        return box.dI.dialogues[conversationID].sentences[sentenceID];
    }

    private void SetCurrentSentence(Sentence setSentence, bool skipPortraits = false)
    {
        if (waitingToClose)
        {
            return;
        }
        //Set Everything we need to start the sentence
        waitForAnimation = true;
        //Set the name if we need to
        if (box.nameText != null && setSentence.name != string.Empty)
        {
            box.nameText.text = LocalizationDictionary.Translate(setSentence.name);
        }
        //Set the title if we need to
        if (box.titleText != null)
        {
            string possibleTitle = LocalizationDictionary.Translate(setSentence.name + " title");
            // A title counts as present only when its translation differs from the key itself.
            if (possibleTitle != (setSentence.name + " title"))
            {
                box.titleText.text = possibleTitle.ToUpper();
            }
            else
            {
                box.titleText.text = string.Empty;
            }
        }

        if (!skipPortraits)
            PortraitSwap(setSentence);


        BackgroundSwap(setSentence, false);
        // Music and effects run only when the sentence has a first tag value.
        if (setSentence.musicTagData[0] != null)
            MusicSwap(setSentence);
        if (setSentence.fxTagData[0] != null)
            SpawnFX(setSentence);

        //setting bools?
        if (setSentence.onBool != null)
        {
            DialogueHandler.instance.SetDialogueVariable(setSentence.onBool, true, false);
        }
        if (setSentence.offBool != null)
        {
            DialogueHandler.instance.SetDialogueVariable(setSentence.offBool, false, false);
        }

        //Set data
        currentSentence = LocalizationDictionary.Translate(setSentence.text);

        // The line breaks are worked out before typing, so each line's width is fixed from the
        // first letter.
        currentSentence = InsertLineBreaks(currentSentence);

        currentSentenceObject = setSentence;
        sentenceLetterIndex = 0;
        boxTextLetterIndex = 0;
        box.currentText.text = string.Empty;
        if (box.type != DialogueHandler.BoxType.FullScreen)
        {

            // Boxes that are not full screen have no portrait animations, so they try to leave the
            // wait at once.
            TryEndAnimWait();
        }
    }

    private void ReadInlineTag(int startIndex, bool tagStart = true)
    {
        string bTag = string.Empty;
        string closeTag = string.Empty;

        //This starts the inline - it sets the knowledge for proper closure and adds it as approriately to the end of the line
        if (tagStart)
        {
            // Collect the opening tag up to and including '>', for example "<color=#fff>".
            for (int i = startIndex; i < currentSentence.Length; i++)
            {
                if (currentSentence[i].ToString() != ">")
                {
                    bTag += currentSentence[i];
                }
                else
                {
                    bTag += ">";
                    break;
                }
            }

            if (bTag == "<b>")
            {
                closeTag = "</b>";
            }
            else if (bTag.Contains("color") && (!bTag.Contains("/")))
            {
                closeTag = "</color>";
            }
            else if (bTag == "<i>")
            {
                closeTag = "</i>";
            }

            //mark where the end tag should go
            box.currentText.text = box.currentText.text.Insert(boxTextLetterIndex, bTag + closeTag);

            // The tag is removed from the source sentence so it is never typed out letter by
            // letter.
            currentSentence = currentSentence.Remove(startIndex, bTag.Length);

            // Another tag right after this one, such as "<b><i>", is read in the same step through
            // recursion. Each close tag is pushed so that the innermost one is closed first.
            if (currentSentence[startIndex] == '<')
            {
                inlineEndTag.Add(closeTag);

                boxTextLetterIndex = boxTextLetterIndex + bTag.Length;

                ReadInlineTag(startIndex, true);
            }
            else
            {
                boxTextLetterIndex = boxTextLetterIndex + bTag.Length;

                inlineEndTag.Add(closeTag);
            }
        }
        else
        {
            // Closing takes the most recently opened tag off the stack. Its length, for example 4
            // for "</b>", is cut from the source and skipped in the box, because the box already
            // holds that close tag.
            if (inlineEndTag.Count > 0)
            {
                int total = inlineEndTag[inlineEndTag.Count - 1].Length;
                currentSentence = currentSentence.Remove(startIndex, total);
                boxTextLetterIndex += total;
                inlineEndTag.RemoveAt(inlineEndTag.Count - 1);

                // Back-to-back closing tags such as "</i></b>" are consumed together.
                if (startIndex < currentSentence.Length && (startIndex + 1) < currentSentence.Length)
                {
                    if (currentSentence[startIndex] == '<' && currentSentence[startIndex + 1] == '/')
                    {
                        ReadInlineTag(startIndex, false);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Words are wrapped by measured glyph width rather than by character count, so the typed text
    /// never reflows mid-line while letters appear.
    /// </summary>
    private string InsertLineBreaks(string inSentence)
    {
        string sentence = inSentence;//current output
        string finalText = string.Empty;//what will be layed out

        // Forcing a canvas update makes the RectTransform size read below current in the same
        // frame.
        Canvas.ForceUpdateCanvases(); //Force 'em!

        // Characters must be requested at this size in both the regular and the bold font before
        // GetCharacterInfo returns valid advances.
        box.currentText.font.RequestCharactersInTexture(inSentence, box.currentText.fontSize); //Ensure our textbox has all the characters we need locally 
        DialogueHandler.instance.dBoldFont.RequestCharactersInTexture(inSentence, box.currentText.fontSize); //Ensure our textbox has all the characters we need from our bold local text 
        box.currentText.text = string.Empty;//clear text out

        //inline bools
        bool inlineText = false;
        bool boldText = false;
        string[] inlineWords = new string[2];

        string[] words = inSentence.Split(' '); //All words
        int wordSize = GetWordSize(" ", box.currentText.font, box.currentText.fontSize); //Font spacing size
        // One space width is kept in reserve. A 600-wide box with a 10-wide space leaves 590 for
        // words.
        int boxSize = Mathf.FloorToInt(box.currentText.GetComponent<RectTransform>().sizeDelta.x) - wordSize; //How much space we have for the words in the text box's size
        int currentLineSize = 0;


        for (int i = 0; i < words.Length; i++)
        {
            //Locate if the word has any inline information
            if (words[i].Contains("<"))
            {
                // Tags are split away so that only visible letters are measured.
                string[] inlineSplit = words[i].Split('>');

                for (int j = 0; j < inlineSplit.Length; j++)
                {
                    if (inlineSplit[j].Contains("<") && !inlineText)
                    {
                        inlineWords[0] = inlineSplit[j] + ">";

                        //start bold text if we find it
                        if (inlineWords[0].Contains("b"))
                        {
                            boldText = true;
                        }

                        inlineText = true;
                    }
                    else if (inlineSplit[j].Contains("</") && inlineText)
                    {
                        string[] closeHeader = inlineSplit[j].Split('<');

                        //This is one word itself?
                        if (closeHeader.Length > 1)
                        {
                            words[i] = closeHeader[0];
                            inlineWords[1] = "<" + closeHeader[1] + ">";
                        }

                        inlineText = false;
                    }
                    else if (inlineText)
                    {
                        words[i] = inlineSplit[j];
                    }
                    else if (!inlineText)
                    {
                        words[i] += inlineSplit[j];
                    }
                }
            }

            // The width is measured before the tags are added back, so tag characters never count
            // toward the line length.
            int wordNewSize = GetWordSize(words[i], (!boldText) ? box.currentText.font : DialogueHandler.instance.dBoldFont, box.currentText.fontSize);

            //We need to insert where the inline tags go -- Careful not to put this AFTER the spaces or it will break formatting
            if (inlineWords[0] != null && inlineWords[0] != string.Empty)
            {
                words[i] = words[i].Insert(0, inlineWords[0]);
                inlineWords[0] = string.Empty;

            }
            if (inlineWords[1] != null && inlineWords[1] != string.Empty)
            {
                words[i] = words[i].Insert(words[i].Length, inlineWords[1]);
                //close bold text if we find it

                //Inefficent to check content everytime but we have to since theses have to be added separately
                if(inlineWords[1].Contains("b"))
                {
                    boldText = false;
                }

                inlineWords[1] = string.Empty;
            }



            // The first word never wraps, even when it is wider than the box by itself.
            if (i == 0)
            {
                finalText += words[i];
                currentLineSize += wordNewSize;
            }
            else if (currentLineSize + wordSize > boxSize || (currentLineSize + wordSize + wordNewSize) >= boxSize)
            {
                finalText += "\n";
                finalText += words[i];
                currentLineSize = wordNewSize;
            }
            else if ((currentLineSize + wordSize + wordNewSize) < boxSize)
            {
                finalText += (" " + words[i]);
                currentLineSize += (wordSize + wordNewSize);
            }
        }

        return finalText;
    }

    /// <summary>
    /// Gets the displayed string size of the object
    /// </summary>
    /// <param name="word"> The text to size </param>
    /// <param name="font"> The font of the text </param>
    /// <param name="fontSize">What size the font is</param>
    /// <returns></returns>
    private int GetWordSize(string word, Font font, int fontSize)
    {
        char[] characters = word.ToCharArray();
        CharacterInfo ci;
        int total = 0;

        for (int i = 0; i < characters.Length; i++)
        {
            font.GetCharacterInfo(characters[i], out ci, fontSize);
            total += Mathf.CeilToInt(ci.advance);
        }

        return total;
    }

    private void NextSentence()
    {
        //Clear inline Tags 
        inlineEndTag.Clear();
        if (box.forwardArrow != null && box.type != DialogueHandler.BoxType.InLevelNoPause)
        {
            box.forwardArrow.gameObject.SetActive(false);
        }
        // While a clue is pending, the pop-up replaces the move to the next sentence. Progress
        // resumes through TriggerNextSentence.
        if (triggerClueAfterSentence)
        {
            //This will turn off the box and free the player
            ShowUnlockPopUp();
            return;
        }

        if (exitAfterSentence)
        {
            box.portraits[box.GetPortraitFromCharacterName(currentSentenceObject.name).portraitID - 1].SetPortraitBools(false, false, false);
            exitAfterSentence = false;
        }
        else if (exitAllAfterSentence)
        {
            for (int i = 0; i < box.portraits.Length; i++)
            {
                if (box.portraits[i].GetState() != DialoguePortraitHandler.PortraitState.OffScreen)
                {
                    box.portraits[i].SetPortraitBools(false, false, false);
                }
            }
            exitAllAfterSentence = false;
        }
        // The call with true runs as a sentence is left. Only "long" fade-outs start here; see
        // BackgroundSwap.
        BackgroundSwap(currentSentenceObject, true);
        //Next Sentence within Conversation
        if (conversationIndex < box.dI.dialogues.Length)
        {
            Dialogues dialogue = box.dI.dialogues[conversationIndex];
            if (sentenceIndex < box.dI.dialogues[conversationIndex].sentences.Count)
            {
                Sentence sentence = box.dI.dialogues[conversationIndex].sentences[sentenceIndex];

                //Check for any specific routing
                if (sentence.nextTagData[0] != null && sentence.nextTagData[0] != string.Empty)
                {
                    // The first element of nextTagData is the command. "end" and "hold" both close
                    // the box. An unknown command leaves the indices as they are.
                    switch (sentence.nextTagData[0])
                    {
                        //Close dialogue box
                        case "end":
                            TurnOffDialogue();
                            break;
                        case "hold":
                            TurnOffDialogue();
                            break;
                        //Go to a sentence
                        case "goto":
                            GoToSentence(sentence.nextTagData);
                            break;
                        case "if":
                            IfGoToTag(sentence.nextTagData);
                            break;
                        default:
                            break;
                    }
                }
                //otherwise no tag data exists and move to next sentence
                else
                {
                    // With no routing tag, the next sentence in the list follows. Running past the
                    // last sentence closes the box.
                    sentenceIndex++;
                    if (sentenceIndex < dialogue.sentences.Count)
                    {
                        SetCurrentSentence(dialogue.sentences[sentenceIndex]);
                    }
                    else
                    {
                        //Close dialogue -- end of conversation and no tags on last sentence
                        TurnOffDialogue();
                    }
                }
            }
        }
        else
        {
            //Close dialogue box
            TurnOffDialogue();
        }
    }

    public void GoToSentence(string[] goToCommand)
    {
        int cId = 0, sId = 0;
        // "goto conv sentence" jumps to another conversation. "goto sentence" stays in the current
        // one.
        if (goToCommand.Length > 2)
        {
            cId = DialogueHandler.instance.GetDialogueNumberIDFromString(goToCommand[1], box.dI);
            sId = DialogueHandler.instance.GetSentenceNumberIDFromString(goToCommand[2], box.dI, cId);
            conversationIndex = cId;
        }
        else
        {
            cId = conversationIndex;
            sId = DialogueHandler.instance.GetSentenceNumberIDFromString(goToCommand[1], box.dI, cId);
        }

        sentenceIndex = sId;
        SetCurrentSentence(box.dI.dialogues[cId].sentences[sId]);
    }

    /// <summary>
    /// The variable name may contain spaces. Words are joined until "true" or "false" appears, and
    /// the last element is the target sentence. For example, "if met guard true s5" checks "met
    /// guard" == true and jumps to s5.
    /// </summary>
    public void IfGoToTag(string[] ifCommand)
    {
        bool boolState = false;
        string boolMessage = ifCommand[1];
        for (int i = 2; i < 10; i++)
        {

            switch (ifCommand[i])
            {
                case "true":
                case "True":
                    boolState = true;
                    i = 10;
                    break;
                case "False":
                case "false":
                    boolState = false;
                    i = 10;
                    break;
                default:
                    boolMessage += " " + ifCommand[i];
                    break;
            }
        }

        if (DialogueHandler.instance.CheckDialogueVariable(boolMessage) == boolState)
        {
            //run off goto
            GoToSentence(new string[] { "goto", ifCommand[ifCommand.Length - 1] });
        }
        else
        {
            //run next sentences
            sentenceIndex++;
            if (sentenceIndex < box.dI.dialogues[conversationIndex].sentences.Count)
            {
                SetCurrentSentence(box.dI.dialogues[conversationIndex].sentences[sentenceIndex]);
            }
            else
            {
                //Close dialogue -- the failed if was on the last sentence
                TurnOffDialogue();
            }
        }
    }



    /// <summary>
    /// The first press only reveals the skip button. A second press applies the conversation's
    /// final music and every unlock, then closes the box.
    /// </summary>
    private void CheckAndSkipDialogue()
    {
        //move through to check if player has selected old options and need to see the dialogue again and they have not seen it before
        if (attemptedSkip)
        {
            //Set the music that was supposed to happen in this dialogue and update actions akin to it
            if (box.dI.dialogues[conversationIndex].GetFinalMusicChange().musicTagData[0] != null)
            {
                MusicSwap(box.dI.dialogues[conversationIndex].GetFinalMusicChange());
            }

            List<string> unlocks = box.dI.dialogues[conversationIndex].GetAllUnlocks(false);

            if (unlocks.Count > 0)
            {
                for (int i = 0; i < unlocks.Count; i++)
                {
                    // Only the last unlock gets true for the third argument, so that effect runs
                    // once after all variables are set.
                    DialogueHandler.instance.SetDialogueVariable(unlocks[i], true, ((i + 1) == unlocks.Count) ? true : false);
                }
            }

            if (triggerClueAfterSentence)
            {
                InvestigationObject io = InvestigationManager.instance.FindByName(unlockedClueName);
            }


            if (box.skipButton != null)
            {
                box.skipButton.gameObject.SetActive(false);
            }

            //Close out dialogue as it has been entirely skipped.
            TurnOffDialogue();
        }

        //logic to properly open it back up
        else
        {
            if (box.skipButton != null)
            {
                box.skipButton.gameObject.SetActive(true);
            }

            attemptedSkip = true;
        }
    }

    /// <summary>
    /// This runs again every Update while waitingToClose is set. The first call resets state and
    /// starts the close animation; later calls wait on TryEndAnimWait until it finishes, then
    /// despawn the box.
    /// </summary>
    public void TurnOffDialogue()
    {
        if (!waitingToClose)
        {
            ResetForClose();
            waitingToClose = true;
        }
        if (box.type != DialogueHandler.BoxType.FullScreen)
        {
            //Turn Box Off
            if (!waitForAnimation)
            {
                if (box.forwardArrow != null && box.type != DialogueHandler.BoxType.InLevelNoPause)
                    box.forwardArrow.gameObject.SetActive(false);
                box.boxAnim.SetBool("boxOpen", false);
                waitForAnimation = true;
                return;
            }
            else
            {
                TryEndAnimWait();
                // Keep waiting until the close animation and the portrait animations report done.
                if (waitForAnimation)
                {
                    return;
                }
                sentenceLetterIndex = 0;
                boxTextLetterIndex = 0;
                // A box kept for the end of the level is not set up again by Update.
                if (!dialogueInformation.endOfLevel)
                    initialized = false;

                if(triggerNotebookNotificationOnClose)
                {
                    MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.NotebookNotif));
                }

                waitingToClose = false;
                DialogueHandler.instance.DespawnDialogue(this);

            }

        }
        else
        {
            //Individual portrait handling on exit
            if (!waitForAnimation)
            {
                // Every portrait still showing is sent off screen as the full-screen box closes.
                for (int i = 0; i < box.portraits.Length; i++)
                {
                    if (box.portraits[i].GetState() != DialoguePortraitHandler.PortraitState.OffScreen)
                    {
                        box.portraits[i].SetPortraitBools(false, false, false);
                    }
                }

                box.boxAnim.SetBool("boxOpen", false);
                if (box.forwardArrow != null)
                    box.forwardArrow.gameObject.SetActive(false);
                waitForAnimation = true;
                return;
            }
            else
            {
                TryEndAnimWait();
                if (waitForAnimation)
                {
                    return;
                }
                // The music from before the dialogue comes back unless a "continue" music tag or
                // the end of the level prevented it.
                if (endSongAfterDialogue && box.prevMusicPlaying != null && !dialogueInformation.endOfLevel)
                {
                    MusicManager.Play(box.prevMusicPlaying);
                }
                // At the end of a level, initialized stays true, so Update does not set the box up
                // again.
                if (!dialogueInformation.endOfLevel)
                    initialized = false;
                // The audio mixer fades back to the default snapshot over one second.
                GameManager.instance.audioMixer.TransitionToSnapshots(new AudioMixerSnapshot[] { GameManager.instance.audioMixer.FindSnapshot(DialogueHandler.defaultAudioSnapshot) }, new float[] { 1 }, 1f);

                if(triggerNotebookNotificationOnClose)
                {
                    MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.NotebookNotif));
                }

                waitingToClose = false;
                DialogueHandler.instance.DespawnDialogue(this);

            }
        }
    }

    /// <summary>
    /// Looks through different dialogue box sizes to see if an image exists with a name that matches dictionary.
    /// </summary>
    /// <param name="sentenceInformation"></param> Information that this sentence holds so we can see which portrait should be changed.
    private void PortraitSwap(Sentence sentenceInformation)
    {
        if (box.type == DialogueHandler.BoxType.FullScreen)
        {

            //Check to see if we are entering a character onto the screen
            if (sentenceInformation.cueTagData[0] == "enter")
            {
                //Get position of portrait ID
                if (sentenceInformation.cueTagData[1] != null)
                {
                    // Script portrait positions are 1-based, and the portraits array is 0-based.
                    int pId = int.Parse(sentenceInformation.cueTagData[1]);
                    //prevent things from restarting
                    if (box.portraits[pId - 1].GetState() != DialoguePortraitHandler.PortraitState.OffScreen)
                    {
                        //set a ready image we need to bring on-screen (Hasn't been loaded yet)
                        box.portraits[pId - 1].SetLoadedSprite(sentenceInformation.name, sentenceInformation.portrait);

                        //Set portrait focus on those that need to re-gain focus force remove focus
                        SetPortraitFocus(pId - 1, false, false, true, false);
                    }
                    else
                    {
                        //set a ready image we need to bring on-screen (Hasn't been loaded yet)
                        box.portraits[pId - 1].SetLoadedSprite(sentenceInformation.name, sentenceInformation.portrait);

                        //Turn Text Off sometimes
                        if (sentenceInformation.text == string.Empty)
                        {
                            SetPortraitFocus(pId - 1, true, false, false, false);
                        }
                        else
                        {
                            SetPortraitFocus(pId - 1, true, true, true, true);
                        }
                    }
                }
                else
                {
                    Debug.LogError("You can not enter someone without a position. This was found on " + sentenceInformation.id);
                }
            }
            //check if exiting
            else if (sentenceInformation.cueTagData[0] == "exit")
            {
                // "exit" alone removes the speaker after their line. "exit all" removes everyone
                // showing.
                if (sentenceInformation.cueTagData.Length < 2)
                {
                    //mark that they should exit after their line has player
                    exitAfterSentence = true;
                }
                else if(sentenceInformation.cueTagData[1] == "all")
                {
                    exitAllAfterSentence = true;
                }

                //get the state of the speaker portrait and set to loaded and set to speaker -- this portrait is on screen
                box.portraits[box.GetPortraitFromCharacterName(sentenceInformation.name).portraitID - 1].SetLoadedSprite(sentenceInformation.name, sentenceInformation.portrait);
                SetPortraitFocus(box.GetPortraitFromCharacterName(sentenceInformation.name).portraitID - 1, true, true, true, false);


            }
            //Someone speaks from offscreen -- remove focus from everyone on screen
            else if (sentenceInformation.cueTagData[0] == "offscreen")
            {
                // -1 focuses no one and clears focus from every portrait on screen.
                SetPortraitFocus(-1, false, false, true, false);
                TryEndAnimWait();
            }
            //Check if it has no cue tag move the focus if we need to
            else if (sentenceInformation.cueTagData[0] == null)
            {
                //get the state of the speaker portrait and set to loaded and set to speaker -- this portrait is on screen
                box.portraits[box.GetPortraitFromCharacterName(sentenceInformation.name).portraitID - 1].SetLoadedSprite(sentenceInformation.name, sentenceInformation.portrait);
                SetPortraitFocus(box.GetPortraitFromCharacterName(sentenceInformation.name).portraitID - 1, true, true, true, false);
            }
        }
        else
        {
            if (box.portrait != null && sentenceInformation.portrait != string.Empty)
            {
                string portraitName = sentenceInformation.portrait;
                //Radio Material Handling
                if (sentenceInformation.portrait.Contains("radio"))
                {
                    box.portrait.material = DialogueHandler.instance.radioMaterial;

                    //Shave off the radio token
                    string[] specials = sentenceInformation.portrait.Split(' ');
                    // The sprite name is the portrait with every token containing "radio" taken
                    // out; the sentence keeps its tag for the next time it is shown.
                    portraitName = string.Empty;
                    for (int i = 0; i < specials.Length; i++)
                    {
                        if (!specials[i].Contains("radio"))
                        {
                            portraitName += specials[i] + ((i != specials.Length - 1) ? " " : string.Empty);
                        }
                    }

                }
                else if (box.portrait.material != null)
                {
                    box.portrait.material = null;
                }

                // Boxes that are not full screen use the "_small" version of the sprite.
                box.portrait.sprite = Tools.LoadSprite(portraitName + "_small", box.imagePath, DialogueHandler.instance.loadedSprites);
            }
        }
    }

    private void SetPortraitFocus(int id, bool enterScreen, bool enterFocused, bool exitOthersFocus, bool startOverride)
    {
        // Every focus change makes the box wait until the portrait animations report ready.
        waitForAnimation = true;

        DialoguePortraitHandler dToFocus = null;

        //If we ever need to speak w/o anyone speaking we'll need to do this. This is set to -1 when someone is speaking offscreen.
        if (id != -1)
        {
            //set current one up
            dToFocus = box.portraits[id];
            dToFocus.SetPortraitBools(enterScreen, enterFocused, startOverride);
        }


        if (exitOthersFocus)
        {
            foreach (DialoguePortraitHandler dp in box.portraits)
            {
                //Set rest of portraits to exit focus
                if (dp.GetState() != DialoguePortraitHandler.PortraitState.OffScreen && dp != dToFocus)
                {
                    dp.SetPortraitBools(dp.GetOnScreen(), false, false);
                }
            }
        }
    }

    /// <summary>
    /// Gets the background sibling index of the top portrait on-screen.
    /// </summary>
    /// <returns></returns>
    public int GetTopPortraitPos()
    {
        // The search starts at 0 and only takes lower sibling indices from portraits on screen.
        int topPos = 0;

        //get the lowest currently on-screen
        for (int i = 0; i < box.portraits.Length; i++)
        {
            if (box.portraits[i].transform.GetSiblingIndex() < topPos && box.portraits[i].GetOnScreen())
            {
                topPos = box.portraits[i].transform.GetSiblingIndex();
            }
        }

        //Check if we should be on top of the background image
        if (box.backgroundImage.transform.GetSiblingIndex() < topPos)
        {
            return topPos;
        }

        //We only need to adjust position if sibling positions grant it
        return -1;
    }

    /// <summary>
    /// Attempts to leave the current wait for animation state if all animations are completed.
    /// </summary>
    public void TryEndAnimWait()
    {
        // Text continues only when the portraits, the box open/close transition (ignored at the
        // end of a level), the background and the foreground have all finished.
        if (CheckPortraitAnimations())
        {
            //We only wait for box to open in level or between conversations
            if (!boxInTransition || dialogueInformation.endOfLevel)
            {
                if(box.backgroundImage == null || !box.backgroundImage.GetInTransition())
                {
                    if (box.foregroundImage == null || !box.foregroundImage.GetInTransition())
                    {
                        waitForAnimation = false;
                    }
                }
            }
        }
    }

    private void BackgroundSwap(Sentence sentenceInformation, bool beforeSentence)
    {
        switch (sentenceInformation.backgroundTagData[0])
        {
            case "cross":
                //Crossfade from the previous background into the next one.
                box.backgroundImage.CreateBackgroundTransition(sentenceInformation.backgroundTagData[1], DialogueBackgroundTransitionHandler.TransitionType.Crossfade, sentenceInformation.backgroundTagData[2]);
                break;
            case "fadeOut":
                //If we're starting the fade out let the sentenceProceed
                if (beforeSentence && sentenceInformation.backgroundTagData.Length > 2 && sentenceInformation.backgroundTagData[2] != null && sentenceInformation.backgroundTagData[2] == "long")
                {
                    box.backgroundImage.CreateBackgroundTransition(sentenceInformation.backgroundTagData[1], DialogueBackgroundTransitionHandler.TransitionType.FadeOut, sentenceInformation.backgroundTagData[2]);
                }
                //Wait until shorter animations end to start up
                else if (!beforeSentence)
                {
                    if (sentenceInformation.backgroundTagData.Length < 3 || sentenceInformation.backgroundTagData[2] == null || sentenceInformation.backgroundTagData[2] != "long")
                    {
                        box.backgroundImage.CreateBackgroundTransition(sentenceInformation.backgroundTagData[1], DialogueBackgroundTransitionHandler.TransitionType.FadeOut, sentenceInformation.backgroundTagData.Length < 3 ? null : sentenceInformation.backgroundTagData[2]);
                    }
                }
                break;
            default:
                //We're not creating or destroying anything.
                break;
        }
    }

    private void SpawnFX(Sentence sentenceInformation)
    {
        //fx data is read in order: prefab name, location, position
        Debug.Log("Attempting to spawn a prefab");
        GameObject effect = null;
        // Effect prefabs are loaded from Resources/Effects by the first fx element.
        GameObject myGameObject = Resources.Load("Effects/" + sentenceInformation.fxTagData[0]) as GameObject;
        if (myGameObject != null)
        {
            effect = Instantiate(myGameObject, gameObject.transform);
            //place array position
            if (sentenceInformation.fxTagData.Length > 1 && sentenceInformation.fxTagData[1] != null)
            {
                // The parsed location is read but never applied to the effect.
                Vector2 location = Vector2.zero;
                string[] v2 = sentenceInformation.fxTagData[1].Split(',');
                location.x = float.Parse(v2[0]);
                location.y = float.Parse(v2[1]);
            }
            //position - 0 = forward, 1 = back
            if (sentenceInformation.fxTagData.Length > 2 && sentenceInformation.fxTagData[2] != null)
            {
                // "0" places the effect at the portrait sibling slot and "1" one slot after it. A
                // missing value defaults to "0".
                if (sentenceInformation.fxTagData[2] == "0")
                {
                    effect.transform.SetSiblingIndex(box.portraitSiblingPosition);
                }
                else if (sentenceInformation.fxTagData[2] == "1")
                {
                    effect.transform.SetSiblingIndex(box.portraitSiblingPosition + 1);
                }
            }
            else
            {
                effect.transform.SetSiblingIndex(box.portraitSiblingPosition);
            }
        }
        else
        {
            Debug.Log("No prefab was found!");
        }
    }

    private void MusicSwap(Sentence sentenceInformation)
    {
        string mName = string.Empty;
        //Allow Background Music
        float mStart = 1;

        //Either we're using new music
        if (sentenceInformation.musicTagData[0] != string.Empty && sentenceInformation.musicTagData[0] != "carry")
        {
            mName = sentenceInformation.musicTagData[0];
        }
        else
        {
            return;
        }

        if (sentenceInformation.musicTagData.Length > 1 && sentenceInformation.musicTagData[1] != string.Empty)
        {
            // The start value is parsed as a whole number and throws if it is not numeric.
            mStart = int.Parse(sentenceInformation.musicTagData[1]);
        }
        // "continue" keeps this music playing after the box closes.
        if (sentenceInformation.musicTagData.Length > 2 && sentenceInformation.musicTagData[2] == "continue")
        {
            endSongAfterDialogue = false;
        }

        MusicManager.Play(mName, mStart);

    }

    /// <summary>
    /// If we're a FullScreen box checks all the portraits to see if they're finished.
    /// Otherwise it returns true.
    /// </summary>
    /// <returns></returns>
    private bool CheckPortraitAnimations()
    {
        // Boxes that are not full screen have no portrait animations to wait on.
        if (box.type != DialogueHandler.BoxType.FullScreen)
        {
            return true;
        }

        bool ready = true;

        for (int i = 0; i < box.portraits.Length; i++)
        {
            if (!box.portraits[i].GetReadyForDialogue())
            {
                ready = false;
            }
        }
        return ready;
    }

    public DialogueBoxHandler.DialogueBox GetDialogueBox() { return box; }

    /// <summary>
    /// States that when the sentence is ending a clue popup.
    /// This happens so we can close out the dialogue finishing and freeing the player when we're done.
    /// </summary>
    public void TriggerClueUnlockPopUp(bool useFull = false, string clueName = "")
    {
        // useFull shows a clue pop-up after the current line. Otherwise only a notebook notice is
        // shown when the box closes.
        if (useFull)
        {
            triggerClueAfterSentence = true;
            unlockedClueName = clueName;
        }
        else
        {
            triggerNotebookNotificationOnClose = true;
        }
    }

    public void TriggerNextSentence()
    {
        cluePopUp = null;
        triggerClueAfterSentence = false;
        NextSentence();
    }
    private void ShowUnlockPopUp()
    {
        //Get clue info
        if (MenuPopUpHandler.instance != null && unlockedClueName != string.Empty)
        {
            InvestigationObject io = InvestigationManager.instance.FindByName(unlockedClueName);
            // The pop-up appears only for clues that are newly found or unset. In that case the
            // pending flag is cleared.
            if (io.state == InvestigationState.justFound || io.state == InvestigationState.NULL)
            {
                //spawn popup;
                cluePopUp = MenuPopUpHandler.instance.SpawnPopUp(new MenuPopUpHandler.PopupInformation(PopupType.Clue, io.image, io.name, (DialogueHandler.instance.CheckDialogueVariable("mainLoop")) ? "Check your Notebook" : string.Empty));
                triggerClueAfterSentence = false;
            }
        }

    }
    public void TriggerBoxOpened()
    {
        boxInTransition = false;
        TryEndAnimWait();
    }

    public void TriggerBoxClosed()
    {
        boxInTransition = false;
        TryEndAnimWait();
    }

    public void TriggerBackgroundFadeIn()
    {
        // During a level transition the background snaps in, because a fade would run under the
        // transition.
        if (!LevelTransition.transitionActive)
        {
            box.backgroundImage.CreateBackgroundTransition(string.Empty, DialogueBackgroundTransitionHandler.TransitionType.FadeIn, string.Empty);
        }
        else
        {
            box.backgroundImage.SnapInBackground(string.Empty);
        }
    }

    public DialogueSpawner GetInfo() { return dialogueInformation; }

    private void ResetForClose()
    {
        // An empty currentSentence marks the sentence as ended for WriteSentence.
        currentSentence = string.Empty;
        box.currentText.text = string.Empty;
        box.nameText.text = string.Empty;
        if (box.titleText != null)
        {
            box.titleText.text = string.Empty;
        }
        inlineEndTag.Clear();
        conversationIndex = 0;
        sentenceIndex = 0;
        letterTimer = 0;
        proceedTimer = 0;

        // An open clue pop-up is dismissed so that it does not outlive the box.
        if(cluePopUp != null)
        {
            cluePopUp.DismissPopup(true);
            cluePopUp = null;
        }
    }








    public class DialogueBox
    {
        public DialogueHandler.BoxType type;

        public Image portrait;
        public Image background;
        public Image frame;
        public Image forwardArrow;
        public Image skipButton;
        public DialogueBackgroundTransitionHandler backgroundImage;
        public DialogueBackgroundTransitionHandler foregroundImage;
        public Text currentText;
        public Text nameText;
        public Text titleText;
        
        public Font defaultFont;
        public Animator boxAnim;

        /// <summary>
        /// The portraits array always has four slots. Scripts address them by positions 1 to 4.
        /// </summary>
        public DialoguePortraitHandler[] portraits = new DialoguePortraitHandler[4];
        public string imagePath;
        public string music;
        public AudioClip prevMusicPlaying;
        public int portraitSiblingPosition;
        public float timeBetweenLetters;
        public float proceedAfterSeconds;

        public bool blockSkip;
        public bool initialized = false;
        public DialogueIndex dI;
        public string dialogueName;
        public EffectTrigger effectTrigger;

        /// <summary>
        /// Sets up all the items needed for this DialogueBox.
        /// </summary>
        /// <param name="owner"> The object that is placing the dialogue box onto the scene.</param>
        /// <param name="dSpawner">What dialogue information is being passed into the dialogue box.</param>
        public void Initialize(GameObject owner, DialogueSpawner dSpawner)
        {
            //Read the XML in
            dI = XMLReader.GetDialogueFile(dSpawner.XMLName, true);

            //Set type - full-screen or in-level
            type = dSpawner.boxType;

            effectTrigger = owner.GetComponent<EffectTrigger>();

            Text[] tempTexts = owner.GetComponentsInChildren<Text>();

            foreach (Text text in tempTexts)
            {
                // Child Text components are matched by name. A name containing "Text" is checked
                // first and wins over "Name" or "Title".
                if (text.name.Contains("Text"))
                {
                    currentText = text;
                }

                else if (text.name.Contains("Name"))
                {
                    nameText = text;
                }
                //We load these all the time, but we only care about it if we have full-screen
                else if (text.name.Contains("Title"))
                {
                    titleText = text;
                }
            }

            Image[] tempImages = owner.GetComponentsInChildren<Image>(true);
            foreach (Image image in tempImages)
            {
                if (image.name.Contains("Portrait") && !image.name.Contains("Frame"))
                {
                    portrait = image;
                    portraitSiblingPosition = portrait.transform.parent.GetSiblingIndex();
                }
                else if (image.name.Contains("Box"))
                {
                    //grab the parent of the box to control alpha around central image.
                    background = image;
                    // GetComponentsInChildren includes the box image itself at index 0, so index 1
                    // is its first child image, the frame.
                    frame = background.GetComponentsInChildren<Image>()[1];

                }
                else if (image.name.Contains("Forward"))
                {
                    forwardArrow = image;
                }
                else if (image.name.Contains("Skip"))
                {
                    skipButton = image;
                }
            }

            //Cross Transition specific references
            DialogueBackgroundTransitionHandler[] tempBackgroundTransitionContainers = owner.GetComponentsInChildren<DialogueBackgroundTransitionHandler>();
            foreach (DialogueBackgroundTransitionHandler bth in tempBackgroundTransitionContainers)
            {
                if (bth.name.Contains("background"))
                {
                    backgroundImage = bth;
                }
                else if (bth.name.Contains("foreground"))
                {
                    // Each name check can overwrite an earlier match, so the last handler in
                    // hierarchy order whose name holds "background" or "foreground" wins.
                    foregroundImage = bth;
                }
            }

            // This takes the first DialogueBackgroundTransitionHandler in the hierarchy and
            // replaces whatever the name search above picked for backgroundImage.
            backgroundImage = owner.GetComponentInChildren<DialogueBackgroundTransitionHandler>();



            //Set our starting music
            music = dSpawner.startingMusic;

            //Locate the conversationID and Sentence ID from XML so we know where we are starting from
            dSpawner.SetConversationIDNum(DialogueHandler.instance.GetDialogueNumberIDFromString(dSpawner.conversationID, dI));
            // The conversation and sentence IDs are resolved here, before the handler reads them
            // in its Initialize.
            dSpawner.SetSentenceIDNum(DialogueHandler.instance.GetSentenceNumberIDFromString(dSpawner.sentenceID, dI, dSpawner.GetConversationIDNum()));

            boxAnim = owner.GetComponent<Animator>();

            //Pre-Load Images if they exist -- This is done due to the image loading slower in game than out
            List<string> usedImages = new List<string>();

            foreach (Dialogues d in dI.dialogues)
            {
                foreach (Sentence s in d.sentences)
                {
                    // Every portrait in the file is loaded once up front; duplicates are skipped
                    // by name.
                    if (s.portrait != null && !usedImages.Contains(s.portrait))
                    {
                        Tools.LoadSprite(s.portrait, DialogueHandler.portraitpath, DialogueHandler.instance.loadedSprites);
                        usedImages.Add(s.portrait);
                    }
                }
            }

            //Preload Background Image - Crossfade handles its own load
            if (backgroundImage != null)
            {
                // The starting background comes from the first sentence's background tag if it has
                // one, otherwise from the spawner.
                string tag = dI.dialogues[dSpawner.GetConversationIDNum()].sentences[dSpawner.GetSentenceIDNum()].backgroundTagData[0];
                //if we're transitioning over use our first background or our inital one, otherwise initialize to initial
                if (tag != null && tag != string.Empty)
                {
                    backgroundImage.Initialize(tag);
                }
                else
                {
                    backgroundImage.Initialize(dSpawner.startingBackground);
                }
            }

            if (dSpawner.boxType == DialogueHandler.BoxType.FullScreen)
            {
                //Set our new music out
                bool updateMusic = true;
               // The first sentence's music tag is read only when the spawner music equals the
               // default dialogue music. "carry" keeps the current track, "off" becomes "none",
               // and any other value replaces the music.
               if (music == DialogueHandler.instance.dMusic)
                {
                    string tag = dI.dialogues[dSpawner.GetConversationIDNum()].sentences[dSpawner.GetSentenceIDNum()].musicTagData[0];
                    if (tag != null && tag != string.Empty)
                    {
                        if (tag == "carry")
                        {
                            updateMusic = false;
                        }
                        else if (tag == "off")
                        {
                            music = "none";
                        }
                        else
                        {
                            music = tag;
                        }
                    }
                }
                if (updateMusic)
                {
                    // The clip playing now is saved so that it can be restored when the box
                    // closes.
                    prevMusicPlaying = MusicManager.GetActiveClip();
                    MusicManager.Play(music);
                }
            }

            //color box up
            MenuColors colorsToPlay = null;
            // The box takes the colours of the current level's world, and blue outside a level.
            if (LevelManager.levelManager != null)
            {
                colorsToPlay = MenuController.instance.GetColorFromID(LevelManager.levelManager.world);
            }
            else
            {
                colorsToPlay = MenuController.instance.GetColorFromID(MenuColors.ColorIdentifier.Blue);
            }

            //Full only
            if (type == DialogueHandler.BoxType.FullScreen)
            {
                frame.color = colorsToPlay.outlineColor;
                background.color = colorsToPlay.backgroundColor;
                nameText.color = colorsToPlay.outlineColor;
                titleText.color = colorsToPlay.outlineColor;

                if (forwardArrow != null)
                {
                    forwardArrow.color = colorsToPlay.outlineColor;
                }

                if (skipButton != null)
                {
                    skipButton.color = colorsToPlay.outlineColor;
                    skipButton.GetComponentInChildren<Text>().color = colorsToPlay.outlineColor;
                }
            }


            //Ensure were setup right
            currentText.GetComponent<RectTransform>().sizeDelta = new Vector2(Mathf.Round(currentText.GetComponent<RectTransform>().sizeDelta.x), Mathf.Round(currentText.GetComponent<RectTransform>().sizeDelta.y));

            //Check Forward Button
            if (forwardArrow != null)
            {
                //We're using the controller as our main input
                if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) && !GameManager.instance.forceSwitchMenus)
                {
                    forwardArrow.sprite = DialogueHandler.instance.forwardSprites[1];
                }
                else if (Application.platform == RuntimePlatform.XboxOne)
                {
                    forwardArrow.sprite = DialogueHandler.instance.forwardSprites[0];
                }
                else
                {
                    forwardArrow.sprite = DialogueHandler.instance.forwardSprites[0];
                }
            }

            //Check Skip Button
            if (skipButton != null)
            {
                //We're using the controller as our main input
                if ((Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer) && !GameManager.instance.forceSwitchMenus)
                {
                    skipButton.sprite = DialogueHandler.instance.skipSprites[1];
                }
                else if (Application.platform == RuntimePlatform.XboxOne)
                {
                    skipButton.sprite = DialogueHandler.instance.skipSprites[2];
                }
                else
                {
                    skipButton.sprite = DialogueHandler.instance.skipSprites[0];
                }
            }

            //Check Fonts for Localization
            LocalizationDictionary.CheckFontSwap(currentText);
            LocalizationDictionary.CheckFontSwap(nameText);
            LocalizationDictionary.CheckFontSwap(titleText);

            timeBetweenLetters = dSpawner.timeBetweenLetters;
            proceedAfterSeconds = dSpawner.proceedAfterSeconds;

            // The final dialogue of a level can never be skipped.
            if(dSpawner.finalDialogueInLevel)
            {
                blockSkip = true;
            }

            defaultFont = DialogueHandler.instance.dFont; //Default font to chosen one

            currentText.font = defaultFont;

            // Opening the box here starts the animation that TriggerBoxOpened reports back.
            boxAnim.SetBool("boxOpen", true);
            initialized = true; //We're ready for dialogue sending.
        }

        public DialoguePortraitHandler GetPortraitFromCharacterName(string spriteName)
        {

            for (int i = 0; i < portraits.Length; i++)
            {
                // Names match regardless of case. Null is returned when no portrait has the name.
                if (portraits[i].characterName.ToLower() == spriteName.ToLower())
                {
                    return portraits[i];
                }
            }
            //if we didnt get it in the expect place
            return null;
        }
    }
}
