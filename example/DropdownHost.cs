using TMPro;
using UnityEngine.UI;

/// <summary>
/// The dropdown sample's scene: two dropdowns, one of them with a placeholder, and a button that
/// shows what they hold.
/// </summary>
sealed class DropdownHost : Host
{
    private readonly TMP_Dropdown withPlaceholder;
    private readonly TMP_Dropdown withoutPlaceholder;
    private readonly Button button;
    private readonly TextMeshProUGUI text;

    public DropdownHost()
    {
        var sample = Add<DropdownSample>(Root, "Dropdown Sample");
        text = Add<TextMeshProUGUI>(sample.gameObject, "Text");
        withoutPlaceholder = Dropdown(sample.gameObject, "Dropdown Without Placeholder");
        withPlaceholder = Dropdown(sample.gameObject, "Dropdown With Placeholder");
        // -1 leaves the dropdown with no option chosen, which is the state its placeholder is for.
        withPlaceholder.value = -1;
        button = Add<Button>(sample.gameObject, "Button");
        button.onClick.AddListener(sample.OnButtonClick);
        // The sample's fields are filled by name, so these strings must match DropdownSample's
        // field names.
        Set(sample, "text", text);
        Set(sample, "dropdownWithoutPlaceholder", withoutPlaceholder);
        Set(sample, "dropdownWithPlaceholder", withPlaceholder);
    }

    protected override string Help => "commands: set with|without <option 0-2>, click button";

    protected override bool Execute(string[] words)
    {
        switch (words)
        {
            // Both dropdowns hold the same three options from Dropdown(), so one bound serves
            // both: 0 to 2.
            case { Length: 3 } when words[0] == "set" && (words[1] == "with" || words[1] == "without")
                                    && int.TryParse(words[2], out var option) && option >= 0 && option < withPlaceholder.options.Count:
                (words[1] == "with" ? withPlaceholder : withoutPlaceholder).value = option;
                return true;
            case { Length: 2 } when words[0] == "click" && words[1] == "button":
                button.OnPointerClick(null);
                return true;
        }
        return false;
    }

    protected override void Print()
    {
        Output.WriteLine($"without placeholder: {withoutPlaceholder.value}, with placeholder: {withPlaceholder.value}");
        Output.WriteLine(text.text);
    }

    /// <summary>
    /// Three options are added, so valid values are 0, 1 and 2, as the help text says.
    /// </summary>
    private static TMP_Dropdown Dropdown(UnityEngine.GameObject parent, string name)
    {
        var dropdown = Add<TMP_Dropdown>(parent, name);
        foreach (var option in new[] { "Option A", "Option B", "Option C" })
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData(option));
        }
        return dropdown;
    }
}
