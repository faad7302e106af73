/*
 * Accepts only the digits '0' to '9'. Each one is appended to the end of the text regardless of
 * pos, and the caret moves one place; any other character returns (char)0 and changes nothing.
 */
using System;
using UnityEngine;

namespace TMPro
{
    [Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom Text Input Validator for Digits between 0 and 9
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch;
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
