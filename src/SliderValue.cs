/*
 * Keeps a text label showing a slider's current value while this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SliderValue : MonoBehaviour
{
    [SerializeField] private TMP_Text Value = null;
    [SerializeField] private Slider Self = null;

    void Start()
    {
    }

    void OnEnable()
    {
        Self.onValueChanged.AddListener((_) => { ValueChanged(); });
    }

    void OnDisable()
    {
        // Removes every listener added at runtime to the slider, not only this one.
        Self.onValueChanged.RemoveAllListeners();
    }

    private void ValueChanged()
    {
        Value.text = Self.value.ToString();
    }
}
