/*
 * Central static registry and entry point for the app: Init stores the Xamarin.Forms Application
 * and main assembly and shows a placeholder page. Start(Item) then builds a navigation, tab or
 * drawer parent, and its Start call uses Auth and any stored purchase to choose between the main
 * page and the login view. Items are drawn by renderers picked from three lists (page, content,
 * cell), where an exact-type registration wins over the highest CanRender score. Links and images
 * are routed by scheme to a web view, the system browser, platform resources or registered
 * ApiImageLoaders. Settings helpers prefix every key, and purchase state saved there lets
 * PurcaseOnly apps skip login.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NordaLix.Api;
using NordaLix.UI;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using NordaLix.Xamarin;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xamarin.Forms;

namespace NordaLix
{
    public static class NordaLix
    {
        /// <summary>
        /// Name of this library's assembly; the static constructor registers it so image paths
        /// starting with it resolve as embedded resources.
        /// </summary>
        public static string NAME = Assembly.GetExecutingAssembly().GetName().Name;
        public static long OPEN_DEFAULT = 0;
        public static long OPEN_WEBVIEW = 1;
        public static long OPEN_BROWSER = 2;
        /// <summary>
        /// Every settings key is built from this prefix, e.g. "purchase" becomes
        /// "_nordalix.purchase".
        /// </summary>
        public static string SETTINGS_PREFIX = "_nordalix" + ".";

        /// <summary>
        /// Global link mode; Open consults it together with the item's and the parent's own
        /// HandleLinks.
        /// </summary>
        public static long HandleLinks { get; set; } = OPEN_DEFAULT;
        /// <summary>
        /// Used by Open(url) only when neither the parent nor the global setting asks for web view
        /// or browser.
        /// </summary>
        public static long HandleOpen { get; set; } = OPEN_BROWSER;
        /// <summary>
        /// Image cache lifetime in days for http(s) images; 0 or less turns caching off.
        /// </summary>
        public static int ImageCache { get; set; } = 7;
        public static Dictionary<String, ApiImageLoader> ImageLoaders = new Dictionary<string, ApiImageLoader>();
        /// <summary>
        /// Maps a full URL to the string its loader returned; entries are never removed, and a null
        /// result is stored as well.
        /// </summary>
        public static Dictionary<String, String> CachedImages = new Dictionary<string, string>();
        public static bool RawVideo { get; set; } = false;

        public static string PrivacyUrl = "";
        public static string TermsUrl = "";
        public static string HelpUrl = "";
        public static string WebsiteUrl = "";
        public static string SignupUrl = "";
        public static string Logo = "";

        /// <summary>
        /// Only its emptiness is read here, by HasSubscriptions.
        /// </summary>
        public static Dictionary<String, String> Subscriptions = new Dictionary<string, string>();

        public static Design Design { get; set; } = new LightTheme();
        public static Design ContrastDesign { get; set; } = new DarkTheme();

        public static string Name { get; set; } = NAME;

        /// <summary>
        /// When null, Start shows the parent page without any login check.
        /// </summary>
        public static Authentication Auth = null;

        /// <summary>
        /// Set by Init; SetMainPage, ShowModal and CloseModal do nothing while it is null, but
        /// DisplayAlert reads its MainPage directly.
        /// </summary>
        public static Application App = null;

        /// <summary>
        /// The parent given to the last Start(Parent) call; Start() and the login and purchase
        /// flows restart with it.
        /// </summary>
        public static Parent Parent = null;

        private static LoginView login = null;
        /// <summary>
        /// Created on first read and then kept; assigning replaces the instance that ShowLogin
        /// shows.
        /// </summary>
        public static LoginView Login { get { login = (login == null ? new LoginView() : login); return login; } set { login = value; } }

        private static SignupView signup = null;
        public static SignupView Signup { get { signup = (signup == null ? new SignupView() : signup); return signup; } set { signup = value; } }

        public static Api.User User = null;

        public static Dictionary<String, Assembly> Assemblies { get; set; } = new Dictionary<string, Assembly>();

        /// <summary>
        /// Exact item type to renderer; consulted before the scored list and never matched against
        /// base types.
        /// </summary>
        private static Dictionary<Type, Renderer> SpecificPageRenderers = new Dictionary<Type, Renderer>();
        private static List<Renderer> PageRenderers = new List<Renderer>
        {
            new ViewRenderer(), new TableListRenderer(), new WebViewRenderer()
        };

        private static Dictionary<Type, Renderer> SpecificContentRenderers = new Dictionary<Type, Renderer>();
        private static List<Renderer> ContentRenderers = new List<Renderer>
        {
            new PublisherHeaderRenderer(), new SimpleHeaderRenderer()
        };

        private static Dictionary<Type, Renderer> SpecificCellRenderers = new Dictionary<Type, Renderer>();
        private static List<Renderer> CellRenderers = new List<Renderer>
        {
            new AppCellRenderer(), new MenuCellRenderer(), new IconCellRenderer(), new ThumbnailCellRenderer(), new SimpleCellRenderer(), new TextCellRenderer(),
            new ViewCellRenderer()
        };

        /// <summary>
        /// Set by ShowModal and cleared by CloseModal, so CloseModal pops only after a ShowModal.
        /// </summary>
        public static bool ShowingModal = false;
        /// <summary>
        /// When set, the main page opens without a logged-in user as long as a purchase is stored.
        /// </summary>
        public static bool PurcaseOnly = false;
        public static Xamarin.AdvancedWebView CurrentWebView = null;

        /// <summary>
        /// Registers this library's own assembly so its embedded images resolve in GetImage.
        /// </summary>
        static NordaLix()
        {
            Assemblies.Add(NAME, Assembly.GetExecutingAssembly());
        }

        public static void Init(Application app, Assembly main, Design theme)
        {
            // The theme must be stored before Init reads Design.NavBackgroundColor for the
            // placeholder page.
            Design = theme;
            Init(app, main);
        }

        public static void Init(Application app, Assembly main)
        {
            App = app;
            // This placeholder page in the nav background color stays visible until Start chooses
            // between the main page and login.
            ContentPage page = new ContentPage();
            page.BackgroundColor = Design.NavBackgroundColor;
            SetMainPage(page);
            Name = main.GetName().Name;

            // Dictionary.Add throws if the name is already present, so a second Init with the same
            // assembly fails here.
            Assemblies.Add(Name, main);

            PlatformUtilsInterface.Instance.Init();
        }

        public static void AddAssembly(Assembly assembly)
        {
            // Image resource paths starting with this assembly name plus a dot are loaded from it;
            // a duplicate name throws.
            Assemblies.Add(assembly.GetName().Name, assembly);
        }

        public static void AddPageRenderer(PageRenderer renderer)
        {
            // Appended renderers compete by CanRender score; on a tie the one earlier in the list
            // keeps winning.
            PageRenderers.Add(renderer);
        }

        public static void AddPageRenderer(Api.Item item, PageRenderer renderer)
        {
            AddPageRenderer(item.GetType(), renderer);
        }

        public static void AddPageRenderer(Type type, PageRenderer renderer)
        {
            // Exact-type override that bypasses scoring; Add throws if that type already has one.
            SpecificPageRenderers.Add(type, renderer);
        }

        public static PageRenderer GetPageRenderer(Type type)
        {
            // Finds the registered instance by its exact class, not the renderer that would be
            // chosen for an item.
            return (PageRenderer) GetRenderer(type, PageRenderers);
        }

        public static PageRenderer GetPageRenderer(Api.Item item)
        {
            // Index -1 tells CanRender that the item is not at a list position.
            return (PageRenderer) GetRenderer(item, PageRenderers, SpecificPageRenderers, -1);
        }

        public static void RemovePageRenderer(Type type)
        {
            // Removes only the first instance of exactly that class from the scored list.
            RemoveRenderer(type, PageRenderers);
        }

        public static void RemoveSpecificPageRenderer(Type type)
        {
            SpecificPageRenderers.Remove(type);
        }

        public static void AddContentRenderer(ContentRenderer renderer)
        {
            ContentRenderers.Add(renderer);
        }

        public static void AddContentRenderer(Api.Item item, ContentRenderer renderer)
        {
            AddContentRenderer(item.GetType(), renderer);
        }

        public static void AddContentRenderer(Type type, ContentRenderer renderer)
        {
            SpecificContentRenderers.Add(type, renderer);
        }

        public static ContentRenderer GetContentRenderer(Type type)
        {
            return (ContentRenderer) GetRenderer(type, ContentRenderers);
        }

        public static ContentRenderer GetContentRenderer(Api.Item item)
        {
            return (ContentRenderer) GetRenderer(item, ContentRenderers, SpecificContentRenderers, -1);
        }

        public static void RemoveContentRenderer(Type type)
        {
            RemoveRenderer(type, ContentRenderers);
        }

        public static void RemoveSpecificContentRenderer(Type type)
        {
            SpecificContentRenderers.Remove(type);
        }

        public static void AddCellRenderer(CellRenderer renderer)
        {
            CellRenderers.Add(renderer);
        }

        public static void AddCellRenderer(Api.Item item, CellRenderer renderer)
        {
            AddCellRenderer(item.GetType(), renderer);
        }

        public static void AddCellRenderer(Type type, CellRenderer renderer)
        {
            SpecificCellRenderers.Add(type, renderer);
        }

        public static CellRenderer GetCellRenderer(Type type)
        {
            return (CellRenderer) GetRenderer(type, CellRenderers);
        }

        public static CellRenderer GetCellRenderer(Api.Item item, long index)
        {
            // The cell's position is passed to CanRender, so a renderer can score items
            // differently by index.
            return (CellRenderer)GetRenderer(item, CellRenderers, SpecificCellRenderers, index);
        }

        public static void RemoveCellRenderer(Type type)
        {
            RemoveRenderer(type, CellRenderers);
        }

        public static void RemoveSpecificCellRenderer(Type type)
        {
            SpecificCellRenderers.Remove(type);
        }

        public static String GetItemCode(Api.Item item)
        {
            // E.g. Prefix "news" and Suffix "42" give "news.42".
            return item.Prefix + "." + item.Suffix;
        }

        /// <summary>
        /// Picks the renderer for an item: an exact-type entry in specific wins; otherwise the
        /// highest CanRender score in list order. Ties stay with the earlier renderer because the
        /// comparison is strict, e.g. scores 1, 3, 3 pick the second renderer. An empty list gives
        /// null.
        /// </summary>
        private static Renderer GetRenderer(Api.Item item, List<Renderer> renderers, Dictionary<Type, Renderer> specific, long index)
        {
            if (specific.ContainsKey(item.GetType()))
            {
                return specific[item.GetType()];
            }
            else
            {
                Renderer use = null;

                foreach (Renderer renderer in renderers)
                {
                    if (use == null || renderer.CanRender(item, index) > use.CanRender(item, index))
                    {
                        use = renderer;
                    }
                }

                return use;
            }
        }

        /// <summary>
        /// Returns the first renderer whose runtime class equals type exactly, or null.
        /// </summary>
        private static Renderer GetRenderer(Type type, List<Renderer> renderers)
        {
            foreach (Renderer renderer in renderers)
            {
                if (renderer.GetType() == type)
                {
                    return renderer;
                }
            }

            return null;
        }

        private static void RemoveRenderer(Type type, List<Renderer> renderers)
        {
            foreach (Renderer renderer in renderers)
            {
                if (renderer.GetType() == type)
                {
                    // Returning right after Remove ends the loop before the changed list is
                    // enumerated again.
                    renderers.Remove(renderer); return;
                }
            }
        }

        /// <summary>
        /// Web view takes precedence over browser across all three levels: if any of item, parent
        /// or the global setting asks for OPEN_WEBVIEW, that wins even if another level asks for
        /// OPEN_BROWSER. E.g. item OPEN_BROWSER with global OPEN_WEBVIEW opens in the web view.
        /// Only when neither is requested does the parent open the item with its normal renderer.
        /// </summary>
        public static async Task<bool> Open(Api.Item item, Parent parent, Design design)
        {
            if (item.HandleLinks == OPEN_WEBVIEW || parent.HandleLinks == OPEN_WEBVIEW || HandleLinks == OPEN_WEBVIEW)
            {
                // Data is loaded before the web view renderer runs; search items skip loading.
                await Load(item);
                return await parent.Open(item, design, new WebViewRenderer());
            }
            else if (item.HandleLinks == OPEN_BROWSER || parent.HandleLinks == OPEN_BROWSER || HandleLinks == OPEN_BROWSER)
            {
                await Load(item);
                // The browser opens item.Link after loading, and true is returned without waiting
                // on the browser.
                PlatformUtilsInterface.OpenUrl(item.Link);
                return true;
            }
            else
            {
                return await parent.Open(item, design);
            }
        }

        public static Api.Item CanOpen(String url)
        {
            return null;
        }

        /// <summary>
        /// Same precedence as the item overload, but only the parent and global settings count;
        /// otherwise HandleOpen decides, and it defaults to the browser.
        /// </summary>
        public static async Task<bool> Open(String url, Parent parent, Design design)
        {
            Api.Item item;

            if (parent.HandleLinks == OPEN_WEBVIEW || HandleLinks == OPEN_WEBVIEW)
            {
                // The URL is wrapped in a StaticItem so the parent can open it like any other
                // item.
                item = new Api.StaticItem();
                item.Link = url;

                return await parent.Open(item, design, new WebViewRenderer());
            }
            else if (parent.HandleLinks == OPEN_BROWSER || HandleLinks == OPEN_BROWSER)
            {
                PlatformUtilsInterface.OpenUrl(url);
                return true;
            }
            else if ((item = CanOpen(url)) != null)
            {
                return await parent.Open(item, design);
            }
            else if (HandleOpen == OPEN_WEBVIEW)
            {
                item = new Api.StaticItem();
                item.Link = url;
                return await parent.Open(item, design, new WebViewRenderer());
            }
            else
            {
                PlatformUtilsInterface.OpenUrl(url);
                return true;
            }
        }
        
        /// <summary>
        /// Returns false for search items without loading; otherwise whatever the item's LoadData
        /// reports.
        /// </summary>
        public static async Task<bool> Load(Api.Item item)
        {
            if (item.IsSearch)
             return false;
             else
            return await item.LoadData();
        }

        public static View Render(Api.Item item, Parent parent, Page page, Design design)
        {
            return Render(item, parent, page, design, null);
        }

        public static View Render(Api.Item item, Parent parent, Page page, Design design, Renderer renderer)
        {
            // An explicit renderer skips the lookup, as Open does with WebViewRenderer.
            return (renderer != null ? renderer : GetPageRenderer(item)).Render(item, parent, page, design);
        }

        public static ImageSource GetImage(String url)
        {
            if (StringUtils.Blank(url))
            {
                return Resources.GetPixel();
            }
            else
            {
                // Only the scheme tests use the lowercased copy; the original case is kept for
                // paths and resource names.
                String cmp = url.ToLower();

                if (cmp.StartsWith("http://") || cmp.StartsWith("https://"))
                {
                    // E.g. ImageCache 7 keeps images cached for 7 days.
                    return new UriImageSource { Uri = new Uri(url), CachingEnabled = ImageCache > 0, CacheValidity = new TimeSpan(ImageCache, 0, 0, 0) };
                }
                else if (cmp.StartsWith("file://"))
                {
                    return ImageSource.FromFile(url.Substring("file://".Length));
                }
                else if (url.Contains("://"))
                {
                    String api = url.Substring(0, url.IndexOf("://"));

                    if (ImageLoaders.ContainsKey(api))
                    {
                        return new ApiImageSource { ApiUrl = url };
                    }
                }
                else
                {
                    foreach (KeyValuePair<String, Assembly> dict in Assemblies)
                    {
                        // E.g. "MyApp.Images.logo.png" matches the key "MyApp" and loads from that
                        // assembly.
                        if (url.StartsWith(dict.Key + "."))
                        {
                            return ImageSource.FromResource(url, dict.Value);
                        }
                    }
                }

                return ImageSource.FromFile(url);
            }
        }

        public static void AddImageLoader(String prefix, ApiImageLoader loader)
        {
            ImageLoaders.Add(prefix, loader);
        }
        
        /// <summary>
        /// Returns the loader's result for a custom-scheme URL, calling the loader at most once per
        /// URL. URLs without "://" or without a matching loader give null and are not cached.
        /// </summary>
        public static async Task<String> LoadImage(String url)
        {
            if(url.Contains("://"))
            {
                if (CachedImages.ContainsKey(url))
                {
                    return CachedImages[url];
                }
                else
                {
                    String api = url.Substring(0, url.IndexOf("://"));

                    if (ImageLoaders.ContainsKey(api))
                    {
                        String cache = await ImageLoaders[api].LoadImage(url);
                        CachedImages[url] = cache;
                        return cache;
                    }
                }
            }

            return null;
        }

        public static void SetMainPage(Page page)
        {
            if (App != null)
            {
                App.MainPage = page;
            }
        }

        public static async Task Start(Parent parent)
        {
            // Parent is recorded before awaiting login so that a later Start can supersede this
            // one during the await.
            Parent = parent;

            if (App != null)
            {
                if (Auth != null)
                {
                    Api.User user = await Auth.IsLoggedIn();

                    // A later Start (the tabs around this navigator) has taken over.
                    if (parent != Parent) return;

                    User = user;

                    // Without a user, a stored purchase opens the app only in PurcaseOnly mode;
                    // otherwise the login view replaces the main page.
                    if (User == null)
                    {
                        if(PurcaseOnly && HasPurchased())
                        {
                            SetMainPage(parent.Page);
                        }
                        else
                        {
                            ShowLogin();
                        }
                    }
                    else
                    {
                        SetMainPage(parent.Page);
                    }
                }
                else
                {
                    SetMainPage(parent.Page);
                }
            }
        }

        public static async Task Start()
        {
            await Start(Parent);
        }

        /// <summary>
        /// With Auth and a logged-in user, the outcome follows Auth.Logout, and a failed logout
        /// keeps both the user and the page. Without either one, any stored purchase is cleared and
        /// login is shown, always returning true.
        /// </summary>
        public static async Task<bool> Logout()
        {
            if (Auth != null && User != null)
            {
                if (await Auth.Logout())
                {
                    User = null;
                    ShowLogin();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if(HasPurchased())
                {
                    ClearPurchase();
                }

                ShowLogin();
                return true;
            }
        }

        /// <summary>
        /// Auth must be set. On success, Start() re-runs with the saved Parent, which checks login
        /// again and shows its page.
        /// </summary>
        public static async Task<Api.User> DoLogin(String username, String password)
        {
            User = await Auth.Login(username, password);
            
            if(User != null)
            {
                await Start();
            }

            return User;
        }

        public static void ShowLogin()
        {
            SetMainPage(Login);
        }

        public static async Task ShowSignup()
        {
            // On Android with subscriptions configured, signup goes to SignupUrl in the browser
            // instead of the in-app view.
            if(HasSubscriptions() && PlatformUtilsInterface.IsAndroid())
            {
                PlatformUtilsInterface.OpenUrl(SignupUrl);
            }
            else
            {
                await ShowModal(Signup);
            }
        }

        public static bool HasSubscriptions()
        {
            return Subscriptions != null && Subscriptions.Count > 0;
        }

        public static Parent Start(Api.Item item)
        {
            return Start(item, true);
        }

        /// <summary>
        /// Chooses the shell by child count: none gives a navigator for the item itself, and one
        /// gives a navigator for that child. More than five gives a drawer, as does any count above
        /// one on a large device when tabletdrawer is set, and two to five give tabs. E.g. three
        /// children give tabs on a phone and a drawer on a tablet.
        /// </summary>
        public static Parent Start(Api.Item item, bool tabletdrawer)
        {
            if (item.Children.Count == 0)
            {
                return Navigator(item);
            }
            else if (item.Children.Count == 1)
            {
                return Navigator(item.Children[0]);
            }
            else if (item.Children.Count > 5 || (tabletdrawer && PlatformUtilsInterface.IsLarge()))
            {
                return Drawer(item);
            }
            else
            {
                return Tabs(item);
            }
        }

        public static NavParent Navigator(Api.Item item)
        {
            NavParent parent = new NavParent();
            CustomNavigationPage nav = parent.Navigator;

            if (item.Icon != null)
            {
                // The icon is cast to FileImageSource for the navigation page.
                nav.Icon = (FileImageSource)item.Icon;
            }

            nav.Title = item.Title;

            parent.Open(item);

            // Each navigator starts itself; inside Tabs, the tab parent's Start runs afterwards
            // and takes over Parent.
            Start(parent);

            return parent;
        }

        public static DrawerParent Drawer(Api.Item item)
        {
            DrawerParent parent = new DrawerParent();

            parent.Open(item);

            Start(parent);

            return parent;
        }

        public static TabParent Tabs(Api.Item item)
        {
            return Tabs(item.Children);
        }

        /// <summary>
        /// Builds one navigator per item, in order, and each becomes a tab.
        /// </summary>
        public static TabParent Tabs(List<Api.Item> items)
        {
            List<NavParent> navs = new List<NavParent>();

            foreach (Api.Item item in items)
            {
                navs.Add(Navigator(item));
            }

            return Tabs(navs);
        }

        public static TabParent Tabs(List<NavParent> parents)
        {
            TabParent parent = new TabParent();
            TabbedPage nav = parent.Tabs;

            foreach (NavParent tab in parents)
            {
                nav.Children.Add(tab.Navigator);
            }

            Start(parent);

            return parent;
        }

        public static async Task ShowModal(Page page)
        {
            // Wraps the page so the modal has a navigation bar, black with white text.
            NavigationPage p = new NavigationPage(page);
            p.BarBackgroundColor = Color.Black;
            p.BarTextColor = Color.White;

            await ShowModal(p);
        }

        public static async Task ShowModal(NavigationPage nav)
        {
            if (App != null)
            {
                ShowingModal = true;
                // ShowingModal is set before the push completes.
                await App.MainPage.Navigation.PushModalAsync(nav);
            }
        }

        public static void CloseModal()
        {
            if (App != null && ShowingModal)
            {
                // The pop is started without waiting, and the flag is cleared at once.
                App.MainPage.Navigation.PopModalAsync();
                ShowingModal = false;
            }
        }
        
        public static void DisplayAlert(String message)
        {
            // Defaults to the title "Error" and the button "OK"; App must be set because MainPage
            // is used directly.
            DisplayAlert("Error", message);
        }
        
        public static void DisplayAlert(String title, String message)
        {
            DisplayAlert(title, message, "OK");
        }
        
        public static void DisplayAlert(String title, String message, String button)
        {
            App.MainPage.DisplayAlert(title, message, button);
        }
        
        public static void ResumeMedia()
        {
            // Errors from the web view are swallowed so lifecycle callers never see them.
            try
            {
                if (CurrentWebView != null)
                {
                    CurrentWebView.Resume();
                }
            }
            catch(Exception) { }
        }

        public static void PauseMedia()
        {
            try
            {
                if (CurrentWebView != null)
                {
                    CurrentWebView.Pause();
                }
            }
            catch (Exception) { }
        }

        public static String SettingsKey(String key)
        {
            return SETTINGS_PREFIX + key;
        }

        public static String GetSetting(String key)
        {
            return Settings.GetString(SettingsKey(key));
        }

        public static void SetSetting(String key, String value)
        {
            Settings.Set(SettingsKey(key), value);
        }

        public static JObject GetObject(String key)
        {
            return Settings.GetObject(SettingsKey(key));
        }

        public static void SetObject(String key, JObject value)
        {
            Settings.Set(SettingsKey(key), value);
        }
        
        /// <summary>
        /// Saves id, token and product id as one JSON object; HasPurchased only checks that this
        /// object exists.
        /// </summary>
        public static void Purchase(InAppBillingPurchase purchase)
        {
            JObject data = new JObject();
            data.Add("id", purchase.Id);
            data.Add("token", purchase.PurchaseToken);
            data.Add("product", purchase.ProductId);

            Settings.Set(SettingsKey("purchase"), data);
        }

        public static JObject GetPurchase()
        {
            return GetObject("purchase");
        }

        public static void ClearPurchase()
        {
            Settings.Remove(SettingsKey("purchase"));
        }

        public static bool HasPurchased()
        {
            return GetPurchase() != null;
        }

        /// <summary>
        /// Connects to the store and returns the first subscription purchase found; otherwise it
        /// alerts and returns null, and exceptions are shown as alerts. The finally block
        /// disconnects even when returning from inside the loop.
        /// </summary>
        public static async Task<InAppBillingPurchase> CheckPurchases()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (connected)
                {
                    var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

                    foreach (var purchase in purchases)
                    {
                        return purchase;
                    }

                    DisplayAlert("You have not purchased");
                }
                else
                {
                    DisplayAlert("Could not connect to app store.");
                }
            }
            catch (Exception ex)
            {
                DisplayAlert(ex.Message);
                Console.WriteLine(ex.StackTrace);
                Console.WriteLine(ex.Message);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }

            return null;
        }

        /// <summary>
        /// Stores the purchase, then re-runs Start so the PurcaseOnly check can now open the main
        /// page.
        /// </summary>
        public static async Task<bool> PurchaseStart(InAppBillingPurchase purchase)
        {
            Purchase(purchase);
            await Start();

            return true;
        }

        /// <summary>
        /// Returns true only if the store returned a subscription and it was saved and started.
        /// </summary>
        public static async Task<bool> RestoreStart()
        {
            InAppBillingPurchase purchase = await CheckPurchases();

            if(purchase != null)
            {
                await PurchaseStart(purchase);

                return true;
            }

            return false;
        }
    }

    public class SwipeView : CarouselView
    {
        /// <summary>
        /// Each view is one carousel item, and the selector shows it as itself.
        /// </summary>
        public SwipeView(List<View> views)
        {
            ItemsSource = views;
            
            ItemTemplate = new SwipeViewTemplateSelector();
        }
    }

    public class SwipeViewTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Returns a template that yields the item, so every ItemsSource entry must be a View or
        /// the cast throws.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            Console.WriteLine(item.GetType());
            return new DataTemplate(() =>
            { return (View) item; });
        }
    }

    public class HashMap<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// Returns null for a missing key instead of throwing, typed as object.
        /// </summary>
        public object Get(TKey key)
        {
            if (!ContainsKey(key))
                return null;

            return this[key];
        }

        /// <summary>
        /// Returns the given default for a missing key.
        /// </summary>
        public TValue Get(TKey key, TValue value)
        {
            if (!ContainsKey(key))
                return value;

            return this[key];
        }
    }
}
