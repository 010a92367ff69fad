using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD and its panels: best score and coins, the Turbo button and its reload, the end panel,
/// and the mission button with the new-mission and mission-complete popups.
/// </summary>
public class UIManager : MonoBehaviour
{
	public static UIManager instance;

	public Text bestScore;
	public Text coinCountTxt;
	public Text missionBtnTimerTxt;
	public Text missionNewTimerTxt;
	public Text missionNewTxt;
	public Text missionCompleteTxt;
	public GameObject missionBtn;
	public GameObject missionNewPopUp;
	public GameObject missionCompletePopUp;
	public GameObject coinBuyPanel;
	public GameObject endPanel;
	public Button turboBtn;

	private float turboReLoad;
	private float turboReLoadLeft;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		bestScore.text = "Best Score\n" + Items.bestScore;
		coinCountTxt.text = Items.coinCountPlayerHas.ToString ();
	}

	void Update ()
	{
		if (turboReLoadLeft > 0) {
			turboReLoadLeft -= Time.deltaTime;
			turboBtn.interactable = turboReLoadLeft <= 0;
		}
	}

	/// <summary>
	/// Seconds the Turbo button reloads after each use in this round.
	/// </summary>
	public void SetTurboTime (float reLoad)
	{
		turboReLoad = reLoad;
	}

	/// <summary>
	/// The Turbo button.
	/// </summary>
	public void Turbo ()
	{
		if (turboReLoadLeft > 0) {
			return;
		}
		GameManager.Instance.myPlayer.UseTurbo ();
		turboReLoadLeft = turboReLoad;
		turboBtn.interactable = false;
	}

	/// <summary>
	/// The round is over: the end panel's Play button starts the next one.
	/// </summary>
	public void SetEndPanel ()
	{
		GameManager.Instance.gameState = GameState.Menu;
		endPanel.SetActive (true);
	}

	public void SetNewMissionPopUp (string missionText, int missionIndex)
	{
		missionNewTxt.text = missionText;
		missionBtn.SetActive (true);
	}

	public void OpenCompleteMissionPopUp (string missionText, int missionIndex)
	{
		missionCompleteTxt.text = missionText;
		missionCompletePopUp.SetActive (true);
	}
}
