/*
 * Turns game events into on-screen feedback phrases and manages the popups. Event handlers map
 * go-again streaks and captures to feedback kinds, QueueFeedback picks a random phrase for each,
 * and Update starts one ShowFeedback fade at a time, gated by fadingInAndOut. While the AI is
 * thinking, feedback becomes a single thinking phrase and, after a delay, an animated dot display
 * that runs until a human turn begins.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoBehaviour
{
	[Header("Buttons")] [SerializeField] private Button NewGameButton;

	[Header("Popups")] [SerializeField] private SettingsPopup SettingsPopup;

	[SerializeField] private GameOverPopup GameOverPopup;
	[SerializeField] private Popup HowToPlayPopup;
	[SerializeField] private Popup CreditsPopup;

	[Header("Feedback")] [SerializeField] private TMP_Text FeedbackText;

	[SerializeField] private AnimationCurve FadeInCurve;
	[SerializeField] private float FadeDuration = 2;

	/// <summary>
	/// Drained one phrase at a time by Update, only while no fade is running.
	/// </summary>
	private readonly Queue<string> feedbackQueue = new();
	private bool fadingInAndOut;
	/// <summary>
	/// Consecutive go-again events per side; OnTurnChange resets that side's count to zero.
	/// </summary>
	private readonly Dictionary<Turn, int> goAgainCounter = new() {{Turn.Player1, 0}, {Turn.Player2, 0},};
	/// <summary>
	/// Set by the thinking events; decides whether QueueFeedback queues a real phrase or a thinking
	/// phrase, and which colour ShowFeedback uses.
	/// </summary>
	private bool humanFeedback = true;
	/// <summary>
	/// Limits AI mode to one thinking phrase; it is cleared only when a phrase is queued in human
	/// mode, not when a human turn starts.
	/// </summary>
	private bool queuedAIFeedback;
	/// <summary>
	/// Keeps the ShowAIBusy loop running and stops OnAIThinking from starting a second copy.
	/// </summary>
	private bool aiBusy;

	private void Start()
	{
		this.CloseAllPopups();
		this.FeedbackText.alpha = 0;
	}

	private void Update()
	{
		if (this.feedbackQueue.Count > 0 && !this.fadingInAndOut)
		{
			var feedback = this.feedbackQueue.Dequeue();
			this.StartCoroutine(this.ShowFeedback(feedback));
		}
	}

	private void OnEnable()
	{
		Messenger<int>.AddListener(Constants.Events.NewGame, this.OnNewGame);
		Messenger<int, int>.AddListener(Constants.Events.GameOver, this.OnGameOver);
		Messenger<Turn>.AddListener(Constants.Events.TurnChange, this.OnTurnChange);
		Messenger<Turn>.AddListener(Constants.Events.GoAgain, this.OnGoAgain);
		Messenger<int>.AddListener(Constants.Events.Capture, this.OnCapture);
		Messenger.AddListener(Constants.Events.AIThinking, this.OnAIThinking);
		Messenger.AddListener(Constants.Events.HumanThinking, this.OnHumanThinking);
	}

	private void OnDisable()
	{
		Messenger<int>.RemoveListener(Constants.Events.NewGame, this.OnNewGame);
		Messenger<int, int>.RemoveListener(Constants.Events.GameOver, this.OnGameOver);
		Messenger<Turn>.RemoveListener(Constants.Events.TurnChange, this.OnTurnChange);
		Messenger<Turn>.RemoveListener(Constants.Events.GoAgain, this.OnGoAgain);
		Messenger<int>.RemoveListener(Constants.Events.Capture, this.OnCapture);
		Messenger.RemoveListener(Constants.Events.AIThinking, this.OnAIThinking);
		Messenger.RemoveListener(Constants.Events.HumanThinking, this.OnHumanThinking);
	}

	private void OnGameOver(int player1Score, int player2Score)
	{
		this.GameOverPopup.SetScores(player1Score, player2Score);
		this.GameOverPopup.OpenPopup();
	}

	private void OnNewGame(int stonesPerPit) { this.CloseAllPopups(); }

	private void OnTurnChange(Turn turn) { this.goAgainCounter[turn] = 0; }

	private void OnGoAgain(Turn turn)
	{
		this.goAgainCounter[turn]++;
		// The 4th go-again in a row gives NiceRun and the 7th GreatRun; every other count,
		// including 5, 6 and 8 onward, gives the plain GoAgain phrase.
		var feedback = this.goAgainCounter[turn] switch
		{
			4 => Feedback.NiceRun,
			7 => Feedback.GreatRun,
			_ => Feedback.GoAgain
		};
		this.QueueFeedback(feedback);
	}

	private void OnCapture(int stones)
	{
		// Captures of 0 or 1 stone queue nothing; 2 to 5 is a nice capture and 6 or more a great
		// one.
		if (stones is >= 2 and <= 5)
		{
			this.QueueFeedback(Feedback.NiceCapture);
		}

		if (stones >= 6)
		{
			this.QueueFeedback(Feedback.GreatCapture);
		}
	}

	private void OnAIThinking()
	{
		this.humanFeedback = false;
		this.QueueFeedback(Feedback.AIThinking);
		this.DisableButtons();
		if (!this.aiBusy)
		{
			this.aiBusy = true;
			this.StartCoroutine(this.ShowAIBusy());
		}
	}

	private void OnHumanThinking()
	{
		this.humanFeedback = true;
		this.EnableButtons();
		// Ends the ShowAIBusy loop at its next half-second tick, which then hides the text.
		this.aiBusy = false;
	}

	private void EnableButtons() { this.NewGameButton.interactable = true; }
	private void DisableButtons() { this.NewGameButton.interactable = false; }

	private void QueueFeedback(Feedback feedback)
	{
		if (!Settings.Feedback)
		{
			return;
		}
		
		if (this.humanFeedback)
		{
			this.queuedAIFeedback = false;
			// Each feedback kind maps to a random phrase from its own set; any other kind queues
			// the fallback text.
			this.feedbackQueue.Enqueue(feedback switch
			{
				Feedback.GoAgain =>
					RandStr("go again...", "carry on...", "continue...", "keep going...", "keep it up..."),
				Feedback.NiceCapture => RandStr("nice capture.", "good grab.", "nice one."),
				Feedback.NiceRun => RandStr("nice run.", "good sequence.", "good one."),
				Feedback.GreatCapture =>
					RandStr("big catpure!", "massive score!", "huge haul!", "well done!", "excellent!"),
				Feedback.GreatRun => RandStr("what a run!", "did you plan that?!", "no way!", "brilliant!"),
				_ => "missing human feedback",
			});
		}
		else
		{
			if (!this.queuedAIFeedback)
			{
				// In AI mode every request, whatever its kind, becomes at most one thinking
				// phrase.
				this.feedbackQueue.Enqueue(RandStr("thinking...", "pondering...", "hmm..."));
			}
			this.queuedAIFeedback = true;
		}
	}

	/// <summary>
	/// Unity's integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
	/// be picked.
	/// </summary>
	private static string RandStr(params string[] strings) { return strings[Random.Range(0, strings.Length)]; }

	public void ToggleSettings()
	{
		if (this.SettingsPopup.isActiveAndEnabled)
		{
			this.SettingsPopup.ClosePopup();
		}
		else
		{
			// The other popups are closed first, so opening one through a toggle leaves it the
			// only one open.
			this.CloseAllPopups();
			this.SettingsPopup.OpenPopup();
		}
	}

	public void ToggleHowToPlay()
	{
		if (this.HowToPlayPopup.isActiveAndEnabled)
		{
			this.HowToPlayPopup.ClosePopup();
		}
		else
		{
			this.CloseAllPopups();
			this.HowToPlayPopup.OpenPopup();
		}
	}

	public void ToggleCredits()
	{
		if (this.CreditsPopup.isActiveAndEnabled)
		{
			this.CreditsPopup.ClosePopup();
		}
		else
		{
			this.CloseAllPopups();
			this.CreditsPopup.OpenPopup();
		}
	}

	public void OpenKoFi() { Application.OpenURL("https://ko-fi.com/examplestudio"); }

	private void CloseAllPopups()
	{
		if (this.SettingsPopup != null)
		{
			this.SettingsPopup.ClosePopup();
		}

		if (this.HowToPlayPopup != null)
		{
			this.HowToPlayPopup.ClosePopup();
		}

		if (this.CreditsPopup != null)
		{
			this.CreditsPopup.ClosePopup();
		}

		if (this.GameOverPopup != null)
		{
			this.GameOverPopup.ClosePopup();
		}
	}

	private IEnumerator ShowAIBusy()
	{
		// Waits at least 2 seconds, or the fade duration if longer, so the thinking phrase queued
		// just before can finish; with the default duration of 2 that is 2 seconds.
		yield return new WaitForSeconds(Mathf.Max(2f, this.FadeDuration));

		// Phrases still queued after the wait are dropped so they don't appear over the dots.
		if (this.aiBusy && this.feedbackQueue.Count > 0)
		{
			this.feedbackQueue.Clear();
		}

		var dotCount = 0;

		while (this.aiBusy)
		{
			// The count cycles 1, 2, 3, 0, so the text shows one, two, then three dots, then
			// empty, changing every half second.
			dotCount = (dotCount + 1) % 4;
			var text = new string('.', dotCount);
			this.FeedbackText.text = text;
			this.FeedbackText.transform.localScale = Vector3.one;
			this.FeedbackText.color = ComputerColor;
			this.FeedbackText.alpha = 1;
			
			yield return new WaitForSeconds(0.5f);
		}
		
		this.FeedbackText.alpha = 0;
	}

	private IEnumerator ShowFeedback(string text)
	{
		this.fadingInAndOut = true;
		this.FeedbackText.text = text;
		// Colour is taken from the mode when the fade starts, not when the phrase was queued.
		this.FeedbackText.color = this.humanFeedback ? HumanColor : ComputerColor;

		float time = 0;
		while (time < this.FadeDuration)
		{
			time += Time.deltaTime;
			// Time is scaled to 0..1 over FadeDuration so one curve drives both alpha and uniform
			// scale; a duration of zero skips the loop.
			var value = this.FadeInCurve.Evaluate(time / this.FadeDuration);
			this.FeedbackText.alpha = value;
			this.FeedbackText.transform.localScale = new Vector3(value, value, value);
			yield return null;
		}

		this.fadingInAndOut = false;
	}

	/// <summary>
	/// Parsed on each access, with the built-in cyan or yellow used if parsing fails.
	/// </summary>
	private static Color ComputerColor => ColorUtility.TryParseHtmlString("#82D1FD", out var color) ? color : Color.cyan;
	private static Color HumanColor => ColorUtility.TryParseHtmlString("#FADB14", out var color) ? color : Color.yellow;
}
