/*
 * Builds a once-per-second top-five leaderboard from the AI players and the local player while a
 * game is running. PlayerInfo orders entries by descending score, and LeaderboardManager refills a
 * fixed list of them each tick. It then sorts the list, computes the local player's rank and
 * writes the leaderboard and score texts.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInfo : System.IComparable<PlayerInfo> {
    public string username;
    public int score;
    public bool isPlayer;

    public PlayerInfo() {
    }

    public PlayerInfo(string username, int score, bool isPlayer) {
        this.username = username;
        this.score = score;
        this.isPlayer = isPlayer;
    }


    /// <summary>
    /// Comparing other to this reverses the order, so sorting puts the highest score first. For
    /// example, scores 10 and 30 sort as 30, then 10.
    /// </summary>
    public int CompareTo(PlayerInfo other) {
        return other.score.CompareTo(this.score);
    }
}

public class LeaderboardManager : MonoBehaviour {
    List<PlayerInfo> playerList;
    StringBuilder sb;
    public int playerRank;
    float updateTime = 1;
    public Text leaderList;
    public Text gameScore;

    /// <summary>
    /// One slot per AI plus a last slot for the local player. The slots are reused and overwritten
    /// every tick.
    /// </summary>
    void Start() {
        playerList = new List<PlayerInfo>();
        for (int i = 0; i < GameManager.Instance.AI_COUNT + 1; i++) {
            playerList.Add(new PlayerInfo());
        }
        sb = new StringBuilder();
        // Until the first tick, the local player is ranked last, at AI_COUNT + 1.
        playerRank = GameManager.Instance.AI_COUNT + 1;
    }

    public void Update() {
        if (GameManager.Instance.gameState != GameState.InGame) {
            return;
        }

        // Subtracting the frame time from a one-second countdown makes the body run about once per
        // second.
        updateTime -= Time.deltaTime;
        if (updateTime <= 0) {
            updateTime = 1;
            List<Player> aiPlayerList = GameManager.Instance.aiPlayerList;
            sb.Remove(0, sb.Length);
            for (int i = 0; i < aiPlayerList.Count; i++) {
                playerList[i].username = aiPlayerList[i].Name;
                playerList[i].score    = aiPlayerList[i].getBaseScore();
                playerList[i].isPlayer = false;
            }
            // The local player always fills the last slot before sorting, and isPlayer marks it so
            // it can be found after sorting.
            playerList[playerList.Count - 1].username = GameManager.Instance.myPlayer.Name;
            playerList[playerList.Count - 1].score    = GameManager.Instance.myPlayer.getBaseScore();
            playerList[playerList.Count - 1].isPlayer = true;
            playerList.Sort();
            // FindIndex is zero-based, so adding one gives the rank. For example, index 2 gives
            // rank 3.
            playerRank = playerList.FindIndex(p => p.isPlayer) + 1;
            // The loop indexes the first five entries directly, so the list must hold at least
            // five players. The local player's row is shown in colour without a score.
            for (int i = 0; i < 5; i++) {
                if (playerList[i].isPlayer) {
                    sb.AppendLine("<color=#DE4D4EFF>" + playerList[i].username + "</color>");
                    playerRank = i + 1;
                } else {
                    sb.AppendLine(playerList[i].username + " " + playerList[i].score);
                }
            }
            leaderList.text = sb.ToString();

            gameScore.text  = "Score\n" + GameManager.Instance.myPlayer.getBaseScore();
        }
    }
}
