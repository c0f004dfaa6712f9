using System;
using System.Collections.Generic;
using System.IO;
using NordaLix.Api;
using NordaLix.Api.GearTube;
using NordaLix.Api.iTunes;
using NordaLix.Api.SoundCloud;
using NordaLix.Api.Vimeo;
using NordaLix.Api.Wordpress;
using NordaLix.Api.Wordpress.WPVS;
using NordaLix.Api.YouTube;
using NordaLix.UI;
using NordaLix.UI.Theme;
using Platform;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Nx = NordaLix.NordaLix;

/// <summary>
/// NordaLix's example: a GearTube app (the library's builder of a whole YouTube app) whose Extras add
/// the library's other item kinds, on the phone stand-in against the server stand-in.
/// Arguments: [Android|iOS] [server URL] [properties file] [raw|tabs|store]: raw plays videos in the
/// native player, tabs starts on tabs (Drawer off, so no extras and no search), store asks for a
/// login or a purchase first.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string platform = args.Length > 0 ? args[0] : "Android";
        string server = args.Length > 1 ? args[1] : "http://127.0.0.1:5080";
        string properties = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "geartube.properties");
        string option = args.Length > 3 ? args[3] : "";

        Phone.Init(platform, "Phone", properties);
        NordaLix.Xamarin.PlatformUtilsAndroid.Activity = Phone.Activity;
        YouTube.API_URL = server + "/youtube/v3/";
        YouTube.RSS_URL = server + "/feeds/videos.xml?channel_id=";
        YouTube.Http = Network.Client(server);
        Vimeo.API_URL = server + "/vimeo";
        Vimeo.AccessToken = "geartube-demo-token";
        Vimeo.PerPage = 2;
        iTunes.ITUNES_URL = server + "/itunes";
        iTunes.AffiliateToken = "geartube";
        NordaLix.Api.Android.Android.Url = server + "/api/?_method=getAndroidApps";
        SoundCloud.RSSPREFIX = server + "/users/soundcloud:users:";
        Nx.RawVideo = option == "raw";

        new Screen(new GearTubeApp(new Wordpress(server, "kidscorner-demo-key"), option)).Run(Console.In, Console.Out);
    }
}

public class GearTubeApp : Application
{
    public GearTubeApp(Wordpress site, string option)
    {
        var app = new GearTube
        {
            Title = "Gear Garage",
            Channel = "UCD6L5_0EDH5Nnm2HFRQ1mgD",
            Featured = "PLfBdggcHrqYWArB38PGtJm_XeipFLS5QQ",
            Latest = "UCD6L5_0EDH5Nnm2HFRQ1mgD",
            YouTubeKey = "geartube-demo-key",
            Drawer = option != "tabs",
            Search = option != "tabs"
        };
        if (option != "tabs")
        {
            var store = new iTunesItem(null, "search") { Title = "App Store", IsSingle = false };
            store.SetField("term", "OblaVel");
            store.SetField("media", iTunes.MEDIA_SOFTWARE);
            var notes = new StaticItem { Title = "Notes", IsSingle = false };
            notes.AddChild(new Note { Title = "Workshop rules", Body = "Wear gloves. Tidy up." });
            notes.AddChild(new About { Title = "About", Body = "<p>Repair videos from <b>Gear Garage</b>.</p>" });
            app.Extras.AddRange(new Item[]
            {
                new VimeoAlbumList { Title = "Albums" },
                new VimeoProjectList { Title = "Projects" },
                new SoundCloudRSSChannel("480011") { Title = "Radio" },
                store,
                new WPVSGroupList(site, "90") { Title = "Genres", LoadAll = true },
                new WordpressSearch(site, new List<long> { 195, 3 }) { Title = "Reviews" },
                new WordpressPosts(site, "pages") { Title = "Pages", PostType = "pages" },
                new NordaLix.Api.Android.AndroidApp("com.pritario.kidscorner") { Title = "Kids Corner", HandleLinks = Nx.OPEN_WEBVIEW },
                notes
            });
        }
        if (option == "store")
        {
            Nx.Auth = new WordpressAuth(site);
            Nx.PurcaseOnly = true;
            Nx.Subscriptions["geartube.monthly"] = "Monthly";
            Nx.SignupUrl = site.Url + "/signup/";
            // The store stand-in lists the plan's product, as a store's console does.
            CrossInAppBilling.Current.SetProduct("geartube.monthly", "$1.99");
        }
        app.Init(this, typeof(GearTubeApp).Assembly);
        Nx.AddPageRenderer(typeof(About), new HtmlRenderer());
    }
}

/// <summary>
/// A fixed page of HTML, shown by the HtmlRenderer registered for it.
/// </summary>
public class About : StaticItem
{
}

/// <summary>
/// An item that makes its own page and cell.
/// </summary>
public class Note : ViewItem
{
    View page, cell;

    public override void RenderView() => page = new Label { Text = Body };

    public override void RenderCellView() => cell = new Label { Text = "Note: " + Title };

    public override View GetView(Parent parent, Page page, Design design, long index) => this.page;

    public override View GetCellView(Parent parent, Page page, Design design, long index) => cell;
}
