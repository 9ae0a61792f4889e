/*
 * Plays rewarded video ads from Chartboost or Unity Ads and grants the gem and coin amounts set in
 * rewardGems and rewardCoins when a video finishes. Awake subscribes to the Chartboost events and
 * initializes Unity Ads, except on Amazon builds. Show picks at random which network to try first,
 * and each order falls back to the other network. Completion on either network goes through
 * DidCompleteRewardedVideo.
 */
using System;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class RewardVideos : SingletonAuto<RewardVideos>
{

	public int rewardGems = 0;
	public int rewardCoins = 0;
	public bool autoCache = true;

	void Awake()
	{
		// These handlers are subscribed once here and are not unsubscribed in this class.
		Chartboost.didCompleteRewardedVideo += DidCompleteRewardedVideo;
		Chartboost.didDismissRewardedVideo  += DidDismissRewardedVideo;
		Chartboost.didDisplayRewardedVideo  += DidDisplayRewardedVideo;
		Debug.Log("GPlayBP: " + Soomla.Store.StoreSettings.GPlayBP);
		if(Advertisement.isSupported && !Soomla.Store.StoreSettings.AmazonBP){
			Advertisement.allowPrecache = true;
			Advertisement.Initialize ("UNITY_ADS_GAME_ID", false);
		}

	}

	public bool HasCached()
		{
		// Returns true if either network has a video ready.
		return Chartboost.hasRewardedVideo(CBLocation.Default) || Advertisement.isReady();
	}

	public void Show1()
	{
		if (Chartboost.hasRewardedVideo(CBLocation.Default))
			{
			Chartboost.showRewardedVideo(CBLocation.Default);
		}
		else if ( !Soomla.Store.StoreSettings.AmazonBP && Advertisement.isReady())
			{
			// A finished Unity Ads view reuses the Chartboost completion handler, so both networks
			// grant the same reward. Skipped or failed views grant nothing.
			var options = new ShowOptions { pause = true, resultCallback = result => {
				if(result == ShowResult.Finished){
					DidCompleteRewardedVideo(CBLocation.Default, 1);
				}
			}};
			Advertisement.Show(null, options);
		}
	}
	public void Show2()
	{
		if ( !Soomla.Store.StoreSettings.AmazonBP && Advertisement.isReady())
			{
			var options = new ShowOptions { pause = true, resultCallback = result => {
				if(result == ShowResult.Finished){
					DidCompleteRewardedVideo(CBLocation.Default, 1);
				}
			}};
			Advertisement.Show(null, options);
		}
		else if (Chartboost.hasRewardedVideo(CBLocation.Default))
			{
			Chartboost.showRewardedVideo(CBLocation.Default);
		}
	}
	public void Show()
	{
		// Gives about a 50/50 split between Chartboost-first and Unity-first.
		if(UnityEngine.Random.value<0.5f){
			Show1();
		}else{
			Show2();
		}
	}

	public void Cache()
	{
		// Caching only happens on a local area network connection, so nothing is cached over a
		// carrier connection.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			Chartboost.cacheRewardedVideo(CBLocation.Default);
		}
	}

	void DidDismissRewardedVideo(CBLocation location)
	{
		SingletonAuto<AudioManager>.Instance.Refresh();
		if(autoCache){
			Cache();
		}
	}
	void DidDisplayRewardedVideo(CBLocation location)
	{
		// The music is muted while the video plays. Dismissal calls AudioManager.Refresh.
		SingletonAuto<AudioManager>.Instance.bgm.mute = true;
	}

	void DidCompleteRewardedVideo(CBLocation location, int rewards)
	{
		// The rewards argument is ignored. The amounts come only from the public fields.
		UserData.Instance.AddDiamond(rewardGems, false);
		UserData.Instance.AddMoney(rewardCoins, true);
		if(rewardGems>0){
			SingletonAuto<Tips>.Instance.Show(string.Format(Languege.GetString("Get Gems x {0:0}"), rewardGems));
		}
		if(rewardCoins>0){
			SingletonAuto<Tips>.Instance.Show(string.Format(Languege.GetString("Get Coins x {0:0}"), rewardCoins));
		}
		AudioManager.Play("se-gold", 1f);
	}
	
}
