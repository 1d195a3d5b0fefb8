/*
 * Declares the interstitial lifecycle: create for an ad unit, load, check readiness, show, then
 * destroy.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	internal interface IGoogleMobileAdsInterstitialClient
	{
		
		void CreateInterstitialAd (string adUnitId);

		
		void LoadAd (AdRequest request);

		
		bool IsLoaded ();

		
		void ShowInterstitial ();

		
		void DestroyInterstitial ();
	}
}
