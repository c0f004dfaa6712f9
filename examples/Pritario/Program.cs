using System;
using System.IO;
using System.Reflection;
using NordaLix.Api.Wordpress;
using Platform;
using Xamarin.Forms;

/// <summary>
/// Pritario's example: a list of the Pritario site's WordPress posts shown through Pritario's review
/// renderers, on the phone stand-in against the server stand-in.
/// Arguments: [Android|iOS] [server URL] [properties file] [Phone|Tablet].
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string platform = args.Length > 0 ? args[0] : "Android";
        string server = args.Length > 1 ? args[1] : "http://127.0.0.1:5080";
        string properties = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "pritario.properties");

        Phone.Init(platform, args.Length > 3 ? args[3] : "Phone", properties);
        NordaLix.Xamarin.PlatformUtilsAndroid.Activity = Phone.Activity;
        // Setting the site runs Pritario's static constructor, which registers its review renderers.
        Pritario.Pritario.Site = new Wordpress(server);

        new Screen(new ReviewsApp()).Run(Console.In, Console.Out);
    }
}

public class ReviewsApp : Application
{
    public ReviewsApp()
    {
        NordaLix.NordaLix.Init(this, Assembly.GetExecutingAssembly());
        NordaLix.NordaLix.Navigator(new WordpressPosts(Pritario.Pritario.Site, "") { Title = "Reviews" });
    }
}
