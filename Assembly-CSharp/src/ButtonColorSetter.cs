using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colours the Image beside a pair button to show whether it is selected.
/// </summary>
public class ButtonColorSetter : MonoBehaviour
{
    [SerializeField] Color selectColor = Color.green;
    [SerializeField] Color normalColor = Color.white;

    public void SetSelectColor()
    {
        GetComponent<Image>().color = selectColor;
    }

    public void Deselect()
    {
        GetComponent<Image>().color = normalColor;
    }
}
