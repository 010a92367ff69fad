using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skin shop: fills each SkinGridItem with its skin, gives AI players random skins and the
/// user's player the selected one.
/// </summary>
public class SkinManager : MonoBehaviour
{
	public static SkinManager instance;

	public List<Skin> skins;
	public List<SkinGridItem> skinGridItems;
	[System.NonSerialized]
	public SkinGridItem selectedSkinGridItem;

	void Awake ()
	{
		instance = this;
	}

	void Start ()
	{
		for (int i = 0; i < skinGridItems.Count; i++) {
			skinGridItems [i].Fill (skins [i]);
		}
	}

	public Skin GetRandomSkin ()
	{
		return copy (skins [Random.Range (0, skins.Count)]);
	}

	/// <summary>
	/// The user's player takes the item's skin at its next spawn.
	/// </summary>
	public void SetMyPlayerSkin (SkinGridItem item)
	{
		selectedSkinGridItem = item;
		GameManager.Instance.myPlayer.skin = copy (item.skin);
	}

	// Players get copies, because prepareBase shifts the colour of the skin it is given.
	private static Skin copy (Skin skin)
	{
		return new Skin {
			sprite = skin.sprite, color = skin.color, type = skin.type, cost = skin.cost,
			turboDuration = skin.turboDuration, turboReLoad = skin.turboReLoad, skinId = skin.skinId
		};
	}
}
