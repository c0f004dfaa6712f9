// Stand-in for the phone's screen and Xamarin.Forms' platform renderers: shows an Application,
// prints the shown page as indented text and delivers typed commands as the renderers do
// (TableView model RowSelected, Button.SendClicked, TapGestureRecognizer.SendTapped, ...).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Platform
{
    public class Screen
    {
        const string AlertSignal = "Xamarin.SendAlert";
        static Screen current;

        readonly Application app;
        readonly global::Android.Content.Context context = new global::Android.Content.Context();
        readonly ConditionalWeakTable<VisualElement, object> renderers = new ConditionalWeakTable<VisualElement, object>();
        readonly ConditionalWeakTable<ImageSource, string> images = new ConditionalWeakTable<ImageSource, string>();
        List<Page> shown = new List<Page>();

        /// <summary>What one look at the screen found: its text, what can be tapped, the elements shown.</summary>
        class Look
        {
            public StringBuilder Text = new StringBuilder();
            public List<(string Text, Action Tap)> Targets = new List<(string, Action)>();
            public List<VisualElement> Elements = new List<VisualElement>();
            public List<(View View, TableView Table)> Cells = new List<(View, TableView)>();
            public List<TableView> Tables = new List<TableView>();
            public bool Started;

            public void Line(int indent, string text) =>
                Text.Append(' ', indent * 2).AppendLine(text.Replace("\r", "").Replace("\n", "\n" + new string(' ', indent * 2 + 2)));

            public string Since(int start) =>
                string.Join(" ", Text.ToString(start, Text.Length - start).Split('\n').Select(l => l.Trim()).Where(l => l != ""));
        }

        /// <summary>Shows the app as the platform does on launch: OnStart, then its MainPage (followed when it changes).</summary>
        public Screen(Application app)
        {
            this.app = app;
            if (current != null)
                MessagingCenter.Unsubscribe<Page, AlertArguments>(current, AlertSignal);
            current = this;
            // Every DisplayAlert is answered at once: true when it has an accept button, false
            // when it has only cancel. The real platform instead shows a dialog and waits for the
            // user's choice.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, AlertSignal, (page, alert) =>
            {
                Phone.Print($"alert: {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
            OnMainThread(() =>
            {
                if (Phone.Platform == "Android")
                {
                    var exports = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetCustomAttributes(false); } catch { return new object[0]; } })
                        .OfType<HandlerAttribute>().Select(h => h.GetType()).Where(t => t.Name == "ExportRendererAttribute").Distinct().ToArray();
                    if (exports.Length > 0)
                        Registrar.RegisterAll(exports);
                }
                app.SendStart();
            });
        }

        Page Root => app.NavigationProxy.ModalStack.LastOrDefault() ?? app.MainPage;

        public string Render() => See().Text.ToString();

        /// <summary>Runs one command, waits for the work it started to settle, answers what was printed and the screen.</summary>
        public string Execute(string command)
        {
            OnMainThread(() => Command(command.Trim()));
            return Phone.TakePrinted() + Render();
        }

        public void Run(TextReader input, TextWriter output)
        {
            output.Write(Execute("show"));
            for (string line; (line = input.ReadLine()) != null;)
            {
                if (line.Trim() == "quit")
                {
                    Execute("quit");
                    return;
                }
                output.Write("> " + line + "\n");
                output.Write(Execute(line));
            }
        }

        void OnMainThread(Action action)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Phone.Main);
            try
            {
                try { action(); }
                catch (Exception e) { Phone.Print("error: " + (e.InnerException ?? e).Message); }
                Settle();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>Pumps the main thread until nothing is posted, running or loading for 300 ms, at most 10 s.</summary>
        void Settle()
        {
            var all = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            while (all.ElapsedMilliseconds < 10000)
            {
                bool worked;
                try { worked = Phone.Main.RunOne(20) || Sync(); }
                catch (Exception e) { Phone.Print("error: " + e.Message); worked = true; }
                if (worked)
                    quiet.Restart();
                else if (Phone.Main.Busy <= 0 && Phone.Requests <= 0 && quiet.ElapsedMilliseconds >= 300)
                    break;
            }
        }

        /// <summary>The platform's part: pages enabled, Appearing/Disappearing, layout, renderers, images. True if it started something.</summary>
        bool Sync()
        {
            if (app.MainPage == null)
                return false;
            foreach (var page in new[] { app.MainPage }.Concat(app.NavigationProxy.ModalStack).SelectMany(Pages))
                page.IsPlatformEnabled = true;
            var chain = Chain(Root);
            bool changed = !chain.SequenceEqual(shown);
            if (changed)
            {
                var old = shown;
                shown = chain;
                foreach (var page in Enumerable.Reverse(old).Where(p => !chain.Contains(p)))
                    ((IPageController)page).SendDisappearing();
                foreach (var page in chain.Where(p => !old.Contains(p)))
                    ((IPageController)page).SendAppearing();
            }
            var look = See();
            foreach (var element in look.Elements)
                element.IsPlatformEnabled = true;
            Root.Layout(new Rectangle(Point.Zero, Phone.ScreenSize));
            foreach (var (view, table) in look.Cells)
            {
                double width = table.Width > 0 ? table.Width : Phone.ScreenSize.Width;
                view.Layout(new Rectangle(0, 0, width, view.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request.Height));
            }
            if (Phone.Platform == "Android")
                foreach (var element in look.Elements)
                    changed |= CreateRenderer(element);
            return changed || look.Started;
        }

        static IEnumerable<Page> Pages(Page page) =>
            new[] { page }.Concat(((IElementController)page).LogicalChildren.OfType<Page>().SelectMany(Pages));

        static List<Page> Chain(Page page)
        {
            var chain = new List<Page>();
            for (; page != null; page = page is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (page as IPageContainer<Page>)?.CurrentPage)
                chain.Add(page);
            return chain;
        }

        /// <summary>As Forms' Android platform: the renderer registered for the element, made with the Context and handed the element.</summary>
        bool CreateRenderer(VisualElement element)
        {
            if (renderers.TryGetValue(element, out _))
                return false;
            // An element with no registered renderer, or whose renderer lacks a Context
            // constructor or a one-argument SetElement, is stored as its own renderer and nothing
            // is created. Forms' Android platform instead gives such an element a default
            // renderer.
            object renderer = element;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            var create = type?.GetConstructor(new[] { typeof(global::Android.Content.Context) });
            var set = type?.GetMethods().FirstOrDefault(m => m.Name == "SetElement" && m.GetParameters().Length == 1);
            if (create != null && set != null)
            {
                try
                {
                    renderer = create.Invoke(new object[] { context });
                    set.Invoke(renderer, new object[] { element });
                }
                catch (Exception e) { Phone.Print("error: " + (e.InnerException ?? e).Message); }
            }
            renderers.Add(element, renderer);
            return renderer != element;
        }

        Look See()
        {
            var look = new Look();
            var chain = Chain(Root);
            if (chain.Count == 0)
            {
                look.Line(0, "(no page)");
                return look;
            }
            foreach (var page in chain)
            {
                look.Elements.Add(page);
                if (page is TabbedPage tabs)
                {
                    look.Line(0, "tabs: " + string.Join(" ", tabs.Children.Select(c => "[" + c.Title + "]" + (c == tabs.CurrentPage ? "*" : ""))));
                    foreach (var tab in tabs.Children)
                        look.Targets.Add((tab.Title, () => tabs.CurrentPage = tab));
                }
                if (page is FlyoutPage flyout)
                {
                    look.Line(0, "[menu]");
                    look.Targets.Add(("menu", () => flyout.IsPresented = !flyout.IsPresented));
                }
            }
            var leaf = chain.Last();
            bool back = app.NavigationProxy.ModalStack.Count > 0 || chain.OfType<NavigationPage>().Any(n => n.Navigation.NavigationStack.Count > 1);
            look.Line(0, (back ? "< " : "") + "== " + leaf.Title + " ==");
            var tools = chain.SelectMany(p => p.ToolbarItems).ToList();
            if (tools.Count > 0)
            {
                look.Line(0, "toolbar: " + string.Join(" ", tools.Select(t => "[" + t.Text + "]")));
                foreach (var tool in tools)
                    look.Targets.Add((tool.Text, ((IMenuItemController)tool).Activate));
            }
            if (leaf is ContentPage content && content.Content != null)
                See(look, content.Content, 1);
            return look;
        }

        void See(Look look, Element element, int indent)
        {
            var visual = element as VisualElement;
            if (visual != null && !visual.IsVisible)
                return;
            if (visual != null)
                look.Elements.Add(visual);
            var view = element as View;
            var taps = view?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            int start = look.Text.Length, target = look.Targets.Count;
            switch (element)
            {
                case Label label:
                    var spans = label.FormattedText?.Spans;
                    var text = spans != null && spans.Count > 0
                        ? string.Concat(spans.Select(s => s.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? "[" + s.Text + "]" : s.Text))
                        : label.Text;
                    if (!string.IsNullOrEmpty(text))
                        look.Line(indent, "label: " + (taps.Count > 0 ? "[" + text + "]" : text));
                    foreach (var span in spans ?? Enumerable.Empty<Span>())
                        foreach (var tap in span.GestureRecognizers.OfType<TapGestureRecognizer>())
                            look.Targets.Add((span.Text, () => tap.SendTapped(label)));
                    break;
                case Button button:
                    look.Line(indent, "button: [" + button.Text + "]");
                    look.Targets.Add((button.Text, button.SendClicked));
                    break;
                case RadioButton radio:
                    look.Line(indent, $"radio: [{radio.Content}]{(radio.IsChecked ? " (checked)" : "")}");
                    look.Targets.Add((radio.Content?.ToString(), () => radio.IsChecked = true));
                    break;
                case SearchBar search:
                    look.Line(indent, $"search {search.Placeholder}: {search.Text}");
                    break;
                case Entry entry:
                    look.Line(indent, $"entry {entry.Placeholder}: {(entry.IsPassword ? new string('*', (entry.Text ?? "").Length) : entry.Text)}");
                    break;
                case Image image:
                    look.Line(indent, "image: " + Source(look, image.Source));
                    break;
                case WebView web:
                    look.Line(indent, "web: " + (web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource html ? $"html ({html.Html?.Length ?? 0} chars)" : "none"));
                    break;
                case TableView table:
                    Table(look, table, indent);
                    break;
                default:
                    var source = element.GetType().GetProperty("Source");
                    if (view != null && source != null && source.PropertyType.Name.Contains("Video"))
                    {
                        look.Line(indent, "video: " + source.GetValue(element));
                        break;
                    }
                    if (taps.Count > 0)
                        look.Line(indent++, "tappable:");
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        See(look, child, indent);
                    break;
            }
            if (taps.Count > 0)
                look.Targets.Insert(target, (element is Label l ? l.FormattedText?.ToString() ?? l.Text : look.Since(start), () => taps.ForEach(t => t.SendTapped(view))));
        }

        void Table(Look look, TableView table, int indent)
        {
            look.Tables.Add(table);
            look.Line(indent, "table:" + (string.IsNullOrEmpty(table.Root?.Title) ? "" : " " + table.Root.Title));
            foreach (var section in (IEnumerable<TableSection>)table.Root ?? new TableSection[0])
            {
                int inner = indent + 1;
                if (!string.IsNullOrEmpty(section.Title))
                    look.Line(inner++, "section: " + section.Title);
                foreach (var cell in section)
                {
                    int target = look.Targets.Count;
                    string name = null;
                    switch (cell)
                    {
                        case ImageCell image:
                            look.Line(inner, $"cell: {image.Text}{(string.IsNullOrEmpty(image.Detail) ? "" : " | " + image.Detail)} image: {Source(look, image.ImageSource)}");
                            name = image.Text;
                            break;
                        case TextCell text:
                            look.Line(inner, $"cell: {text.Text}{(string.IsNullOrEmpty(text.Detail) ? "" : " | " + text.Detail)}");
                            name = text.Text;
                            break;
                        case ViewCell viewCell:
                            look.Line(inner, "cell:");
                            int start = look.Text.Length;
                            if (viewCell.View != null)
                            {
                                look.Cells.Add((viewCell.View, table));
                                See(look, viewCell.View, inner + 1);
                            }
                            name = look.Since(start);
                            break;
                        default:
                            look.Line(inner, "cell: " + (name = cell.GetType().Name));
                            break;
                    }
                    look.Targets.Insert(target, (name, () => ((ITableViewController)table).Model.RowSelected(cell)));
                }
            }
        }

        /// <summary>An image's source; other source types are resolved through their GetImageSource(), as a platform image handler does.</summary>
        string Source(Look look, ImageSource source)
        {
            switch (source)
            {
                case null: return "none";
                case FileImageSource file: return "file " + file.File;
                case UriImageSource uri: return "url " + uri.Uri;
                case StreamImageSource stream:
                    return "resource " + (Captured(stream.Stream) ?? "stream");
            }
            if (images.TryGetValue(source, out var known))
                return known;
            var resolve = source.GetType().GetMethod("GetImageSource", Type.EmptyTypes);
            if (resolve == null)
                return source.GetType().Name;
            images.Add(source, "loading");
            look.Started = true;
            Resolve(look, source, resolve);
            return "loading";
        }

        /// <summary>The resource name a stream source's delegate (or the delegate it wraps) captured.</summary>
        static string Captured(Delegate function)
        {
            var fields = function?.Target?.GetType().GetFields().Select(f => f.GetValue(function.Target)).ToList() ?? new List<object>();
            return fields.OfType<string>().FirstOrDefault() ?? fields.OfType<Delegate>().Select(Captured).FirstOrDefault(s => s != null);
        }

        async void Resolve(Look look, ImageSource source, MethodInfo resolve)
        {
            string answer;
            try
            {
                object result = resolve.Invoke(source, null);
                if (result is Task task)
                {
                    await task;
                    result = task.GetType().GetProperty("Result")?.GetValue(task);
                }
                answer = Source(look, result as ImageSource);
            }
            catch (Exception e)
            {
                answer = "error " + (e.InnerException ?? e).Message;
            }
            images.AddOrUpdate(source, answer);
        }

        void Command(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space), argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            var look = See();
            switch (command)
            {
                case "tap":
                    var found = look.Targets.FirstOrDefault(t => string.Equals(t.Text?.Trim(), argument, StringComparison.OrdinalIgnoreCase));
                    if (found.Tap == null)
                        found = look.Targets.FirstOrDefault(t => argument != "" && t.Text != null && t.Text.Contains(argument, StringComparison.OrdinalIgnoreCase));
                    if (found.Tap == null)
                        Phone.Print("nothing to tap: " + argument);
                    else
                        found.Tap();
                    break;
                case "type":
                    var (input, text) = Input(look, argument);
                    // The whole text is assigned in one step, so TextChanged fires once with the
                    // full value rather than once per typed character as with a keyboard.
                    if (input != null)
                        input.Text = text;
                    break;
                case "return":
                    if (Input(look, argument).Input is Entry entry)
                        ((IEntryController)entry).SendCompleted();
                    break;
                case "search":
                    var bar = look.Elements.OfType<SearchBar>().FirstOrDefault();
                    if (bar == null)
                    {
                        Phone.Print("no search bar");
                        break;
                    }
                    bar.Text = argument;
                    ((ISearchBarController)bar).OnSearchButtonPressed();
                    break;
                case "back":
                    // When no page handles back, this only prints a message, whereas on Android
                    // the unhandled press goes on to the activity, which then closes.
                    if (Root == null || !Root.SendBackButtonPressed())
                        Phone.Print("back: nothing to go back to");
                    break;
                case "scroll":
                    Scroll(look.Tables.FirstOrDefault());
                    break;
                case "refresh":
                    var refresh = look.Elements.Select(e => (e.GetType().GetField("RefreshCommandProperty", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) is BindableProperty p ? e.GetValue(p) : null) as ICommand).FirstOrDefault(c => c != null);
                    if (refresh == null)
                        Phone.Print("nothing to refresh");
                    else if (refresh.CanExecute(null))
                        refresh.Execute(null);
                    break;
                case "show":
                case "":
                    break;
                case "sleep":
                case "quit":
                    app.SendSleep();
                    break;
                case "resume":
                    app.SendResume();
                    break;
                default:
                    Phone.Print("unknown command: " + command + " (tap, type, return, search, back, scroll, refresh, sleep, resume, show, quit)");
                    break;
            }
        }

        /// <summary>The entry named by the start of the argument (its placeholder), and the rest of the argument.</summary>
        static (InputView Input, string Text) Input(Look look, string argument)
        {
            var inputs = look.Elements.OfType<InputView>().Where(i => !string.IsNullOrEmpty(i.Placeholder));
            var input = inputs.Where(i => argument.StartsWith(i.Placeholder, StringComparison.OrdinalIgnoreCase) && (argument.Length == i.Placeholder.Length || argument[i.Placeholder.Length] == ' '))
                .OrderByDescending(i => i.Placeholder.Length).FirstOrDefault();
            if (input != null)
                return (input, argument.Substring(input.Placeholder.Length).Trim());
            var word = argument.Split(' ')[0];
            input = inputs.FirstOrDefault(i => word != "" && i.Placeholder.Contains(word, StringComparison.OrdinalIgnoreCase));
            if (input == null)
                Phone.Print("no entry: " + word);
            return (input, argument.Substring(word.Length).Trim());
        }

        /// <summary>What a table renderer does near the end of the list: raises InfiniteScroll.</summary>
        static void Scroll(TableView table)
        {
            if (table == null)
            {
                Phone.Print("no table to scroll");
                return;
            }
            var args = new ScrolledEventArgs(0, table.Height);
            var trigger = table.GetType().GetMethod("TriggerInfiniteScroll", new[] { typeof(object), typeof(ScrolledEventArgs) });
            if (trigger != null)
            {
                trigger.Invoke(table, new object[] { table, args });
                return;
            }
            for (var type = table.GetType(); type != null; type = type.BaseType)
                if (type.GetField("InfiniteScroll", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(table) is Delegate handler)
                {
                    handler.DynamicInvoke(table, args);
                    return;
                }
        }
    }
}
