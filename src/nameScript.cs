using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player names: random ones for AI players, and the user's own from the name field, kept in
/// PlayerPrefs.
/// </summary>
public class nameScript : MonoBehaviour
{
	public static nameScript instance;

	public Text nameField;
	public List<string> names;

	void Awake ()
	{
		instance = this;
	}

	public string getRandomName (bool isMyPlayer)
	{
		return names [Random.Range (0, names.Count)];
	}

	/// <summary>
	/// An empty name field keeps the stored name.
	/// </summary>
	public void setPlayerName ()
	{
		if (!string.IsNullOrEmpty (nameField.text)) {
			PlayerPrefs.SetString ("playerName", nameField.text);
		}
	}

	public string getPlayerName ()
	{
		return PlayerPrefs.GetString ("playerName", "Player");
	}
}
