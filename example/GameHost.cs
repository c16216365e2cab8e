using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built from its scripts as the engine would load it, and played from commands.
/// </summary>
sealed class GameHost : Host
{
    /// <summary>
    /// Used for the landing speed of a falling stone, in units per second squared.
    /// </summary>
    private const float Gravity = 9.81f;

    private readonly GameController controller;
    private readonly SceneController sceneController;
    private readonly Button newGameButton;
    private readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    private readonly Dictionary<string, TMP_Dropdown> dropdowns = new Dictionary<string, TMP_Dropdown>();
    private readonly Dictionary<string, Slider> sliders = new Dictionary<string, Slider>();
    private readonly Dictionary<string, Toggle> toggles = new Dictionary<string, Toggle>();
    private readonly Popup[] popups;
    private readonly Expander expander;
    private readonly GameObject settingsButton;
    private readonly CanvasGroup settingsGroup;
    private readonly Transform sun;
    private readonly GameObject ground;
    private readonly Transform stonesInPlay;
    private readonly GameOverPopup gameOverPopup;
    private readonly Button gameOverNewGameButton;
    private readonly TMP_Text[] gameOverTexts;
    private readonly TMP_Text feedbackText;
    /// <summary>
    /// Indexed as on the board: 0-5 are Player 1's pits, 6 its mancala, 7-12 Player 2's pits, and
    /// 13 its mancala.
    /// </summary>
    private readonly TMP_Text[] counts = new TMP_Text[Constants.PitsAndMancalaCount];
    private readonly GameObject countingOverlay;
    private readonly GameObject pitDevices;
    /// <summary>
    /// Indexed by pit id 0 to 12; the entry at Player1Mancala stays null.
    /// </summary>
    private readonly PitDeviceInput[] pits = new PitDeviceInput[Constants.PitCount + 1];
    private readonly Light pitLight;
    private readonly Light aiMoveHighlight;

    /// <summary>
    /// Latched by Watch when the Game Over popup shows, and cleared only when New Game starts a
    /// deal.
    /// </summary>
    private bool gameOver;
    /// <summary>
    /// -1 means the pointer is over no pit; "point none" only takes it off the settings button,
    /// never off a pit.
    /// </summary>
    private int mousePit = -1;
    /// <summary>
    /// True while the pit at mousePit has had OnMouseEnter and is still active.
    /// </summary>
    private bool mouseEntered;
    private string shownFeedback = "";
    private float shownAlpha;
    private bool highlightShown;
    private bool pointerOnSettings;

