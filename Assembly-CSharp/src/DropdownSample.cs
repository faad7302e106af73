/*
 * Shows the two dropdowns' selected indices in a text label when the button is clicked, or an
 * error text instead.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// An example script showing how to handle dropdown example
/// </summary>

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        // Only the placeholder dropdown is checked; a value of -1 or below selects the error text,
        // whatever the other dropdown holds.
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value
            : "Error: Please make a selection";
    }
}
