/*
 * The game's static events. Each starts with an empty handler, since callers invoke them without a
 * null check.
 */
using System;

public static class GameEventBroadCaster
{
    public static Action<EnumCollection.UIElement> OnUIChanged = delegate { };
    public static Action<EnumCollection.achiments> OnAchivmentChanged = delegate { };
    public static Action<EnumCollection.adsType, EnumCollection.adsGoal, int, bool> OnAdsComplete = delegate { };
    public static Action<string> OnInAppPurchase = delegate { };
}
