/*
 * Lists the gender values an ad request can report, including unknown.
 */
namespace GoogleMobileAds.Api
{
	public enum Gender
	{
		Unknown,
		
		Male,
		
		Female
	}
    
}
