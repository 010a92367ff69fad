/*
 * Defines skin data and the shop grid item that shows a skin and lets the player buy it, use it or
 * cancel it. Unlocked skins live in Items.unlockedMoneySkins as a string of _id_ tokens, and the
 * chosen skin is Items.lastSelectedSkinID, where 0 means none. Buy, Use and Cancel change these
 * values and then call SetButtons. They call it first on the previously selected grid item and
 * then on this one, so each item shows the right button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public enum SkinType
{
    MONEY
}

[Serializable]
public class Skin
{
    public Sprite sprite;
    public Color color;
    public SkinType type;
    public int cost;
    [Range(1, 10)]
    public float turboDuration;
    [Range(30, 60)]
    public float turboReLoad;
    public int skinId;
}
public class SkinGridItem : MonoBehaviour
{
    public Skin skin;
    public Image skinImage;
    public Image skinShadow;
    public Image progresTurboTime;
    public Image progresReload;
    public GameObject useBtn;
    public GameObject cancelBtn;
    public GameObject buyBtn;
    public Text costTxt;

    public void Fill(Skin _skin)
    {
        skin = _skin;
        Sprite sprite = skin.sprite;
        skinShadow.sprite = sprite;
        skinImage.sprite = sprite;
        // turboDuration ranges from 1 to 10, so the bar fills from 0.1 to 1.
        progresTurboTime.fillAmount = skin.turboDuration / 10f;
        // turboReLoad ranges from 30 to 60, so the bar fills from 1 down to 0.1. For example, 45
        // gives 0.55, and a shorter reload shows a fuller bar.
        progresReload.fillAmount = 1 - (0.03f * (skin.turboReLoad - 30));
        SetButtons();
    }

    public void SetButtons()
    {
        // All three buttons are hidden first, so exactly one is shown afterwards. Only MONEY skins
        // show any button.
        useBtn.SetActive(false);
        cancelBtn.SetActive(false);
        buyBtn.SetActive(false);


        if (skin.type == SkinType.MONEY)
        {
            // The underscores around each id stop partial matches. For example, "_12_" does not
            // contain "_2_".
            if (Items.unlockedMoneySkins.Contains("_"+skin.skinId + "_"))
            {
                // The selected skin shows Cancel and is also applied to the player, so every
                // refresh of the selected item re-applies it.
                if (skin.skinId == Items.lastSelectedSkinID)
                {
                    cancelBtn.SetActive(true);
                    SkinManager.instance.SetMyPlayerSkin(this);
                }
                else
                {
                    useBtn.SetActive(true);
                }
            }
            else
            {
                buyBtn.SetActive(true);
                costTxt.text = skin.cost.ToString();
            }
        }
    }

    public void Buy()
    {
        if (Items.coinCountPlayerHas >= skin.cost)
        {
            Items.coinCountPlayerHas -= skin.cost;
            // Appending the token adds the id to the unlocked list. For example, buying 3 and then
            // 12 gives "_3__12_".
            Items.unlockedMoneySkins += ("_"+skin.skinId + "_");
            Items.lastSelectedSkinID = skin.skinId;
			iCloudUse.instance.SetPremium01();
            // The previous selection is refreshed after lastSelectedSkinID has changed, so it
            // switches back to Use. Skin id 0 is skipped.
            if (SkinManager.instance.selectedSkinGridItem != null &&
                SkinManager.instance.selectedSkinGridItem.skin.skinId != 0)
            {
                SkinManager.instance.selectedSkinGridItem.SetButtons();
            }
            SetButtons();
        }
        else
        {
            // With too few coins, the coin-buy panel is shown instead.
            UIManager.instance.coinBuyPanel.SetActive(true);
        }
    }

    public void Cancel()
    {
        // Setting the selection to 0 means no skin is selected, so this item's refresh shows Use.
        Items.lastSelectedSkinID = 0;
        if (SkinManager.instance.selectedSkinGridItem != null &&
            SkinManager.instance.selectedSkinGridItem.skin.skinId != 0)
        {
            SkinManager.instance.selectedSkinGridItem.SetButtons();
        }
        SetButtons();
    }
    public void Use()
    {
        Items.lastSelectedSkinID = skin.skinId;
        if (SkinManager.instance.selectedSkinGridItem != null &&
            SkinManager.instance.selectedSkinGridItem.skin.skinId != 0)
        {
            SkinManager.instance.selectedSkinGridItem.SetButtons();
        }

        SetButtons();
    }
}
