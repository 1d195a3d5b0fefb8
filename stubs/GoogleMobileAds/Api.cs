// Stand-in of the ads plug-in's AdSize and AdRequest: empty types, since nothing in the game calls
// the ad clients that take them.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
	}

	public class AdRequest
	{
	}
}
