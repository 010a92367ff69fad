using System.Collections.Generic;
using UnityEngine;

// Menu is outside a round: before the first Play and after the user's player dies.
public enum GameState {Menu, InGame};

/// <summary>
/// Spawns the AI players and starts the user's rounds, and passes kills, captured cells and
/// released cells from one player to the others by PLAYER_ID (the user's player keeps 99).
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public int AI_COUNT = 9;
	public GameObject aiPlayerPrefab;
	public Player myPlayer;
	public GameState gameState = GameState.Menu;
	public List<Player> aiPlayerList = new List<Player> ();

	void Awake ()
	{
		Instance = this;
	}

	// Each AI player takes its base in its own Start.
	void Start ()
	{
		for (int i = 0; i < AI_COUNT; i++) {
			Player ai = Instantiate (aiPlayerPrefab).GetComponent<AIPlayer> ();
			ai.PLAYER_ID = i;
			aiPlayerList.Add (ai);
		}
	}

	/// <summary>
	/// The Play button: the user's round starts from a fresh 37-cell base.
	/// </summary>
	public void Play ()
	{
		gameState = GameState.InGame;
		UIManager.instance.endPanel.SetActive (false);
		myPlayer.prepareBase (true);
	}

	List<Player> allPlayers ()
	{
		List<Player> players = new List<Player> (aiPlayerList);
		players.Add (myPlayer);
		return players;
	}

	public Color getPlayerColor (int playerId)
	{
		return allPlayers ().Find (p => p.PLAYER_ID == playerId).playerColor;
	}

	public void resetGridPreviousInfo (int deadPlayerId)
	{
		foreach (Player p in allPlayers ()) {
			p.resetGridInfo (deadPlayerId);
		}
	}

	public void killPlayer (int killerId, int victimId)
	{
		allPlayers ().Find (p => p.PLAYER_ID == victimId).killMyself ();
	}

	/// <summary>
	/// A captured cell leaves every other player's base; a player left with none dies.
	/// </summary>
	public void removeGridFromBase (int capturerId, GridProperties cell)
	{
		foreach (Player p in allPlayers ()) {
			if (p.PLAYER_ID != capturerId) {
				p.removeGridFromBase (cell);
			}
		}
	}

	public int getUserScore ()
	{
		return myPlayer.getBaseScore ();
	}
}
