// Stand-in for the Enhance ads and analytics SDK, which can't be had here: it prints what was
// asked for; no ad is shown and no event leaves the machine.
using System;

public static class Enhance
{
    public static void LogEvent(string eventType)
    {
        Console.WriteLine("[analytics] " + eventType);
    }
}

public class EnhanceAdsController
{
    public static EnhanceAdsController Instance { get; } = new EnhanceAdsController();

    public void ShowBanner()
    {
        Console.WriteLine("[ad] banner");
    }

    public void ShowInterstitial()
    {
        Console.WriteLine("[ad] interstitial");
    }
}
