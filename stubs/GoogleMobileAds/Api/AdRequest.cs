/*
 * A stand-in for the mobile ads library's ad request: only named by IAdLoaderClient.LoadAd.
 */
namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }
}
