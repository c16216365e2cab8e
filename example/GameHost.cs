using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's scene, built from its scripts as the engine would load it, and played from commands.
/// </summary>
sealed class GameHost : Host
{
    private readonly GameController controller;
    private readonly SceneController sceneController;
    private readonly Button newGameButton;
    private readonly Button exitButton;
    private readonly GameOverPopup gameOverPopup;
    private readonly Button gameOverNewGameButton;
    private readonly TMP_Text[] gameOverTexts;
    private readonly TMP_Text feedbackText;
    private readonly TMP_Text[] counts = new TMP_Text[Constants.PitsAndMancalaCount];
    private readonly GameObject countingOverlay;
    private readonly GameObject pitDevices;
    private readonly PitDeviceInput[] pits = new PitDeviceInput[Constants.PitCount + 1];
    private readonly Light pitLight;
    private readonly Light aiMoveHighlight;

    private bool gameOver;
    private int mousePit = -1;
    private bool mouseEntered;
    private string shownFeedback = "";
    private float shownAlpha;
    private bool highlightShown;

    public GameHost()
    {
        controller = Add<GameController>(Root, "Controller");

        // The HUD goes before the board: on a new game its closing the popups unblocks the pits
        // before the board locks them for the deal.
        var hud = Add<HUDController>(Root, "HUD");
        newGameButton = Button(hud.gameObject, "New Game", controller.NewGame);
        exitButton = Button(hud.gameObject, "Exit", controller.ExitGame);
        feedbackText = Text(hud.gameObject, "Feedback");
        gameOverPopup = Popup<GameOverPopup>(hud.gameObject, "Game Over");
        gameOverTexts = new[] { "Player1Score", "Player2Score", "Winner" }.Select(field =>
        {
            var text = Text(gameOverPopup.gameObject, field);
            Set(gameOverPopup, field, text);
            return text;
        }).ToArray();
        gameOverNewGameButton = Button(gameOverPopup.gameObject, "New Game", controller.NewGame);
        var settingsPopup = Popup<SettingsPopup>(hud.gameObject, "Settings");
        var howToPlayPopup = Popup<Popup>(hud.gameObject, "How to Play");
        var creditsPopup = Popup<CreditsPopup>(hud.gameObject, "Credits");
        Set(hud, "NewGameButton", newGameButton);
        Set(hud, "SettingsPopup", settingsPopup);
        Set(hud, "GameOverPopup", gameOverPopup);
        Set(hud, "HowToPlayPopup", howToPlayPopup);
        Set(hud, "CreditsPopup", creditsPopup);
        Set(hud, "FeedbackText", feedbackText);
        Set(hud, "FadeInCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));

        sceneController = Add<SceneController>(Root, "Board");
        var board = sceneController.gameObject;
        var clips = new List<AudioClip> { new AudioClip { name = "Clack" }, new AudioClip { name = "Click" } };
        Set(sceneController, "StonePrefabs", new List<GameObject> { StonePrefab("Round Stone", clips), StonePrefab("Flat Stone", clips) });
        Set(sceneController, "StoneMaterials", new[] { "Red", "Green", "Blue" }.Select(name => new Material { name = name }).ToList());
        countingOverlay = Child(board, "Counting Overlay");
        for (var pit = 0; pit < counts.Length; pit++)
        {
            counts[pit] = Text(countingOverlay, "Count " + pit);
            counts[pit].text = "00";
        }
        Set(sceneController, "Player1PitCounts", counts.Take(6).ToArray());
        Set(sceneController, "Player1MancalaCount", counts[6]);
        Set(sceneController, "Player1Overlay", Child(countingOverlay, "Player 1"));
        Set(sceneController, "Player2PitCounts", counts.Skip(7).Take(6).ToArray());
        Set(sceneController, "Player2MancalaCount", counts[13]);
        Set(sceneController, "Player2Overlay", Child(countingOverlay, "Player 2"));
        Set(sceneController, "TheGround", Child(board, "Ground"));
        Set(sceneController, "CountingOverlay", countingOverlay);
        Set(sceneController, "StonesInPlay", Child(board, "Stones In Play"));
        Set(sceneController, "UnusedStones", Child(board, "Unused Stones"));
        aiMoveHighlight = Add<Light>(board, "AI Move Highlight");
        Set(sceneController, "AIMoveHighlight", aiMoveHighlight.gameObject);

        pitLight = Add<Light>(board, "Pit Light");
        pitDevices = Child(board, "Pit Devices");
        foreach (var id in Enumerable.Range(0, 13).Where(id => id != Constants.Player1Mancala))
        {
            pits[id] = Add<PitDeviceInput>(pitDevices, "Pit " + id);
            pits[id].transform.position = Constants.PitPositions[id];
            Set(pits[id], "Controller", controller.gameObject);
            Set(pits[id], "PointLight", pitLight.gameObject);
            Set(pits[id], "ID", id);
        }
        Set(sceneController, "PitDevices", pitDevices);
    }

    protected override string Help => "commands: click new|exit|<pit 0-5 or 7-12>, point <pit>, wait <seconds>";

    /// <summary>
    /// A deal or a move is animating, or the computer is at its turn; once the game is over the
    /// computer's turn has ended even though the HUD's New Game button stays off.
    /// </summary>
    protected override bool Busy => Engine.IsRunning(sceneController) || Engine.IsRunning(controller)
                                    || !newGameButton.interactable && !gameOver;

    protected override bool Searching => Busy && !Engine.IsRunning(sceneController) && !Engine.IsRunning(controller);

    protected override bool Execute(string[] words)
    {
        switch (words)
        {
            case { Length: 2 } when words[0] == "click" && words[1] == "new":
                // The Game Over popup's button lies over the HUD's.
                (gameOverPopup.isActiveAndEnabled ? gameOverNewGameButton : newGameButton).OnPointerClick(null);
                if (Engine.IsRunning(sceneController))
                {
                    gameOver = false;
                }
                return true;
            case { Length: 2 } when words[0] == "click" && words[1] == "exit":
                exitButton.OnPointerClick(null);
                return true;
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
        if (pit != mousePit && mouseEntered)
        {
            pits[mousePit].gameObject.SendMessage("OnMouseExit");
        }
        if (pit != mousePit)
        {
            mouseEntered = false;
            mousePit = pit;
        }
        Input();
    }

    /// <summary>
    /// An active pit under the mouse gets OnMouseEnter once, as the engine's raycast finds it.
    /// </summary>
    protected override void Input()
    {
        var over = mousePit >= 0 && pits[mousePit].isActiveAndEnabled;
        if (over && !mouseEntered)
        {
            pits[mousePit].gameObject.SendMessage("OnMouseEnter");
        }
        mouseEntered = over;
    }

    protected override void Watch()
    {
        gameOver |= gameOverPopup.isActiveAndEnabled;

        var lit = aiMoveHighlight.intensity > 0;
        if (lit && !highlightShown)
        {
            Output.WriteLine("computer plays pit " + PitAt(aiMoveHighlight.transform.position));
        }
        highlightShown = lit;

        // A message starts when the text changes, or when the same text fades in again.
        var text = feedbackText.text;
        var alpha = feedbackText.alpha;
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
            Output.WriteLine($"    {counts[12].text} {counts[11].text} {counts[10].text} {counts[9].text} {counts[8].text} {counts[7].text}");
            Output.WriteLine($"{counts[13].text}                               {counts[6].text}");
            Output.WriteLine($"    {counts[0].text} {counts[1].text} {counts[2].text} {counts[3].text} {counts[4].text} {counts[5].text}");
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
    }

    private static int PitAt(Vector3 position)
    {
        return Array.FindIndex(Constants.PitPositions, p => p.x == position.x && p.z == position.z);
    }

    private static GameObject StonePrefab(string name, List<AudioClip> clips)
    {
        // A prefab lies outside the scene and is never active itself.
        var stone = new GameObject(name);
        stone.SetActive(false);
        stone.AddComponent<Stone>();
        var renderer = stone.AddComponent<Renderer>();
        stone.AddComponent<LODGroup>().SetLODs(new[] { new LOD(0.1f, new[] { renderer }) });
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

    private static T Popup<T>(GameObject parent, string name) where T : Popup, new()
    {
        var popup = Add<T>(parent, name);
        popup.gameObject.SetActive(false);
        return popup;
    }
}
