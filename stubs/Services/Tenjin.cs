// Stands in for the Tenjin attribution SDK: prints one line per call.
using System;

/// <summary>
/// Gives the Tenjin instance for an API key.
/// </summary>
public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey)
    {
        Console.WriteLine("[Tenjin] getInstance " + apiKey);
        return new BaseTenjin(apiKey);
    }
}

/// <summary>
/// A Tenjin instance.
/// </summary>
public class BaseTenjin
{
    private readonly string _ApiKey;

    public BaseTenjin(string apiKey)
    {
        _ApiKey = apiKey;
    }

    public void Connect()
    {
        Console.WriteLine("[Tenjin] Connect " + _ApiKey);
    }
}
