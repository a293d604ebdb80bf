/*
 * A stand-in for the mobile ads library's custom native ad event data: only named by
 * IAdLoaderClient.OnCustomNativeTemplateAdLoaded.
 */
using System;

namespace GoogleMobileAds.Api
{
    public class CustomNativeEventArgs : EventArgs
    {
    }
}
