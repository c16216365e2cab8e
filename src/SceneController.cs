/*
 * Drives the 3D board view by keeping a pool of stone objects and animating them in answer to
 * Messenger events. Each stone's PitId records where it lies. The on-screen counts are rebuilt
 * from those tags after every drop, so no Board instance is read. A new game moves part of the
 * pool into play and drops it pit by pit. A player or AI move sows the chosen pit's stones and
 * carries any captured stones to a mancala; only then does it re-enable pit input and broadcast
 * that the move was animated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class SceneController : MonoBehaviour {
    [Header("Assets")]
    [SerializeField]
    private List<GameObject> StonePrefabs;

    [SerializeField]
    private List<Material> StoneMaterials;

    [Header("Player 1")]
    [SerializeField]
    private TMP_Text[] Player1PitCounts;

    [SerializeField]
    private TMP_Text Player1MancalaCount;

    [SerializeField]
    private GameObject Player1Overlay;

    [Header("Player 2")]
    [SerializeField]
    private TMP_Text[] Player2PitCounts;

    [SerializeField]
    private TMP_Text Player2MancalaCount;

    [SerializeField]
    private GameObject Player2Overlay;

    [Header("Objects")]
    [SerializeField]
    private GameObject TheGround;

    [SerializeField]
    private GameObject CountingOverlay;

    [SerializeField]
    private GameObject PitDevices;

    [SerializeField]
    private GameObject StonesInPlay;

    [SerializeField]
    private GameObject UnusedStones;

    [Header("AI Move Highlight")]
    [SerializeField]
    private GameObject AIMoveHighlight;

    [SerializeField]
    private float HighlightMaxIntensity = 0.25f;

    [SerializeField]
    private float HighlightDuration = 1f;

    /// <summary>
    /// unusedStones is the pool of inactive stones parented under UnusedStones; stonesInPlay holds
    /// those on the board. Each created stone sits in exactly one of the two lists.
    /// </summary>
    private readonly List<GameObject> unusedStones = new();
    private readonly List<GameObject> stonesInPlay = new();
    /// <summary>
    /// Starts at -1 so the first NextStonePrefab call picks index 0.
    /// </summary>
    private int stonePrefabIndex = -1;
    /// <summary>
    /// Whether the game waits for the player's move, kept apart from an open popup so that closing
    /// it restores only that.
    /// </summary>
    private bool pitInputWanted;
    /// <summary>
    /// Set while the UI is blocked. PitDevices is active only when pitInputWanted is true and this
    /// is false.
    /// </summary>
    private bool uiBlocked;
    /// <summary>
    /// Pauses between drops, in seconds. Sowing and captures pick a random pause in this range;
    /// setup and the end-of-game sweep use fixed pauses.
    /// </summary>
    private const float MinDropRate = 0.15f;
    private const float MaxDropRate = 0.35f;
    private const float SetupDropRate = 0.02f;
    private const float FinishUpDropRate = 0.1f;

    /// <summary>
    /// Builds the stone pool once, then syncs the overlay and ground with the saved settings.
    /// </summary>
    private void Start() {
        CreateStones();
        DisablePitDevices();
        UpdateCountingOverlay();
        UpdateBackground();
        AIHighlightOff();
    }

    /// <summary>
    /// Each listener added here is removed in OnDisable with the same handler, so a disabled
    /// controller receives no events.
    /// </summary>
    private void OnEnable() {
        Messenger<int>.AddListener(Constants.Events.NewGame, OnNewGame);
        Messenger<Turn, int, int?>.AddListener(Constants.Events.PlayerMove, OnPlayerMove);
        Messenger<Turn, int, int?>.AddListener(Constants.Events.AIMove, OnAIMove);
        Messenger<int, int>.AddListener(Constants.Events.GameOver, OnGameOver);
        Messenger<Setting[]>.AddListener(Constants.Events.SettingsSaved, OnSettingsSaved);
        Messenger.AddListener(Constants.Events.UIBlocked, OnUIBlocked);
        Messenger.AddListener(Constants.Events.UIUnblocked, OnUIUnblocked);
        Messenger.AddListener(Constants.Events.AIThinking, OnAIThinking);
        Messenger.AddListener(Constants.Events.HumanThinking, OnHumanThinking);
    }

    private void OnDisable() {
        Messenger<int>.RemoveListener(Constants.Events.NewGame, OnNewGame);
        Messenger<Turn, int, int?>.RemoveListener(Constants.Events.PlayerMove, OnPlayerMove);
        Messenger<Turn, int, int?>.RemoveListener(Constants.Events.AIMove, OnAIMove);
        Messenger<int, int>.RemoveListener(Constants.Events.GameOver, OnGameOver);
        Messenger<Setting[]>.RemoveListener(Constants.Events.SettingsSaved, OnSettingsSaved);
        Messenger.RemoveListener(Constants.Events.UIBlocked, OnUIBlocked);
        Messenger.RemoveListener(Constants.Events.UIUnblocked, OnUIUnblocked);
        Messenger.RemoveListener(Constants.Events.AIThinking, OnAIThinking);
        Messenger.RemoveListener(Constants.Events.HumanThinking, OnHumanThinking);
    }

    /// <summary>
    /// Stops any animation still running and returns every stone to the pool. It then takes
    /// PitCount × stonesPerPit stones back out, a count that must not exceed the 72 stones
    /// CreateStones makes.
    /// </summary>
    private void OnNewGame(int stonesPerPit) {
        StopAllCoroutines();
        AIHighlightOff();
        ReturnStonesToUnused();
        DisablePitDevices();
        var count = Constants.PitCount * stonesPerPit;
        TakeStonesInPlay(count);
        StartCoroutine(PlaceStartingStones(count));
    }

    private void OnPlayerMove(Turn turn, int pit, int? capturedPit) {
        Move(turn, pit, capturedPit);
    }

    private void OnAIMove(Turn turn, int pit, int? capturedPit) {
        // Ends a highlight still lit from an earlier AI move before the new one starts, along with
        // any other running coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(ShowAIMove(pit));
        Move(turn, pit, capturedPit);
    }

    /// <summary>
    /// The scores are not used; the sweep is driven by where the stones lie.
    /// </summary>
    private void OnGameOver(int p1, int p2) {
        DisablePitDevices();
        StartCoroutine(MoveStonesToMancala());
    }

    private void OnSettingsSaved(Setting[] settings) {
        // Only the settings named in the save are reapplied.
        if (settings.Any(x => x == Setting.Hardcore)) {
            UpdateCountingOverlay();
        }
        if (settings.Any(x => x == Setting.InSpace)) {
            UpdateBackground();
        }
    }

    private void OnUIBlocked() {
        uiBlocked = true;
        PitDevices.SetActive(false);
    }

    /// <summary>
    /// Restores pit input only if the game is still waiting for it.
    /// </summary>
    private void OnUIUnblocked() {
        uiBlocked = false;
        PitDevices.SetActive(pitInputWanted);
    }

    private void OnAIThinking() {
        DisablePitDevices();
    }

    private void OnHumanThinking() {
        EnablePitDevices();
    }

    /// <summary>
    /// The query is lazy and runs as PlayStones walks stonesInPlay. Each stone is retagged only
    /// after it has been yielded, and enumeration only moves forward, so a stone dropped back into
    /// the source pit on a long move is not played twice.
    /// </summary>
    private void Move(Turn turn, int pit, int? capturedPit) {
        DisablePitDevices();
        var pitStones = stonesInPlay.Where(x => x.GetComponent<Stone>().PitId == pit);
        StartCoroutine(PlayStones(turn, pitStones, pit, capturedPit));
    }

    private void AIHighlightOff() {
        AIMoveHighlight.GetComponent<Light>().intensity = 0f;
    }

    private void AIHighlightOn() {
        AIMoveHighlight.GetComponent<Light>().intensity = HighlightMaxIntensity;
    }

    IEnumerator ShowAIMove(int pit) {
        // PitPositions places the light over the chosen pit, and the wait follows the play speed
        // setting.
        AIMoveHighlight.transform.position = Constants.PitPositions[pit];
        AIHighlightOn();
        yield return new WaitForSeconds(AIHighlightDurationSetting());
        AIHighlightOff();
    }

    /// <summary>
    /// Drops the first count stones of stonesInPlay one every SetupDropRate seconds, choosing pits
    /// with NextSetupPit. Stones are activated here because the pool keeps them inactive. When all
    /// are placed, it enables input and broadcasts GameSetupAnimated.
    /// </summary>
    IEnumerator PlaceStartingStones(int count) {
        var currentPit = -1;
        for (int i = 0; i < count; i++) {
            var stone = stonesInPlay[i];
            currentPit = currentPit.NextSetupPit();
            stone.SetActive(true);
            DropStoneLow(stone, currentPit);
            yield return new WaitForSeconds(SetupDropRate);
        }
        EnablePitDevices();
        Messenger.Broadcast(Constants.Events.GameSetupAnimated);
    }

    /// <summary>
    /// Steps with NextPlayPit and the same turn that the Board's DistributeStones uses, so the view
    /// follows the game's path.
    /// </summary>
    IEnumerator PlayStones(Turn turn, IEnumerable<GameObject> stones, int pit, int? capturedPit) {
        var currentPit = pit;
        foreach (var stone in stones) {
            currentPit = currentPit.NextPlayPit(turn);
            DropStoneHigh(stone, currentPit);
            yield return new WaitForSeconds(RandomDropRate);
        }
        // Without a capture the move is finished here. With one, input and PlayerMoveAnimated wait
        // until CaptureStones has moved the captured stones.
        if (!capturedPit.HasValue) {
            EnablePitDevices();
            Messenger.Broadcast(Constants.Events.PlayerMoveAnimated);
        } else {
            // Lazy, so it is read while CaptureStones runs, after sowing has finished.
            var capturedPitStones = stonesInPlay.Where(x => x.GetComponent<Stone>().PitId == capturedPit);
            // Captured stones go to the mancala on the other side from the pit they leave: a
            // captured Player1 pit feeds Player2's mancala.
            var playerMancala = Board.IsPlayer1Pit(capturedPit.Value) ? Constants.Player2Mancala : Constants.Player1Mancala;
            StartCoroutine(CaptureStones(capturedPitStones, playerMancala));
        }
    }

    IEnumerator CaptureStones(IEnumerable<GameObject> stones, int mancala) {
        foreach (var stone in stones) {
            DropStoneHigh(stone, mancala);
            yield return new WaitForSeconds(RandomDropRate);
        }
        EnablePitDevices();
        Messenger.Broadcast(Constants.Events.PlayerMoveAnimated);
    }

    /// <summary>
    /// Sweeps Player1's row into Player1's mancala, then Player2's row into Player2's, one stone
    /// every FinishUpDropRate seconds. Nothing is broadcast when it ends.
    /// </summary>
    IEnumerator MoveStonesToMancala() {
        for (int pit = Constants.Player1FirstPit; pit <= Constants.Player1LastPit; pit++) {
            var pitStones = stonesInPlay.Where(x => x.GetComponent<Stone>().PitId == pit);
            foreach (var stone in pitStones) {
                DropStoneHigh(stone, Constants.Player1Mancala);
                yield return new WaitForSeconds(FinishUpDropRate);
            }
        }
        for (int pit = Constants.Player2FirstPit; pit <= Constants.Player2LastPit; pit++) {
            var pitStones = stonesInPlay.Where(x => x.GetComponent<Stone>().PitId == pit);
            foreach (var stone in pitStones) {
                DropStoneHigh(stone, Constants.Player2Mancala);
                yield return new WaitForSeconds(FinishUpDropRate);
            }
        }
    }

    private void CreateStones() {
        // A fixed pool of 72 stones. Prefabs cycle in order, and each stone's single random
        // material goes on the first renderer of every LOD level, so it looks the same at all
        // distances.
        for (int i = 0; i < 72; i++) {
            var stone = Instantiate(NextStonePrefab());
            stone.SetActive(false);
            stone.transform.SetParent(UnusedStones.transform);
            var material = RandomMaterial;
            var lods = stone.GetComponent<LODGroup>().GetLODs();
            for (var lodIndex = 0; lodIndex < lods.Length; lodIndex++) {
                lods[lodIndex].renderers.First().material = material;
            }
            unusedStones.Add(stone);
        }
    }

    /// <summary>
    /// Setup drops use SetupDropPositions. This and DropStoneHigh both retag the stone, refresh
    /// every count label and add a random tumble to its current rotation.
    /// </summary>
    private void DropStoneLow(GameObject stone, int pit) {
        stone.GetComponent<Stone>().PitId = pit;
        UpdateCounts();
        stone.transform.position = Constants.SetupDropPositions[pit];
        stone.transform.Rotate(RandomAngle, RandomAngle, RandomAngle);
    }

    private void DropStoneHigh(GameObject stone, int pit) {
        stone.GetComponent<Stone>().PitId = pit;
        UpdateCounts();
        stone.transform.position = Constants.DropPositions[pit];
        stone.transform.Rotate(RandomAngle, RandomAngle, RandomAngle);
    }

    private void UpdateCounts() {
        // Every key from 0 to 13 starts at zero, so emptied pits show 00 instead of a stale
        // number. Stones with no PitId are skipped, which keeps counts climbing from zero during
        // setup. A PitId outside these keys would throw.
        Dictionary<int, int> pitCounts = new(Constants.PitsAndMancalaCount) {
            { 0, 0 },
            { 1, 0 },
            { 2, 0 },
            { 3, 0 },
            { 4, 0 },
            { 5, 0 },
            { 6, 0 },
            { 7, 0 },
            { 8, 0 },
            { 9, 0 },
            { 10, 0 },
            { 11, 0 },
            { 12, 0 },
            { 13, 0 },
        };
        foreach (var stone in stonesInPlay) {
            var pit = stone.GetComponent<Stone>().PitId;
            if (pit.HasValue) {
                pitCounts[pit.Value]++;
            }
        }
        foreach (var pit in pitCounts) {
            var stoneCount = string.Format("{0:00}", pit.Value);
            // Player1 labels are indexed by pit number directly; Player2 labels are indexed by
            // offset from Player2FirstPit.
            if (Board.IsPlayer1Pit(pit.Key)) {
                Player1PitCounts[pit.Key].text = stoneCount;
            } else if (Board.IsPlayer1Mancala(pit.Key)) {
                Player1MancalaCount.text = stoneCount;
            } else if (Board.IsPlayer2Pit(pit.Key)) {
                Player2PitCounts[pit.Key - Constants.Player2FirstPit].text = stoneCount;
            } else if (Board.IsPlayer2Mancala(pit.Key)) {
                Player2MancalaCount.text = stoneCount;
            }
        }
    }

    private void TakeStonesInPlay(int count) {
        // Takes the first count pooled stones, walking down so RemoveAt never shifts an index
        // still to be read. unusedStones[i] throws if count exceeds the pool.
        for (var i = count - 1; i >= 0; i--) {
            var stone = unusedStones[i];
            stone.transform.SetParent(StonesInPlay.transform);
            stonesInPlay.Add(stone);
            unusedStones.RemoveAt(i);
        }
    }

    private void ReturnStonesToUnused() {
        for (var i = stonesInPlay.Count - 1; i >= 0; i--) {
            var stone = stonesInPlay[i];
            // Clearing PitId stops pooled stones from being counted or matched as pit contents
            // when they next come into play.
            stone.GetComponent<Stone>().PitId = null;
            stone.SetActive(false);
            stone.transform.SetParent(UnusedStones.transform);
            unusedStones.Add(stone);
            stonesInPlay.RemoveAt(i);
        }
    }

    private void DisablePitDevices() {
        pitInputWanted = false;
        PitDevices.SetActive(false);
    }

    /// <summary>
    /// Records that input is wanted even while the UI is blocked, so OnUIUnblocked can turn it on
    /// later.
    /// </summary>
    private void EnablePitDevices() {
        pitInputWanted = true;
        PitDevices.SetActive(!uiBlocked);
    }

    private GameObject NextStonePrefab() {
        // Pre-increment with wrap-around: with three prefabs the indices run 0, 1, 2, 0.
        if (++stonePrefabIndex >= StonePrefabs.Count) {
            stonePrefabIndex = 0;
        }
        return StonePrefabs[stonePrefabIndex];
    }

    /// <summary>
    /// Unity's integer Random.Range excludes max, so every material index from 0 to Count - 1 can
    /// come up.
    /// </summary>
    private Material RandomMaterial => StoneMaterials[Rand(0, StoneMaterials.Count)];

    /// <summary>
    /// Slow doubles and Fast halves the highlight time, so 1 second becomes 2 or 0.5; other speeds
    /// keep it.
    /// </summary>
    private float AIHighlightDurationSetting() {
        switch (Settings.PlaySpeed) {
            case Constants.Speeds.Slow:
                return HighlightDuration * 2;
            case Constants.Speeds.Fast:
                return HighlightDuration / 2;
        }
        return HighlightDuration;
    }

    private void UpdateCountingOverlay() {
        if (Settings.Hardcore) {
            HideCountingOverlay();
        } else {
            ShowCountingOverlay();
        }
    }

    private void ShowCountingOverlay() => CountingOverlay.SetActive(true);
    private void HideCountingOverlay() => CountingOverlay.SetActive(false);

    private void UpdateBackground() {
        if (Settings.InSpace) {
            TheGround.SetActive(false);
        } else {
            TheGround.SetActive(true);
        }
    }

    private static float RandomDropRate => Rand(MinDropRate, MaxDropRate);

    /// <summary>
    /// Integer range, so 0 to 359 degrees.
    /// </summary>
    private static int RandomAngle => Rand(0, 360);

    private static int Rand(int min, int max) => Random.Range(min, max);

    private static float Rand(float min, float max) => Random.Range(min, max);
}
