using UnityEngine;

/// <summary>
/// Keeps the premium purchase for Apple's cloud store. That store is not on these machines, so
/// the purchase is kept as a saved PlayerPrefs flag.
/// </summary>
public class iCloudUse : MonoBehaviour
{
	public static iCloudUse instance;

	void Awake ()
	{
		instance = this;
	}

	public void SetPremium01 ()
	{
		PlayerPrefs.SetInt ("premium01", 1);
		PlayerPrefs.Save ();
	}
}
