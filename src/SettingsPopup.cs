/*
 * Mirrors the stored game settings into a popup's dropdowns, sliders and toggles, and writes them
 * back. Start fills the controls from Settings. SavePlayerPrefsAndClose compares each control with
 * Settings, copies over any value that differs, and records which setting changed. It then saves,
 * broadcasts the list of changes, and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsPopup : Popup
{
    [SerializeField] private TMP_Dropdown Player1Dropdown = null;
    [SerializeField] private TMP_Dropdown Player2Dropdown = null;
    [SerializeField] private Slider NumberOfStonesSlider = null;
    [SerializeField] private Slider DifficultySlider = null;   
    [SerializeField] private Slider PlaySpeedSlider = null;
    [SerializeField] private Toggle FeedbackToggle = null;
    [SerializeField] private Toggle InSpaceToggle = null;
    [SerializeField] private Toggle HardcoreToggle = null;


    private void Start()
    {
        LoadPlayerPrefs();
    }

    private void LoadPlayerPrefs()
    {
        // A dropdown option's index is taken as the PlayerType enum's integer value, both here and
        // when saving.
        Player1Dropdown.value = (int)Settings.Player1;
        Player2Dropdown.value = (int)Settings.Player2;
        NumberOfStonesSlider.value = Settings.StonesPerPit;
        DifficultySlider.value = Settings.Difficulty;
        PlaySpeedSlider.value = Settings.PlaySpeed;
        FeedbackToggle.isOn = Settings.Feedback;
        InSpaceToggle.isOn = Settings.InSpace;
        HardcoreToggle.isOn = Settings.Hardcore;
    }

    public void SavePlayerPrefsAndClose()
    {
        List<Setting> changes = new List<Setting>();

        // Slider values are cast to int, so a value of 2.7 is stored as 2.
        if (Settings.Difficulty != (int)DifficultySlider.value)
        {
            Settings.Difficulty = (int)DifficultySlider.value;
            changes.Add(Setting.Difficulty);
        }
        if (Settings.StonesPerPit != (int)NumberOfStonesSlider.value)
        {
            Settings.StonesPerPit = (int)NumberOfStonesSlider.value;
            changes.Add(Setting.StonesPerPit);
        }
        if (Settings.Hardcore != HardcoreToggle.isOn)
        {
            Settings.Hardcore = HardcoreToggle.isOn;
            changes.Add(Setting.Hardcore);
        }
        if ((int)Settings.Player1 != Player1Dropdown.value)
        {
            Settings.Player1 = (PlayerType)Player1Dropdown.value;
            changes.Add(Setting.PlayerType);
        }
        if ((int)Settings.Player2 != Player2Dropdown.value)
        {
            Settings.Player2 = (PlayerType)Player2Dropdown.value;
            // If both players changed, Setting.PlayerType appears twice in the broadcast array.
            changes.Add(Setting.PlayerType);
        }
        if (Settings.Feedback != FeedbackToggle.isOn)
        {
            Settings.Feedback = FeedbackToggle.isOn;
            changes.Add(Setting.Feedback);
        }
        if (Settings.PlaySpeed != PlaySpeedSlider.value)
        {
            Settings.PlaySpeed = (int)PlaySpeedSlider.value;
            changes.Add(Setting.PlaySpeed);
        }
        if (Settings.InSpace != InSpaceToggle.isOn)
        {
            Settings.InSpace = InSpaceToggle.isOn;
            changes.Add(Setting.InSpace);
        }

        // Settings are saved before the broadcast, and the broadcast is sent even when the change
        // list is empty.
        Settings.Save();
        Messenger<Setting[]>.Broadcast(Constants.Events.SettingsSaved, changes.ToArray());

        ClosePopup();
    }



}
