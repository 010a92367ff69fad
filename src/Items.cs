/*
 * Keeps player progress and settings in PlayerPrefs behind static properties, each with a default
 * used when its key is missing: 50 coins, best score 0, skin list "_0_". Booleans are stored as
 * the ints 0 and 1.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class Items
{
	public static bool NotificationPermitionAsked
	{
		get
		{
			if (PlayerPrefs.GetInt("NotificationPermitionAsked", 0) == 0)
				return false;
			else
				return true;
		}
		set
		{
			if (value)
				PlayerPrefs.SetInt("NotificationPermitionAsked", 1);
			else
				PlayerPrefs.SetInt("NotificationPermitionAsked", 0);
		}

	}

	public static int bestScore
	{
		get { return PlayerPrefs.GetInt("bestScore", 0); }
		set { PlayerPrefs.SetInt("bestScore", value); }
	}

	public static string unlockedMoneySkins
	{
		get { return PlayerPrefs.GetString("unlockedMoneySkins", "_0_"); }
		set { PlayerPrefs.SetString("unlockedMoneySkins", value); }
	}

	public static int lastSelectedSkinID
	{
		get { return PlayerPrefs.GetInt("lastSelectedSkinID", 0); }
		set { PlayerPrefs.SetInt("lastSelectedSkinID", value); }
	}

	/// <summary>
	/// Setting the coin count also writes it into the UI coin text, so UIManager.instance must
	/// exist before any assignment.
	/// </summary>
	public static int coinCountPlayerHas
	{
		get { return PlayerPrefs.GetInt("coinCountPlayerHas", 50); }
		set
		{
			PlayerPrefs.SetInt("coinCountPlayerHas", value);
			UIManager.instance.coinCountTxt.text = value.ToString();
		}
	}

	public static bool IsNoAds
	{
		get 
		{ 
			if (PlayerPrefs.GetInt("isnoads", 0) == 0)
				return false;
			else return true; 
		}
		set
		{
			if (value)
				PlayerPrefs.SetInt("isnoads", 1);
			else
				PlayerPrefs.SetInt("isnoads", 0);

			// This setter and restoreIcloudWarning's save PlayerPrefs right away; the other
			// setters leave that to later.
			PlayerPrefs.Save();
		}
	}

	public static int restoreIcloudWarning
	{     
		get { return PlayerPrefs.GetInt("restoreIcloudWarning", 0); }
		set 
		{ 
			PlayerPrefs.SetInt("restoreIcloudWarning", value);
			PlayerPrefs.Save();
		}
	}
}
