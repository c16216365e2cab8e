/*
 * Shows the indices picked in two TextMeshPro dropdowns when the button handler runs, or an error
 * text instead.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text = null;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder = null;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder = null;

    public void OnButtonClick()
    {
        // Only the placeholder dropdown is tested against -1, which means it has no selection.
        text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value : "Error: Please make a selection";
    }
}
