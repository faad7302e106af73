// Stand-in for TextMeshPro's TMP_InputValidator: a custom validator puts each typed character into
// the text itself and returns it, or returns 0 to refuse it.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
