// Stand-in for the ad service's manager: prints each ad; a rewarded video counts as watched, so
// its callback runs.
using System;
using UnityEngine;

public class ADManager : MonoBehaviour
{
	public static ADManager Instance;

	public string facebookLink;
	public string youtubeLink;
	public bool isShowBanner;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	public void ShowBanner()
	{
		isShowBanner = true;
		Console.WriteLine("ad: banner shown");
	}

	public void HideBanner()
	{
		isShowBanner = false;
		Console.WriteLine("ad: banner hidden");
	}

	public void ShowInterstitialAd()
	{
		Console.WriteLine("ad: interstitial shown");
	}

	public void ShowRewardedVideo(Action callback)
	{
		Console.WriteLine("ad: rewarded video watched");
		callback();
	}
}
