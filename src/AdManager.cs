/*
 * Wraps the MoPub ad SDK for rewarded videos, interstitials and banners, and persists whether ads
 * are on in PlayerPrefs. Awake reads that flag and publishes the instance, and Start picks sandbox
 * or production ad unit ids, loads the SDK plugins and starts rewarded video setup. OnEnable
 * subscribes to MoPubManager events. Their load callbacks add ad unit ids to lists that the
 * readiness checks read and the show methods empty, while failure, expiry, close and dismissal
 * callbacks request new ads. After a game over, an interstitial is shown only when the time and
 * game-count rules pass; either the interstitial's dismissal or the direct path then reloads the
 * "Game" scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdManager : MonoBehaviour {

	/// <summary>
	/// Stored value 1 means ads are off and 0 means ads are on; Awake treats a missing key as 0.
	/// </summary>
	private const string IsPremiumKey = "AdManager.IsPremium";
	/// <summary>
	/// Assigned in Awake, so it points at the most recently awoken AdManager.
	/// </summary>
	public static AdManager instance;
	/// <summary>
	/// Read only in Start, where the chosen ids are copied, so changing it later has no effect on
	/// requests.
	/// </summary>
	public bool sandbox = true;

	public string androidRewardedVideoAdUnit = "**";
	public string androidRewardedVideoAdUnitSandbox = "**";
	public string androidInterstitialAdUnit = "**";
	public string androidInterstitialAdUnitSandbox = "**";
	public string androidBannerAdUnit = "**";
	public string androidBannerAdUnitSandbox = "**";

	public string iOSRewardedVideoAdUnit = "**";
	public string iOSRewardedVideoAdUnitSandbox = "**";
	public string iOSInterstitialAdUnit = "**";
	public string iOSInterstitialAdUnitSandbox = "**";
	public string iOSBannerAdUnit = "**";
	public string iOSBannerAdUnitSandbox = "**";
	string[] allRewardedVideoAdUnits;
	string[] allInterstitialAdUnits;
	string[] allBannerAdUnits;
	bool bannerCreated = false;
	/// <summary>
	/// Ad unit ids that MoPub reported as loaded. A non-empty list means an ad can be shown;
	/// showing clears it and fetching replaces it with a new list.
	/// </summary>
	List<string> rewardedVideoAdUnitsLoaded = new List<string>();
	List<string> interstitialAdUnitsLoaded = new List<string>();
	List<MoPubMediationSetting> mediationSettings = new List<MoPubMediationSetting>();

	/// <summary>
	/// Set by ShowRewardedVideo and run once by onRewardedVideoSucceed, which then clears it.
	/// </summary>
	Action _rewardedVideoComplete;
	[SerializeField] float _timeBeforeFirstInterstitial;
	[SerializeField] float _timeBetweenInterstitialsSeconds;
	[SerializeField] float _maxGamesPlayedBetweenInterstitials;

	string bannerAdUnit;
	string rewardedVideoAdUnit;
	string interstitialAdUnit;

	/// <summary>
	/// Time.unscaledTime when the last interstitial was shown, compared against
	/// _timeBetweenInterstitialsSeconds.
	/// </summary>
	float _lastInterstitialTime;
	int _gamesPlayedSinceLastInterstitial;
	bool _shouldDisplayAds;
	bool _firstInterstitialDisplayed;

	#region Public

	/// <summary>
	/// The game counter is incremented before the check, so it includes the game that just ended.
	/// When an ad is shown, the scene reload waits for onInterstitialDismissed.
	/// </summary>
	public void ShowInterstitialAfterGameOver()
	{
		_gamesPlayedSinceLastInterstitial++;
		if (AreAdsEnable () && HasIntersitialReady () && InterstitialDisplayConditionsAreMet ())
		{
			// Reset before showing so the next check measures time and games from this ad.
			_firstInterstitialDisplayed = true;
			_gamesPlayedSinceLastInterstitial = 0;
			_lastInterstitialTime = Time.unscaledTime;
			ShowInterstitial ();
		}
		else
		{
			SceneManager.LoadScene ("Game");
		}
	}

	public void DisableAds()
	{
		_shouldDisplayAds = false;
		// Persisting 1 keeps ads off after a restart, because Awake reads this key.
		PlayerPrefs.SetInt (IsPremiumKey, 1);
		HideBanner ();
	}

	public bool AreAdsEnable()
	{
		return _shouldDisplayAds;
	}

	public void EnableAds()
	{
		// Set before FetchAds, because FetchInterstitials and FetchBanners return early while this
		// flag is false.
		_shouldDisplayAds = true;
		PlayerPrefs.SetInt (IsPremiumKey, 0);
		FetchAds (true, true);
	}

	#endregion

	#region Private
	/// <summary>
	/// The first interstitial depends only on time since startup. Later ones pass if either
	/// threshold is reached. Example: with 60s and 3 games as limits, 40s and 3 games returns true
	/// through the game count.
	/// </summary>
	bool InterstitialDisplayConditionsAreMet()
	{
		if(_firstInterstitialDisplayed == false)
		{
			if (Time.unscaledTime < _timeBeforeFirstInterstitial)
			{
				Debug.Log ("Not showing interstitial (only played " + Time.unscaledTime + "s / "+ _timeBeforeFirstInterstitial +"s before first interstitial).");
				return false;
			}
			Debug.Log("Showing first interstitial after " + Time.unscaledTime + "s / " + _timeBeforeFirstInterstitial + "s");
			return true;
		}
		Debug.Log("Time since last interstitial ad : " + (Time.unscaledTime - _lastInterstitialTime) + "s / " + _timeBetweenInterstitialsSeconds + "s");
		Debug.Log("Games played since last interstitial ad : " + (_gamesPlayedSinceLastInterstitial) + " / " + _maxGamesPlayedBetweenInterstitials);
		if (Time.unscaledTime - _lastInterstitialTime >= _timeBetweenInterstitialsSeconds)
		{
			Debug.Log ("Time since last interstitial is OK to display a new one.");
			return true;
		}
		if (_gamesPlayedSinceLastInterstitial >= _maxGamesPlayedBetweenInterstitials)
		{
			Debug.Log ("Games played since last interstitial is OK to display a new one.");
			return true;
		}
		Debug.Log ("Conditions are not met, not showing an interstitial.");
		return false;
	}

	/// <summary>
	/// The rewarded video Shown event is routed to onRewardedVideoSucceed, so the reward callback
	/// runs when the video is shown.
	/// </summary>
	void OnEnable()
	{
		MoPubManager.onRewardedVideoLoadedEvent += onRewardedVideoLoadedEvent;
		MoPubManager.onRewardedVideoShownEvent += onRewardedVideoSucceed;
		MoPubManager.onRewardedVideoExpiredEvent += onRewardedVideoExpired;
		MoPubManager.onRewardedVideoFailedToPlayEvent += onRewardedVideoFailedToPlay;
		MoPubManager.onRewardedVideoFailedEvent += onRewardedVideoFailed;
		MoPubManager.onRewardedVideoClosedEvent += onRewardedVideoClosedEvent;
		MoPubManager.onRewardedVideoClickedEvent += onRewardedVideoClickedEvent;

		MoPubManager.onInterstitialLoadedEvent += onInterstitialLoaded;
		MoPubManager.onInterstitialFailedEvent += onInterstitialFailed;
		MoPubManager.onInterstitialExpiredEvent += onInterstitialExpired;
		MoPubManager.onInterstitialShownEvent += onInterstitialShown;
		MoPubManager.onInterstitialClickedEvent += onInterstitialClicked;
		MoPubManager.onInterstitialDismissedEvent += onInterstitialDismissed;

		MoPubManager.onAdClickedEvent += onAdClicked;
	}

	/// <summary>
	/// Removes exactly the handlers added in OnEnable, so a disabled manager receives no SDK
	/// events.
	/// </summary>
	void OnDisable()
	{
		MoPubManager.onRewardedVideoLoadedEvent -= onRewardedVideoLoadedEvent;
		MoPubManager.onRewardedVideoShownEvent -= onRewardedVideoSucceed;
		MoPubManager.onRewardedVideoExpiredEvent -= onRewardedVideoExpired;
		MoPubManager.onRewardedVideoFailedToPlayEvent -= onRewardedVideoFailedToPlay;
		MoPubManager.onRewardedVideoFailedEvent -= onRewardedVideoFailed;
		MoPubManager.onRewardedVideoClosedEvent -= onRewardedVideoClosedEvent;
		MoPubManager.onRewardedVideoClickedEvent -= onRewardedVideoClickedEvent;

		MoPubManager.onInterstitialLoadedEvent -= onInterstitialLoaded;
		MoPubManager.onInterstitialFailedEvent -= onInterstitialFailed;
		MoPubManager.onInterstitialExpiredEvent -= onInterstitialExpired;
		MoPubManager.onInterstitialShownEvent -= onInterstitialShown;
		MoPubManager.onInterstitialClickedEvent -= onInterstitialClicked;
		MoPubManager.onInterstitialDismissedEvent -= onInterstitialDismissed;

		MoPubManager.onAdClickedEvent -= onAdClicked;

	}

	protected void Awake()
	{
		instance = this;
		_shouldDisplayAds = PlayerPrefs.GetInt (IsPremiumKey, 0) == 0;
	}

	protected void Start()
	{
		// Both branches read the android-prefixed fields.
		if (sandbox) 
		{
			bannerAdUnit = androidBannerAdUnitSandbox;
			rewardedVideoAdUnit = androidRewardedVideoAdUnitSandbox;
			interstitialAdUnit = androidInterstitialAdUnitSandbox;
		}
		else
		{
			bannerAdUnit = androidBannerAdUnit;
			rewardedVideoAdUnit = androidRewardedVideoAdUnit;
			interstitialAdUnit = androidInterstitialAdUnit;
		}

		allRewardedVideoAdUnits = new string[]{ rewardedVideoAdUnit };
		allInterstitialAdUnits = new string[]{ interstitialAdUnit };
		allBannerAdUnits = new string[]{ bannerAdUnit };

		MoPub.loadRewardedVideoPluginsForAdUnits(allRewardedVideoAdUnits);
		MoPub.loadInterstitialPluginsForAdUnits(allInterstitialAdUnits);
		MoPub.loadBannerPluginsForAdUnits(allBannerAdUnits);

		// Makes the next check use the _timeBeforeFirstInterstitial rule.
		_firstInterstitialDisplayed = false;
		SetMediationSettings();

		if (!IsAdUnitArrayNullOrEmpty(allRewardedVideoAdUnits))
		{
			StartCoroutine(InitializeRewardedVideo());
		}

		FetchBanners();
	}

	IEnumerator InitializeRewardedVideo()
	{
		MoPub.initializeRewardedVideo();
		yield return null;
	}

	/// <summary>
	/// Rewarded videos are fetched whatever the two flags and _shouldDisplayAds are set to.
	/// </summary>
	public void FetchAds(bool banner, bool fs)
	{
		if (banner)
		{
			FetchBanners();
		}
		if (fs)
		{
			FetchInterstitials();
		}
		FetchVideos();
	}

	void SetMediationSettings()
	{
	}

	public bool HasRewardedVideoReady()
	{
		// In the editor a video always counts as ready, matching the simulated success in
		// ShowRewardedVideo.
		if(Application.isEditor)
		{
			return true;
		}
		bool hasRV = false;
		if (rewardedVideoAdUnitsLoaded.Count > 0)
		{
			hasRV = true;
		}
		return hasRV;
	}

	public bool HasIntersitialReady()
	{
		return interstitialAdUnitsLoaded.Count > 0;
	}

	/// <summary>
	/// The callback is stored before any check. In the editor, onRewardedVideoSucceed runs
	/// synchronously, so onComplete runs before this method returns true.
	/// </summary>
	public bool ShowRewardedVideo(Action onComplete)
	{
		_rewardedVideoComplete = onComplete;
		if (Application.isEditor)
		{
			onRewardedVideoSucceed("1");
			return true;
		}
		if (HasRewardedVideoReady())
		{
			// Takes the first loaded id and clears the list, so no video counts as ready until
			// MoPub reports another load.
			string adUnit = rewardedVideoAdUnitsLoaded[0];
			rewardedVideoAdUnitsLoaded.Clear();
			MoPub.showRewardedVideo( adUnit );
			return true;
		}
		return false;
	}

	IEnumerator ShowRewarededVideoCoroutine(string adUnit)
	{
		MoPub.showRewardedVideo( adUnit );
		yield return null;
	}

	public void ShowInterstitial()
	{
		if (HasIntersitialReady())
		{
			Debug.Log ("Calling show interstitial on " + interstitialAdUnitsLoaded[0]);
			// The id is read before Clear runs, because the argument is evaluated when the
			// coroutine is created.
			StartCoroutine(ShowInterstitialAdCoroutine(interstitialAdUnitsLoaded[0]) );
			interstitialAdUnitsLoaded.Clear();
			VoodooSauce.TrackCustomEvent("Ad Shown");
		}
	}

	IEnumerator ShowInterstitialAdCoroutine(string adUnit)
	{
		MoPub.showInterstitialAd( adUnit );
		yield return null;
	}
		
	public void FetchVideos()
	{
		if (Application.isEditor)
		{
			return;
		}
		Debug.Log("FetchVideos");
		// Replacing the list discards earlier loaded ids; load events fill it again.
		rewardedVideoAdUnitsLoaded = new List<string>();
		foreach (var adUnit in allRewardedVideoAdUnits)
		{
			StartCoroutine(RequestRewardedVideo(adUnit));
		}
	}

	IEnumerator RequestRewardedVideo(string adUnit)
	{
		MoPub.requestRewardedVideo( adUnit, mediationSettings, null, 99999d, 99999d, null );
		yield return null;
	}

	public void FetchInterstitials()
	{
		// No interstitials are requested while ads are off, so HasIntersitialReady stays false
		// after a fetch.
		if (!_shouldDisplayAds)
		{
			return;
		}
		Debug.Log("FetchInterstitials");
		interstitialAdUnitsLoaded = new List<string>();
		foreach (var adUnit in allInterstitialAdUnits)
		{
			StartCoroutine(RequestInterstitialAd(adUnit));
		}
	}

	IEnumerator RequestInterstitialAd(string adUnit)
	{
		MoPub.requestInterstitialAd( adUnit, string.Empty );
		yield return null;
	}
		
	public void FetchBanners()
	{
		if (!_shouldDisplayAds)
		{
			return;
		}

		// When ads are on, this only logs. No banner is created here, so bannerCreated stays false
		// and ShowBanner keeps calling this method.
		Debug.Log ("Banners are disabled, aborting fetch.");
	}

	IEnumerator CreateBanner(string adUnit)
	{
		MoPub.createBanner( adUnit, MoPubAdPosition.BottomCenter );
		yield return null;
	}

	/// <summary>
	/// True for a null array or one with zero length.
	/// </summary>
	static bool IsAdUnitArrayNullOrEmpty(string[] adUnitArray)
	{
		return adUnitArray == null || adUnitArray.Length == 0;
	}

	public void ShowBanner()
	{
		// Without a created banner, it fetches instead of showing.
		if (!bannerCreated)
		{
			FetchBanners();
			return;
		}
		StartCoroutine(ShowBannerCoroutine() );
	}

	IEnumerator ShowBannerCoroutine()
	{
		MoPub.showBanner( bannerAdUnit, true );
		yield return null;
	}

	/// <summary>
	/// Sends a hide request for bannerAdUnit whatever bannerCreated is.
	/// </summary>
	public void HideBanner()
	{
		StartCoroutine(HideBannerCoroutine() );
	}

	IEnumerator HideBannerCoroutine()
	{
		MoPub.showBanner( bannerAdUnit, false );
		yield return null;
	}

	void onRewardedVideoLoadedEvent(string adUnitId)
	{
		rewardedVideoAdUnitsLoaded.Add(adUnitId);
	}

	/// <summary>
	/// Clearing after the call means a repeated shown event grants no second reward. The editor
	/// path passes "1" directly.
	/// </summary>
	public void onRewardedVideoSucceed(string adUnitId)
	{
		Debug.Log("onRewardedVideoSucceed " + adUnitId);
		if (_rewardedVideoComplete != null)
		{
			_rewardedVideoComplete();
			_rewardedVideoComplete = null;
		}
	}

	public void onRewardedVideoReceivedRewardEvent(MoPubManager.RewardedVideoData adUnitId)
	{
		Debug.Log("onRewardedVideoReceivedRewardEvent " + adUnitId);
	}

	/// <summary>
	/// Expiry, play failure and load failure each request a new rewarded video right away.
	/// </summary>
	public void onRewardedVideoExpired(string adUnitId)
	{
		Debug.Log("onRewardedVideoExpired");
		FetchVideos();
	}

	public void onRewardedVideoFailedToPlay(string adUnitId)
	{
		Debug.Log("onRewardedVideoFailedToPlay");
		FetchVideos();
	}

	public void onRewardedVideoFailed(string error)
	{
		Debug.Log("onRewardedVideoFailed");
		FetchVideos();
	}

	void onRewardedVideoClickedEvent( string str )
	{
		Debug.Log("onRewardedVideoClickedEvent");
		VoodooSauce.OnAdClicked();
	}

	void onRewardedVideoClosedEvent( string str )
	{
		Debug.Log("onRewardedVideoClosedEvent");
		// Requests the next video after each close, because showing emptied the loaded list.
		FetchVideos();
	}

	void onRewardedVideoFailedEvent( string errorMsg )
	{
		Debug.Log("onRewardedVideoFailedEvent");
	}

	void onInterstitialLoaded( string adUnitId)
	{
		Debug.Log("onInterstitialLoaded : "+ adUnitId);
		interstitialAdUnitsLoaded.Add(adUnitId);
	}

	void onInterstitialFailed( string errorMsg )
	{
		Debug.Log("onInterstitialFailed : " + errorMsg);
		// Retries at once, with no delay between failed requests.
		FetchInterstitials();
	}

	void onInterstitialExpired(string adUnitId)
	{
		Debug.Log("onInterstitialExpired");
		FetchInterstitials();
	}

	void onInterstitialShown( string adUnitId )
	{
		Debug.Log("onInterstitialShown");
	}

	void onInterstitialClicked( string adUnitId)
	{
		Debug.Log("onInterstitialClicked");
		// Interstitial clicks
		VoodooSauce.OnAdClicked();
		VoodooSauce.TrackCustomEvent("Ad Clicked");
	}

	void onInterstitialDismissed( string adUnitId)
	{
		Debug.Log("onInterstitialDismissed");
		// Requests the next interstitial, then reloads "Game" to finish the game-over path begun
		// in ShowInterstitialAfterGameOver.
		FetchInterstitials();
		SceneManager.LoadScene ("Game");
	}

	void onAdClicked(string adUnitId)
	{
		VoodooSauce.OnAdClicked();
		Debug.Log("onAdClicked");
	}
	#endregion

}
