/*
 * Declares the callbacks an ad client fires as an ad loads, opens, closes or sends the user away.
 */
namespace GoogleMobileAds.Common
{
	internal interface IAdListener
	{
		void FireAdLoaded ();

		void FireAdFailedToLoad (string message);
		
		void FireAdOpened ();
		
		void FireAdClosing ();
		
		void FireAdClosed ();
		
		void FireAdLeftApplication ();
	}
}
