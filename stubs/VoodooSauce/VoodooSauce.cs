// Plain stand-in for the publisher SDK (VoodooSauce) and the app-rating prompt (AppRater), not those
// SDKs: each call prints a line with its arguments; the cohort is the one the host was given.
using System;
using System.Collections.Generic;
using System.Linq;

public static class VoodooSauce
{
    /// <summary>The player's test cohort, set by the host; none by default.</summary>
    public static string Cohort;

    public static string GetPlayerCohort() => Cohort;

    public static void OnGameStarted() => Console.WriteLine("VoodooSauce.OnGameStarted");

    public static void OnGameFinished(bool levelComplete, float score, Dictionary<string, object> eventProperties)
    {
        Console.WriteLine("VoodooSauce.OnGameFinished " + levelComplete + " " + score + " "
            + string.Join(", ", eventProperties.Select(p => p.Key + "=" + p.Value)));
    }

    public static void TrackCustomEvent(string eventName) => Console.WriteLine("VoodooSauce.TrackCustomEvent " + eventName);

    public static void OnAdClicked() => Console.WriteLine("VoodooSauce.OnAdClicked");
}

public class AppRater
{
    public static readonly AppRater Instance = new AppRater();

    public void TryToShow() => Console.WriteLine("AppRater.TryToShow");
}
