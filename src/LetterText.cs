/*
 * Reveals a string one character at a time into a UI Text, after wrapping it to the Text's pixel
 * width. The second constructor or SetOutputText wraps the text with InsertLineBreaks, and
 * WriteText is then called repeatedly, writing one character per elapsed interval. Rich-text tags
 * are not typed letter by letter. ReadInlineTag inserts an opening tag together with its closing
 * tag and keeps a stack of pending closing tags, so the partial output stays valid markup and
 * later letters land between the pair.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LetterText {

    string fullText;
    string outputText;
    Text outObject;
    /// <summary>
    /// Index into fullText of the next character to write. The output text equals fullText up to
    /// this index, followed by any pending closing tags.
    /// </summary>
    int letterCount;

    /// <summary>
    /// Stack of closing tags already placed ahead of the written letters; the top is the one the
    /// next "&lt;/" in fullText is expected to match.
    /// </summary>
    List<string> inlineEndTag = new List<string>();

    bool finishedWriting;
    float betweenLettersTime;
    /// <summary>
    /// Scaled time accumulated since the last written letter.
    /// </summary>
    float betweenLettersTimer;

    public LetterText (Text outputTo, float letterTime) {
        outObject = outputTo;
        letterCount = 0;
        betweenLettersTime = letterTime;

        outObject.text = string.Empty;
    }

    public LetterText(Text outputTo, float letterTime, string newOutput) {
        outObject = outputTo;
        letterCount = 0;
        betweenLettersTime = letterTime;

        fullText = newOutput;

        fullText = InsertLineBreaks(fullText);

        outObject.text = string.Empty;
    }

    public void SetOutputText(string newOutput) {
        // An empty string is ignored, so the previous text stays in place.
        if (newOutput != string.Empty) {
            fullText = newOutput;

            fullText = InsertLineBreaks(fullText);
        }
    }

    public void WriteText() {
        // The timer only grows on calls that do not write, so a letter appears on the first call
        // after betweenLettersTime has accumulated.
        if (betweenLettersTimer >= betweenLettersTime) {
            betweenLettersTimer = 0;

            if (letterCount < fullText.Length) {
                // A tag at the cursor is consumed whole. An opening tag inserts its pair into the
                // output, and a closing tag only advances letterCount past it, since it is already
                // present.
                if (fullText[letterCount] == '<') {

                    if (fullText[letterCount + 1] != '/') {
                        ReadInlineTag (letterCount, fullText, true);
                    } else {
                        ReadInlineTag (letterCount, fullText, false);
                    }

                }

                // Checked again because consuming a tag can move letterCount to the end of the
                // text.
                if (letterCount < fullText.Length) {
                    // Inserting at letterCount rather than appending keeps the character in front
                    // of the pending closing tags.
                    outObject.text = outObject.text.Insert(letterCount, fullText[letterCount].ToString());

                    letterCount++;
                }
            } else {
                // Set one interval after the last character, on the first tick that finds nothing
                // left.
                finishedWriting = true;
            }
        } else {
            betweenLettersTimer += Time.deltaTime;
        }
    }

    public void ResetText() {
        fullText = string.Empty;
        outObject.text = string.Empty;
        letterCount = 0;
        finishedWriting = false;
    }

    /// <summary>
    /// Word-wraps by joining space-separated words with either a space or "\n", measuring each
    /// word's pixel width without its tags. Example: "&lt;b&gt;Hello&lt;/b&gt;" splits on '&gt;'
    /// into "&lt;b", "Hello&lt;/b" and "". The first piece stores "&lt;b&gt;", the second yields
    /// the word "Hello" and "&lt;/b&gt;", and the tags are put back around the measured word.
    /// </summary>
    string InsertLineBreaks(string inSentence) {
        string outSentence = inSentence;
        string wholeSentence = string.Empty;

        // Brings layout up to date before the rect width is read, and requests the glyphs in both
        // fonts so GetCharacterInfo has data for them.
        Canvas.ForceUpdateCanvases ();
        outObject.font.RequestCharactersInTexture (inSentence, outObject.fontSize);

        DialogueHandler.instance.dBoldFont.RequestCharactersInTexture (inSentence, outObject.fontSize);

        outObject.text = string.Empty;

        // True while inside a tag opened earlier in the current word.
        bool containsInline = false;
        bool endContains = false;

        string[] inlineTags = {
            null,
            null
        };

        string[] words = inSentence.Split (' ');

        int maxWidth = Mathf.FloorToInt(outObject.rectTransform.sizeDelta.x);
        int spaceWidth = GetWordSize(" ", outObject.font, outObject.fontSize);

        int charCount = 0;

        for (int i = 0; i < words.Length; i++) {

            if (words[i].Contains ("<")) {
                string[] bank = words [i].Split ('>');

                for (int j = 0; j < bank.Length; j++) {
                    
                    if (bank [j].Contains ("<") && !containsInline) {
                        inlineTags [0] = bank [j] + ">";

                        containsInline = true;
                    } else if (bank [j].Contains ("</") && containsInline) {
                        string[] inlineBank = bank [j].Split ('<');

                        if (inlineBank.Length > 1) {
                            words [i] = inlineBank [0];

                            inlineTags [1] = "<" + inlineBank [1] + ">";
                        }

                        containsInline = false;
                    } else if (containsInline) {
                        words [i] = bank [j];
                    } else if (!containsInline) {
                        words [i] += bank [j];
                    }
                }
            }
                
            // Measured after tags are stripped, so markup adds no width.
            int wordSize = GetWordSize (words [i], outObject.font, outObject.fontSize);

            if (inlineTags[0] != null && inlineTags[0] != string.Empty) {
                words [i] = words [i].Insert (0, inlineTags[0]);
                inlineTags [0] = string.Empty;
            }

            if (inlineTags[1] != null && inlineTags[1] != string.Empty) {
                words [i] = words [i].Insert (words[i].Length, inlineTags[1]);
                inlineTags [1] = string.Empty;
            }

            // The first word starts the first line with no leading space.
            if (i == 0) {
                wholeSentence += words [i];
                charCount += wordSize;
            } else {
                // Wraps when the word plus a space would reach or pass the width. Example: with
                // maxWidth 200, charCount 150, space 5 and word 50, the total is 205, so the word
                // starts a new line and charCount becomes 50.
                if (charCount + spaceWidth > maxWidth || charCount + spaceWidth + wordSize >= maxWidth) {
                    wholeSentence += "\n";
                    wholeSentence += words[i];
                    charCount = wordSize;
                } else if (charCount + spaceWidth + wordSize < maxWidth) {
                    wholeSentence = wholeSentence + " " + words [i];
                    charCount += spaceWidth + wordSize;
                }
            }


        }

        return wholeSentence;
    }

    /// <summary>
    /// Consumes the tag at startIndex. currentSentence is a local copy with the consumed tag
    /// removed, so a directly following tag can be read at the same index by recursion. fullText is
    /// left as it is, and letterCount moves past the tag instead.
    /// </summary>
    void ReadInlineTag(int startIndex, string currentSentence = "", bool tagStart = true) {

        string tag = string.Empty;
        string endTag = string.Empty;

        if (tagStart) {
            for (int i = startIndex; i < currentSentence.Length; i++) {
                if (currentSentence [i].ToString() != ">") {
                    tag += currentSentence [i];

                } else {
                    tag += ">";
                    break;
                }

            }

            // Only b, color and i get a closing tag; any other tag gets an empty one.
            if (tag == "<b>") {
                endTag = "</b>";
            } else if (tag.Contains ("color") && !tag.Contains ("/")) {
                endTag = "</color>";
            } else if (tag == "<i>") {
                endTag = "</i>";
            }
                

            // The pair goes in at once, e.g. "<b></b>", so later letters inserted at letterCount
            // fall between them.
            outObject.text = outObject.text.Insert (letterCount, tag + endTag);

            currentSentence = currentSentence.Remove (startIndex, tag.Length);

            // When another opening tag follows immediately, this end tag is pushed and the method
            // recurses, nesting the next pair inside this one.
            if (currentSentence [startIndex] == '<') {
                inlineEndTag.Add (endTag);
                letterCount = startIndex + tag.Length;
                ReadInlineTag (startIndex, currentSentence, true);
            } else {
                letterCount = letterCount + tag.Length;
                inlineEndTag.Add (endTag);
            }

        } else {
            if (inlineEndTag.Count > 0) {

                // The top of the stack gives the closing tag's length, e.g. 4 for "</b>", so
                // letterCount skips that many characters of fullText.
                int endSize = inlineEndTag [inlineEndTag.Count - 1].Length;

                currentSentence = currentSentence.Remove (startIndex,endSize);

                letterCount += endSize;

                inlineEndTag.RemoveAt (inlineEndTag.Count - 1);

                // Back-to-back closing tags such as "</i></b>" are consumed in one call.
                if (startIndex < currentSentence.Length) {
                    if (startIndex + 1 < currentSentence.Length) {
                        if (currentSentence [startIndex] == '<') {
                            if (currentSentence [startIndex + 1] == '/') {
                                ReadInlineTag (startIndex, currentSentence, false);
                            }
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// Sums each glyph's advance rounded up. Example: advances 7.2 and 6.5 give 8 + 7 = 15 pixels.
    /// </summary>
    int GetWordSize(string word, Font font, int fontSize) {
        char[] tChars = word.ToCharArray ();
        CharacterInfo tChar;

        int tWidth = 0;

        for (int i = 0; i < tChars.Length; i++) {
            
            font.GetCharacterInfo (tChars [i], out tChar, fontSize);

            tWidth += Mathf.CeilToInt (tChar.advance);
        }

        return tWidth;
    }

    public bool GetFinishedWriting() {
        return finishedWriting;
    }

}
