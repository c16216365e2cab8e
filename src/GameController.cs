/*
 * Runs turn flow for a two-seat game where each seat is human or AI, driven by messenger events
 * for setup, move animation and turn changes. After each animation it either announces a human
 * turn or starts a coroutine that pauses, then runs a minimax search on a thread-pool thread. The
 * chosen pit comes back through a concurrent queue that Update drains on the main thread. NewGame
 * must run before the handlers that read the board or player types.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public class GameController : MonoBehaviour
{
	[SerializeField] private float AIPauseTime = 1;

	private Board theBoard;
	/// <summary>
	/// Carries the AI's chosen pit from the worker thread to the main thread, where Update applies
	/// it.
	/// </summary>
	private readonly ConcurrentQueue<int> aiMoveQueue = new ConcurrentQueue<int>();
	private PlayerType player1Type;
	private PlayerType player2Type;
	private PlayerType currentPlayerType;

	private void Update()
	{
		// At most one queued AI move is applied per frame.
		if (this.aiMoveQueue.Count > 0 && this.aiMoveQueue.TryDequeue(out var pit))
		{
			this.theBoard.Move(pit, PlayerType.AI);
		}
	}

	#region Session Event Subscriptions
	private void OnEnable()
	{
		Messenger.AddListener(Constants.Events.GameSetupAnimated, this.OnSetupAnimated);
		Messenger.AddListener(Constants.Events.PlayerMoveAnimated, this.OnMoveAnimated);
		Messenger<Turn>.AddListener(Constants.Events.TurnChange, this.OnTurnChanged);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener(Constants.Events.GameSetupAnimated, this.OnSetupAnimated);
		Messenger.RemoveListener(Constants.Events.PlayerMoveAnimated, this.OnMoveAnimated);
		Messenger<Turn>.RemoveListener(Constants.Events.TurnChange, this.OnTurnChanged);
	}
	
	private void OnSetupAnimated()
	{
		// The first turn after setup goes to player 1, so the type is set here rather than from a
		// turn-change event.
		currentPlayerType = player1Type;
		this.ChangePlayer();
	}

	private void OnMoveAnimated()
	{
		if (this.theBoard.GameOver)
		{
			Messenger<int, int>.Broadcast(Constants.Events.GameOver, theBoard.Player1TotalScore, theBoard.Player2TotalScore);
			return;
		}

		this.ChangePlayer();
	}

	private void OnTurnChanged(Turn turn) { this.currentPlayerType = turn == Turn.Player1 ? this.player1Type : this.player2Type; }

	private void ChangePlayer()
	{
		if (this.currentPlayerType == PlayerType.AI)
		{
			Messenger.Broadcast(Constants.Events.AIThinking);
			// Search depth scales with difficulty and is truncated to an int, e.g. difficulty 5
			// gives 5 * 1.8 = 9.
			this.StartCoroutine(this.AIMove((int)(Settings.Difficulty * 1.8)));
		}
		else
		{
			Messenger.Broadcast(Constants.Events.HumanThinking);
		}
	}

	#endregion


	#region Input Handling

	private IEnumerator AIMove(int depth)
	{
		float time;
		// With the default pause of 1 second, Slow waits 2 s, Fast 0.25 s and any other speed 1 s.
		switch (Settings.PlaySpeed)
		{
			case Constants.Speeds.Slow:
				time = this.AIPauseTime * 2;
				break;
			case Constants.Speeds.Fast:
				time = this.AIPauseTime / 4;
				break;
			default:
				time = this.AIPauseTime;
				break;
		}
		
		yield return new WaitForSeconds(time);

		// The search runs off the main thread so frames keep rendering, and is passed theBoard
		// itself.
		ThreadPool.QueueUserWorkItem((state) =>
		{
			// Player 1 is the maximising side; the search starts with the full int range as its
			// alpha-beta window.
			var isMaximisingPlayer = theBoard.Turn == Turn.Player1;
			var bestPit = Minimax.FindBestMove(theBoard, depth, int.MinValue, int.MaxValue,
			                                   isMaximisingPlayer, topCall: true);

			aiMoveQueue.Enqueue(bestPit);
		});
	}

	internal void NewGame()
	{
		var stonesPerPit = Settings.StonesPerPit;
		this.player1Type = Settings.Player1;
		this.player2Type = Settings.Player2;
		this.theBoard = new Board();
		this.theBoard.Setup(stonesPerPit);
		Messenger<int>.Broadcast(Constants.Events.NewGame, stonesPerPit);
	}

	internal void PlayerMove(int pit)
	{
		// Illegal pits are ignored without feedback.
		if (this.theBoard.IsLegalMove(pit))
		{
			this.theBoard.Move(pit, PlayerType.Human);
		}
	}

	internal bool CanMove(int pit) { return this.theBoard.IsLegalMove(pit); }

	internal void ExitGame() { Application.Quit(); }

	#endregion
}
