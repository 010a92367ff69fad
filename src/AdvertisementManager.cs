using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AdvertisementManager : MonoBehaviour
{
	private Sprite sprite;
	public Image image;
	public GameObject parent;
	public static AdvertisementManager instance;
	// The ad server asked for the ad and its pictures.
	public string adServer = "http://ads-server.example";
	private string url;
	private Texture2D adImage;
	public RawImage miniIcon;
	public Text iconText;
	[NonSerialized]
	public bool isShown;
	[NonSerialized]
	public bool inView;

	void Awake()
	{
		instance = this;
		inView = false;
		isShown = false;
	}

	IEnumerator Start()
	{
		string platform = string.Empty;
#if UNITY_ANDROID
		platform = "android";
#elif UNITY_IOS
		platform = "ios";
#endif

		WWW www = new WWW(Uri.EscapeUriString(adServer + "/?game=59&platform=" + platform));
		yield return www;
		Debug.Log (www.text);
		if (string.IsNullOrEmpty(www.error))
		{
			
			AdData adData;
			try
			{
				adData = JsonUtility.FromJson<AdData>(www.text);
			}
			catch (Exception)
			{
				yield break;
			}

			if (string.IsNullOrEmpty(adData.yayinDurum) || adData.yayinDurum.ToLower() == "false")
			{
				isShown = true;
				yield break;
			}

			if (!string.IsNullOrEmpty(adData.banner))
			{
				WWW picture = new WWW(Uri.EscapeUriString(adServer + "/upload/reklamlar/" + adData.banner));
				yield return picture;

				if (string.IsNullOrEmpty(picture.error) && picture.texture != null)
				{
					adImage = picture.texture;
				}
			}
			else
			{
				isShown = true;
				yield break;
			}

			if (!string.IsNullOrEmpty(adData.url))
			{
				url = adData.url;
				ShowAd(adImage, url);
			}
			else
			{
				isShown = true;
			}

			if (!string.IsNullOrEmpty(adData.icon))
			{
				WWW picture = new WWW(Uri.EscapeUriString(adServer + "/upload/reklamlar/" + adData.icon));
				yield return picture;

				if (string.IsNullOrEmpty(picture.error) && picture.texture != null)
				{
					miniIcon.texture = picture.texture;
					miniIcon.GetComponent<Button>().onClick.AddListener(() =>
					{
						Application.OpenURL(url);
					});
					iconText.text = "Play " + adData.yazi;
					miniIcon.gameObject.SetActive(true);
					miniIcon.transform.parent.gameObject.SetActive(true);
					iconText.gameObject.SetActive(true);
				}
			}
			else
			{
				isShown = true;
				yield break;
			}
		}
		else
		{
			isShown = true;
		}
	}

	public void ShowAd()
	{
		ShowAd(adImage, url);
	}

	public void ShowAd(Texture2D picture, string url)
	{
		if (picture == null)
		{
			return;
		}

		isShown = true;
		sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));
		image.sprite = sprite;
		inView = true;
		// A second showing replaces the click listener, so one click opens the link once.
		image.GetComponent<Button>().onClick.RemoveAllListeners();
		image.GetComponent<Button>().onClick.AddListener(() =>
		{
			inView = false;
			parent.SetActive(false);
			Application.OpenURL(url);
		});
		parent.SetActive(true);

		//aspect ratio korumak icin
		float picWidth = image.sprite.rect.width;
		float picHeight = image.sprite.rect.height;
		double aspectRatio = picWidth / picHeight;
		float rectWidth = image.GetComponent<RectTransform>().rect.width;
		float rectHeight = image.GetComponent<RectTransform>().rect.height;

		double calcWidth = rectHeight * aspectRatio;
		if (calcWidth <= rectWidth)
		{
			ResizeRect((float)calcWidth, rectHeight);
		}
		else
		{
			double calcHeight = rectWidth / aspectRatio;
			ResizeRect(rectWidth,(float)calcHeight);
		}
		
	}

	private void ResizeRect(float width, float height)
	{
		image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
	}

	 public void CloseAd()
	{
		inView = false;
		parent.SetActive(false);
	}
}

[Serializable]
public class AdData
{
	public int id;
	public string url;
	public string banner;
	public string yayinDurum;
	public string icon;
	public string oyunadi;
	public string yazi;
}