    public GameHost()
    {
        controller = Add<GameController>(Root, "Controller");

        // The HUD goes before the board: on a new game its closing the popups unblocks the pits
        // before the board locks them for the deal.
        var hud = Add<HUDController>(Root, "HUD");
        // PointSettings works through EventSystem.current.
        Add<EventSystem>(Root, "EventSystem");
        newGameButton = Button(hud.gameObject, "New Game", controller.NewGame);
        buttons["exit"] = Button(hud.gameObject, "Exit", controller.ExitGame);
        expander = Add<Expander>(hud.gameObject, "Settings Expander");
        buttons["settings"] = Button(expander.gameObject, "Settings Button", hud.ToggleSettings);
        settingsButton = buttons["settings"].gameObject;
        settingsGroup = Add<CanvasGroup>(expander.gameObject, "Settings Group");
        buttons["howto"] = Button(settingsGroup.gameObject, "How to Play", hud.ToggleHowToPlay);
        buttons["credits"] = Button(settingsGroup.gameObject, "Credits", hud.ToggleCredits);
        buttons["kofi"] = Button(settingsGroup.gameObject, "Ko-fi", hud.OpenKoFi);
        Set(expander, "SettingsGroup", settingsGroup);
        Set(expander, "SettingsButton", settingsButton);
        Set(expander, "FadeCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
        feedbackText = Text(hud.gameObject, "Feedback");
        gameOverPopup = Popup<GameOverPopup>(hud.gameObject, "Game Over");
        // Each name is both the text object's name and the GameOverPopup field it fills; this
        // order fixes gameOverTexts[0..2] as Print reads them.
        gameOverTexts = new[] { "Player1Score", "Player2Score", "Winner" }.Select(field =>
        {
            var text = Text(gameOverPopup.gameObject, field);
            Set(gameOverPopup, field, text);
            return text;
        }).ToArray();
        gameOverNewGameButton = Button(gameOverPopup.gameObject, "New Game", controller.NewGame);
        var settingsPopup = Popup<SettingsPopup>(hud.gameObject, "Settings");
        dropdowns["player1"] = Control<TMP_Dropdown>(settingsPopup, "Player1Dropdown");
        dropdowns["player2"] = Control<TMP_Dropdown>(settingsPopup, "Player2Dropdown");
        foreach (var dropdown in dropdowns.Values)
        {
            // The options are the PlayerType names in value order; "set player1 ..." picks one by
            // name, ignoring case.
            dropdown.options.AddRange(Enum.GetNames(typeof(PlayerType)).Select(name => new TMP_Dropdown.OptionData(name)));
        }
        sliders["stones"] = Slider(settingsPopup, "NumberOfStonesSlider", Constants.MinStones, Constants.MaxStones);
        sliders["difficulty"] = Slider(settingsPopup, "DifficultySlider", 1, 5);
        sliders["speed"] = Slider(settingsPopup, "PlaySpeedSlider", Constants.Speeds.Slow, Constants.Speeds.Fast);
        toggles["feedback"] = Control<Toggle>(settingsPopup, "FeedbackToggle");
        toggles["inspace"] = Control<Toggle>(settingsPopup, "InSpaceToggle");
        toggles["hardcore"] = Control<Toggle>(settingsPopup, "HardcoreToggle");
        buttons["save"] = Button(settingsPopup.gameObject, "Save", settingsPopup.SavePlayerPrefsAndClose);
        var howToPlayPopup = Popup<Popup>(hud.gameObject, "How to Play");
        var creditsPopup = Popup<CreditsPopup>(hud.gameObject, "Credits");
        popups = new[] { settingsPopup, howToPlayPopup, creditsPopup };
        Set(hud, "NewGameButton", newGameButton);
        Set(hud, "SettingsPopup", settingsPopup);
        Set(hud, "GameOverPopup", gameOverPopup);
        Set(hud, "HowToPlayPopup", howToPlayPopup);
        Set(hud, "CreditsPopup", creditsPopup);
        Set(hud, "FeedbackText", feedbackText);
        // The message fades in and back out; Watch treats alpha rising from 0 as a new showing of
        // the same text.
        Set(hud, "FadeInCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));

        sceneController = Add<SceneController>(Root, "Board");
        var board = sceneController.gameObject;
        // Both stone prefabs share these two clips.
        var clips = new List<AudioClip> { new AudioClip { name = "Clack" }, new AudioClip { name = "Click" } };
        Set(sceneController, "StonePrefabs", new List<GameObject> { StonePrefab("Round Stone", clips), StonePrefab("Flat Stone", clips) });
        Set(sceneController, "StoneMaterials", new[] { "Red", "Green", "Blue" }.Select(name => new Material { name = name }).ToList());
        countingOverlay = Child(board, "Counting Overlay");
        for (var pit = 0; pit < counts.Length; pit++)
        {
            counts[pit] = Text(countingOverlay, "Count " + pit);
            counts[pit].text = "00";
        }
        // Player 1 gets 0-5 and 6, and Player 2 gets 7-12 and 13, matching the layout Print draws.
        Set(sceneController, "Player1PitCounts", counts.Take(6).ToArray());
        Set(sceneController, "Player1MancalaCount", counts[6]);
        Set(sceneController, "Player1Overlay", Child(countingOverlay, "Player 1"));
        Set(sceneController, "Player2PitCounts", counts.Skip(7).Take(6).ToArray());
        Set(sceneController, "Player2MancalaCount", counts[13]);
        Set(sceneController, "Player2Overlay", Child(countingOverlay, "Player 2"));
        ground = Child(board, "Ground");
        Set(sceneController, "TheGround", ground);
        Set(sceneController, "CountingOverlay", countingOverlay);
        stonesInPlay = Child(board, "Stones In Play").transform;
        Set(sceneController, "StonesInPlay", stonesInPlay.gameObject);
        Set(sceneController, "UnusedStones", Child(board, "Unused Stones"));
        aiMoveHighlight = Add<Light>(board, "AI Move Highlight");
        Set(sceneController, "AIMoveHighlight", aiMoveHighlight.gameObject);

        pitLight = Add<Light>(board, "Pit Light");
        pitDevices = Child(board, "Pit Devices");
        // One device for each id from 0 to 12 except Player1Mancala.
        foreach (var id in Enumerable.Range(0, 13).Where(id => id != Constants.Player1Mancala))
        {
            pits[id] = Add<PitDeviceInput>(pitDevices, "Pit " + id);
            // PitAt finds a pit from a light's x and z, so no two of these positions may share
            // both.
            pits[id].transform.position = Constants.PitPositions[id];
            Set(pits[id], "Controller", controller.gameObject);
            Set(pits[id], "PointLight", pitLight.gameObject);
            Set(pits[id], "ID", id);
        }
        Set(sceneController, "PitDevices", pitDevices);

        sun = Add<Light>(Root, "Sun").transform;
        sun.position = new Vector3(3, 4, 0);
        Set(sun.gameObject.AddComponent<SolarCircling>(), "Target", board);

        // These static fields are read by Watch and Print; clearing them keeps anything from
        // before this scene out of the report.
        Application.openedURL = null;
        AudioSource.playCount = 0;
    }

    protected override string Help => "commands: click new|exit|settings|howto|credits|kofi|save|<pit 0-5 or 7-12>, "
                                      + "point <pit>|settings|none, set player1|player2 human|ai, "
                                      + "set stones|difficulty|speed <n>, set feedback|inspace|hardcore on|off, wait <seconds>";

    /// <summary>
    /// A deal or a move is animating, or the computer is at its turn; once the game is over the
    /// computer's turn has ended even though the HUD's New Game button stays off.
    /// </summary>
    protected override bool Busy => Engine.IsRunning(sceneController) || Engine.IsRunning(controller)
                                    || !newGameButton.interactable && !gameOver;

    /// <summary>
    /// Only the last case of Busy holds: the computer is at its turn and nothing animates.
    /// </summary>
    protected override bool Searching => Busy && !Engine.IsRunning(sceneController) && !Engine.IsRunning(controller);

    protected override bool Execute(string[] words)
    {
        switch (words)
        {
            case { Length: 2 } when words[0] == "click" && words[1] == "new":
                // The Game Over popup's button lies over the HUD's.
                (gameOverPopup.isActiveAndEnabled ? gameOverNewGameButton : newGameButton).OnPointerClick(null);
                // Only a click that started the deal clears the flag; a New Game button that did
                // nothing leaves the game over.
                if (Engine.IsRunning(sceneController))
                {
                    gameOver = false;
                }
                return true;
            case { Length: 2 } when words[0] == "click" && buttons.TryGetValue(words[1], out var button):
                button.OnPointerClick(null);
                return true;
            // Point comes first so the pit gets OnMouseEnter before the click, as with a real
            // pointer; an inactive pit ignores the click, but the command still counts as
            // understood.
            case { Length: 2 } when words[0] == "click" && IsPit(words[1], out var pit):
                Point(pit);
                if (pits[pit].isActiveAndEnabled)
                {
                    pits[pit].gameObject.SendMessage("OnMouseUpAsButton");
                }
                return true;
            case { Length: 2 } when words[0] == "point" && IsPit(words[1], out var pit):
                Point(pit);
                return true;
            case { Length: 2 } when words[0] == "point" && (words[1] == "settings" || words[1] == "none"):
                PointSettings(words[1] == "settings");
                return true;
            // The popup's controls are in reach of the player's hand only while it is open.
            case { Length: 3 } when words[0] == "set" && dropdowns.TryGetValue(words[1], out var dropdown):
                // An unknown option returns false; a known one is accepted even on a closed popup,
                // where it changes nothing.
                var option = dropdown.options.FindIndex(o => o.text.Equals(words[2], StringComparison.OrdinalIgnoreCase));
                if (option >= 0 && dropdown.isActiveAndEnabled)
                {
                    dropdown.value = option;
                }
                return option >= 0;
            case { Length: 3 } when words[0] == "set" && sliders.TryGetValue(words[1], out var slider) && float.TryParse(words[2], out var value):
                if (slider.isActiveAndEnabled)
                {
                    slider.value = value;
                }
                return true;
            case { Length: 3 } when words[0] == "set" && toggles.TryGetValue(words[1], out var toggle) && (words[2] == "on" || words[2] == "off"):
                if (toggle.isActiveAndEnabled)
                {
                    toggle.isOn = words[2] == "on";
                }
                return true;
            case { Length: 2 } when words[0] == "wait" && float.TryParse(words[1], out var seconds):
                Wait(seconds);
                return true;
        }
        return false;
    }

    private static bool IsPit(string word, out int pit)
    {
        return int.TryParse(word, out pit) && (Board.IsPlayer1Pit(pit) || Board.IsPlayer2Pit(pit));
    }

    private void Point(int pit)
    {
        // Leave the old pit first. mouseEntered is true only while mousePit >= 0, because
        // MouseOverPit sets it only then.
        if (pit != mousePit && mouseEntered)
        {
            pits[mousePit].gameObject.SendMessage("OnMouseExit");
        }
        // A new pit starts unentered so that MouseOverPit sends it OnMouseEnter; pointing again at
        // the same pit sends nothing.
        if (pit != mousePit)
        {
            mouseEntered = false;
            mousePit = pit;
        }
        MouseOverPit();
    }

    /// <summary>
    /// The pointer enters, moves over and leaves the settings button, which lies inside the
    /// Expander's object.
    /// </summary>
    private void PointSettings(bool onButton)
    {
        // Repeating the same pointing does nothing, so the expander never gets two enters or two
        // exits in a row.
        if (onButton == pointerOnSettings)
        {
            return;
        }
        pointerOnSettings = onButton;
        var eventData = new PointerEventData(EventSystem.current);
        // The hit list holds the settings button only while the pointer is on it.
        EventSystem.current.underPointer.Clear();
        if (onButton)
        {
            EventSystem.current.underPointer.Add(settingsButton);
            eventData.hovered.Add(settingsButton);
            expander.OnPointerEnter(eventData);
            expander.OnPointerMove(eventData);
        }
        else
        {
            expander.OnPointerExit(eventData);
        }
    }

    protected override void BeforeUpdate()
    {
        // In place of the engine's physics: a stone above the board lands and hits it at the
        // speed of its fall.
        for (var i = 0; i < stonesInPlay.childCount; i++)
        {
            var stone = stonesInPlay.GetChild(i);
            var height = stone.position.y;
            // Only stones still in the air; those at height 0 or below are left alone.
            if (stone.gameObject.activeInHierarchy && height > 0)
            {
                // The stone is grounded before the message, so it lands and sounds once, not again
                // on the next frame.
                stone.position = new Vector3(stone.position.x, 0, stone.position.z);
                // This is free-fall speed from that height: a drop of 2 units hits at sqrt(2 ×
                // 9.81 × 2) ≈ 6.26, pointing down.
                stone.gameObject.SendMessage("OnCollisionEnter", new Collision(new Vector3(0, -MathF.Sqrt(2 * Gravity * height), 0)));
            }
        }
        // This runs every frame, so a pit that turns active under a resting pointer gets
        // OnMouseEnter.
        MouseOverPit();
    }

    /// <summary>
    /// An active pit under the mouse gets OnMouseEnter once, as the engine's raycast finds it.
    /// </summary>
    private void MouseOverPit()
    {
        var over = mousePit >= 0 && pits[mousePit].isActiveAndEnabled;
        if (over && !mouseEntered)
        {
            pits[mousePit].gameObject.SendMessage("OnMouseEnter");
        }
        // A pit that turns inactive loses the entered state without OnMouseExit and is entered
        // anew later.
        mouseEntered = over;
    }

    protected override void Watch()
    {
        // The flag stays on after the popup closes, until New Game clears it.
        gameOver |= gameOverPopup.isActiveAndEnabled;

        // Reported once each time the highlight lights up, not on every frame it stays lit.
        var lit = aiMoveHighlight.intensity > 0;
        if (lit && !highlightShown)
        {
            Output.WriteLine("computer plays pit " + PitAt(aiMoveHighlight.transform.position));
        }
        highlightShown = lit;

        if (Application.openedURL != null)
        {
            Output.WriteLine("opened " + Application.openedURL);
            // Cleared so each opened address is printed once.
            Application.openedURL = null;
        }

        // A message starts when the text changes, or when the same text fades in again.
        var text = feedbackText.text;
        var alpha = feedbackText.alpha;
        // A text of only dots is the computer's thinking blink; it is reported once when it
        // starts, not on each change in the number of dots.
        if (text.Trim('.') == "")
        {
            if (text != shownFeedback && shownFeedback.Trim('.') != "")
            {
                Output.WriteLine("feedback: ... (blinking while the computer thinks)");
            }
        }
        else if (text != shownFeedback || alpha > 0 && shownAlpha == 0)
        {
            Output.WriteLine("feedback: " + text);
        }
        shownFeedback = text;
        shownAlpha = alpha;
    }

    protected override void Print()
    {
        if (countingOverlay.activeInHierarchy)
        {
            // Player 2's pits run right to left along the top, so 12 sits above 0, with the
            // mancalas at the ends.
            Output.WriteLine($"    {counts[12].text} {counts[11].text} {counts[10].text} {counts[9].text} {counts[8].text} {counts[7].text}");
            Output.WriteLine($"{counts[13].text}                               {counts[6].text}");
            Output.WriteLine($"    {counts[0].text} {counts[1].text} {counts[2].text} {counts[3].text} {counts[4].text} {counts[5].text}");
        }
        else
        {
            Output.WriteLine("(counts hidden)");
        }
        foreach (var popup in popups.Where(p => p.isActiveAndEnabled))
        {
            Output.WriteLine("popup: " + popup.gameObject.name + (popup is SettingsPopup ? ": " + Controls : ""));
        }
        if (gameOverPopup.isActiveAndEnabled)
        {
            Output.WriteLine($"Game Over: Player 1 {gameOverTexts[0].text}, Player 2 {gameOverTexts[1].text}. {gameOverTexts[2].text}");
        }
        if (pitDevices.activeInHierarchy)
        {
            Output.WriteLine("the pits take input");
        }
        if (pitLight.intensity > 0)
        {
            Output.WriteLine("light on pit " + PitAt(pitLight.transform.position));
        }
        if (!ground.activeSelf)
        {
            Output.WriteLine("the ground is hidden");
        }
        Output.WriteLine(string.Format(CultureInfo.InvariantCulture, "settings group alpha {0:F2}", settingsGroup.alpha));
        Output.WriteLine(string.Format(CultureInfo.InvariantCulture, "sun at ({0:F1}, {1:F1}, {2:F1}) heading {3:F0}",
                                       sun.position.x, sun.position.y, sun.position.z, sun.eulerAngles.y));
        Output.WriteLine("stone sounds: " + AudioSource.playCount);
        // Reset so each print counts only the sounds since the previous one.
        AudioSource.playCount = 0;
    }

    /// <summary>
    /// A slider's text is its first child, the label Slider() adds, so this shows what SliderValue
    /// wrote there.
    /// </summary>
    private string Controls => string.Join(", ",
        dropdowns.Select(d => d.Key + " " + d.Value.options[d.Value.value].text)
            .Concat(sliders.Select(s => s.Key + " " + s.Value.transform.GetChild(0).GetComponent<TMP_Text>().text))
            .Concat(toggles.Select(t => t.Key + (t.Value.isOn ? " on" : " off"))));

    private static int PitAt(Vector3 position)
    {
        // Only x and z are matched, since the lights sit above the pit; gives -1 when no pit lies
        // there.
        return Array.FindIndex(Constants.PitPositions, p => p.x == position.x && p.z == position.z);
    }

    private static GameObject StonePrefab(string name, List<AudioClip> clips)
    {
        // A prefab lies outside the scene and is never active itself.
        var stone = new GameObject(name);
        stone.SetActive(false);
        stone.AddComponent<Stone>();
        var renderer = stone.AddComponent<Renderer>();
        stone.AddComponent<LODGroup>().SetLODs(new[] { new LOD { renderers = new[] { renderer } } });
        Set(stone.AddComponent<StoneCollisionAudioPlayer>(), "CollisionSounds", clips);
        return stone;
    }

    private static Button Button(GameObject parent, string name, Action onClick)
    {
        var button = Add<Button>(parent, name);
        button.onClick.AddListener(onClick);
        return button;
    }

    private static TMP_Text Text(GameObject parent, string name)
    {
        return Add<TextMeshProUGUI>(parent, name);
    }

    /// <summary>
    /// The object is named after the popup field it fills.
    /// </summary>
    private static T Control<T>(SettingsPopup popup, string field) where T : Component, new()
    {
        var control = Add<T>(popup.gameObject, field);
        Set(popup, field, control);
        return control;
    }

    /// <summary>
    /// A slider of whole numbers with a SliderValue and its label, which shows the slider's first
    /// value as the scene holds it.
    /// </summary>
    private static Slider Slider(SettingsPopup popup, string field, int min, int max)
    {
        var slider = Control<Slider>(popup, field);
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = true;
        // The value and the label both start at the minimum, so they agree from the start.
        slider.value = min;
        var label = Text(slider.gameObject, "Value");
        label.text = min.ToString();
        var sliderValue = slider.gameObject.AddComponent<SliderValue>();
        Set(sliderValue, "Value", label);
        Set(sliderValue, "Self", slider);
        return slider;
    }

    private static T Popup<T>(GameObject parent, string name) where T : Popup, new()
    {
        var popup = Add<T>(parent, name);
        // Popups start closed; the HUD opens them.
        popup.gameObject.SetActive(false);
        return popup;
    }
}
