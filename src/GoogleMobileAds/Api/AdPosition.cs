/*
 * Defines the two screen positions where a banner ad can sit.
 */
namespace GoogleMobileAds.Api
{
	using UnityEngine;
	using GoogleMobileAds.Common;
	
	
	public enum AdPosition
	{
		Top,Bottom
	}
}
