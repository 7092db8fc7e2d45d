using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// The map's special offer button ("StoreOfferPack"): counts down to the offer's end and tells
/// the map menu when it has expired.
/// </summary>
public class MapSpecialOfferButton : Button
{
	[Header("Special Offer Button")]
	public TextMeshPro timerLabel;

	private SpecialOfferData offerData;
	private MapMenu mapMenu;

	public void Init(SpecialOfferData specialOfferData, MapMenu aMapMenu)
	{
		offerData = specialOfferData;
		mapMenu = aMapMenu;
		buttonName = "StoreOfferPack";

		StopCoroutine("CountDown");
		StartCoroutine("CountDown");
	}

	private IEnumerator CountDown()
	{
		while (true)
		{
			long remaining = offerData.endTime - Ixtefen.Utils.GetGMTInSeconds();

			if (remaining <= 0)
			{
				timerLabel.text = "00:00:00";
				mapMenu.OnSpeicalOfferExpired(offerData.id);
				yield break;
			}

			int hours, minutes, seconds;
			Ixtefen.Utils.GetTime(remaining, out hours, out minutes, out seconds);
			timerLabel.text = hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");

			yield return StartCoroutine(Ixtefen.Utils.WaitForSecondsIgnoreTimeScale(0.5f));
		}
	}
}
