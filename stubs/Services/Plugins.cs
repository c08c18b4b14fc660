// Stands in for the native device plugins (notification permission, store review page): prints
// one line per call.
using System;

/// <summary>
/// Native plugin calls.
/// </summary>
public static class Plugins
{
    public static void PermitNotification()
    {
        Console.WriteLine("[Plugins] PermitNotification");
    }

    public static void ShowReviewPage(string appId)
    {
        Console.WriteLine("[Plugins] ShowReviewPage " + appId);
    }
}
