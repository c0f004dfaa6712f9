using System;
using System.IO;
using KidsCorner;
using NordaLix.Api.iTunes;
using Platform;
using Pritario;

/// <summary>
/// The host's part of KidsCorner: starts the phone stand-in, points the app's web addresses at the
/// server stand-in, creates the app and shows it on the text screen.
/// Arguments: [Android|iOS] [server URL] [properties file].
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string platform = args.Length > 0 ? args[0] : "Android";
        string server = args.Length > 1 ? args[1] : "http://127.0.0.1:5080";
        string properties = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "kidscorner.properties");

        Phone.Init(platform, "Phone", properties);
        NordaLix.Xamarin.PlatformUtilsAndroid.Activity = Phone.Activity;
        App.WEBSITE = server;
        App.WORDPRESSKEY = "kidscorner-demo-key";
        PritarioPublisher.ITUNES = "1555000111";
        NordaLix.Api.Android.Android.Url = server + "/api/?_method=getAndroidApps";
        iTunes.ITUNES_URL = server + "/itunes";

        new Screen(new App()).Run(Console.In, Console.Out);
    }
}
