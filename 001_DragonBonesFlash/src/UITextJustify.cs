/*
 * Re-wraps the Text's original string at 27, 28 and 29 characters per line, widening gaps between
 * words on lines not near the paragraph's end. Each pass keeps its result only if its badness
 * beats the best pass so far, so ties keep the earlier width.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tries to make an uneven wordwrapped text look nice and even.
/// It does this by simply moving each line if it finds a better word wrapping.
/// The "badness" is the cubed sum of spaces left on the lines.
/// </summary>
public class UITextJustify : MonoBehaviour
{
    public int CharsPerLine = 30;

    private Text _text;
    private string _originalText;
    /// <summary>
    /// A pass is applied only if its badness is below this value, which starts at 99999 and then
    /// holds the best badness seen.
    /// </summary>
    private float _prevBadness = 99999;

    private void Awake()
    {
        _text = gameObject.GetComponent<Text>();
        _originalText = _text.text;
    }

    /// <summary>
    /// Integer average; it is only called with a non-empty line, so the division never sees zero.
    /// </summary>
    private int averageLength(List<string> words)
    {
        int total = 0;

        foreach (string word in words)
        {
            total += word.Length;
        }
        return total / words.Count;
    }

    /// <summary>
    /// Word lengths plus one space per word.
    /// </summary>
    private int totalLength(List<string> words)
    {

        int total = 0;
        foreach (string word in words)
        {
            total += word.Length;
        }


        return total + words.Count;
    }

    void Start()
    {
        CharsPerLine = 27;
        justify();

        CharsPerLine = 28;
        justify();



        CharsPerLine = 29;
        justify();
    

    }

    void Update()
    {

    }

    private void justify()
    {
        float badness = 0;

        string text = "";

        List<string> paragraphs = new List<string>(_originalText.Split('\n'));

        foreach (string paragraph in paragraphs)
        {

            List<string> words = new List<string>(paragraph.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries));


            int charCount = 0;

            while (words.Count > 0)
            {


                List<string> lineWords = new List<string>();

                int lineChars = 0;

                string justifiedLine = "";

                // Greedy fill: the first word is always taken even if longer than the limit.
                // lineChars counts each word plus a trailing space, so "hello world" gives 6 and
                // then 12.
                while (words.Count > 0 && (lineWords.Count == 0 || lineChars + words[0].Length < CharsPerLine))
                {
                    lineWords.Add(words[0]);
                    lineChars += words[0].Length + 1;
                    words.RemoveAt(0);
                }

                charCount += lineChars;

                // Free room if words had no spaces at all: at 27 with words of 10, 8 and 5
                // characters, lineChars is 26 and this gives 27 - 26 + 3 = 4.
                int seperatorsToAdd = CharsPerLine - lineChars + lineWords.Count;

                int solvedSeperators = 0;

                for (int i = lineWords.Count - 1; i >= 0; i--)
                {
                    if (i == 0)
                        justifiedLine = lineWords[i] + justifiedLine;
                    else
                        justifiedLine = " " + lineWords[i] + justifiedLine;

                    // Lines are padded only while more than a third of the width (8.91 at 27) of
                    // the paragraph remains beyond charCount, so the closing lines stay ragged.
                    if ((paragraph.Length - charCount) > (CharsPerLine * 0.33f) && i != 0)                    
                    {
                        // Spaces are prepended before " word", widening the gap to its left. With
                        // 4 free and 3 words that is one space per gap, stopping once the line
                        // reaches the limit minus half the average word length.
                        int newSpaces = seperatorsToAdd / lineWords.Count;
                        for (int j = 0; j < newSpaces; j++)
                        {
                            if (totalLength(lineWords) + solvedSeperators < CharsPerLine - averageLength(lineWords) / 2)
                            {
                                justifiedLine = " " + justifiedLine;
                                solvedSeperators++;

                            }

                        }
                    }

                }

                // Cubing penalises large gaps most; a line longer than the limit gives a negative
                // term.
                badness += Mathf.Pow(CharsPerLine - justifiedLine.Length, 3);
                text += (justifiedLine + "\n");
            }

            // An empty paragraph has no words, so this keeps it as a blank line; a paragraph of
            // only spaces adds no line.
            if (paragraph.Length == 0)
            {
                    text += "\n";
            }



        }


        if (_prevBadness > badness)
        {
            _prevBadness = badness;

            _text.text = text;
        }




    }



}
