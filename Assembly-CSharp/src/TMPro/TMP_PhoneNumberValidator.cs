/*
 * Builds a "(123) 456-7890" style string one digit at a time; non-digits return (char)0 and are
 * rejected.
 */
using System;
using UnityEngine;

namespace TMPro
{
    [Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        // Custom Text Input Validator for the format of a specific phone number format (123) 456-7890
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            if (ch < '0' || ch > '9')
                return (char)0;

            // The loop runs for every i up to srcLength, but only the case where i equals
            // srcLength edits the text, and because that is the last pass, its pos value is the
            // one kept. Example: "(12" (length 3) plus '3' becomes "(123) " with pos 6; "(123)
            // 456" plus '7' becomes "(123) 456-7" with pos 11.
            int srcLength = text.Length;
            for (int i = 0; i < srcLength + 1; i++)
            {
                // need to test the character at each position.
                switch (i)
                {
                    case 0: if (i == srcLength) { text = "(" + ch; } pos = 2; break;
                    case 1: if (i == srcLength) { text = text + ch; } pos = 2; break;
                    case 2: if (i == srcLength) { text = text + ch; } pos = 3; break;
                    case 3: if (i == srcLength) { text = text + ch + ") "; } pos = 6; break;
                    // Cases 4, 5 and 9 add a missing ") ", space or "-" before the digit when the
                    // text lacks it, e.g. "(123" plus '4' becomes "(123) 4".
                    case 4: if (i == srcLength) { text = text + ") " + ch; } pos = 7; break;
                    case 5: if (i == srcLength) { text = text + " " + ch; } pos = 7; break;
                    case 6: if (i == srcLength) { text = text + ch; } pos = 7; break;
                    case 7: if (i == srcLength) { text = text + ch; } pos = 8; break;
                    case 8: if (i == srcLength) { text = text + ch + "-"; } pos = 10; break;
                    case 9: if (i == srcLength) { text = text + "-" + ch; } pos = 11; break;
                    case 10: if (i == srcLength) { text = text + ch; } pos = 11; break;
                    case 11: if (i == srcLength) { text = text + ch; } pos = 12; break;
                    case 12: if (i == srcLength) { text = text + ch; } pos = 13; break;
                    // At 14 characters or more, no case matches i == srcLength, so the text stays
                    // as it is, pos ends at 14, and ch is still returned.
                    case 13: if (i == srcLength) { text = text + ch; } pos = 14; break;
                }
            }

            return ch;
        }
    }
}
