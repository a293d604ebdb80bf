/*
 * A stand-in for the mobile ads library's failed-to-load event data: only named by
 * IAdLoaderClient.OnAdFailedToLoad.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
    }
}
