/*
 * Builds a scrollable table of an item's children. Above it sits either a search bar or a header
 * from the item's content renderer, and an optional additional-content section comes first inside
 * the table. Children are rendered into ChildSection by a cell renderer chosen per child and
 * position, and tapping a cell opens its item against Parent. The table fetches more children on
 * infinite scroll, and pull-to-refresh reloads the item through TableRefreshNotifier. ChildSection
 * is created in CreateView, so AddCells, Refresh and InfiniteScroll need CreateView to have run
 * first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using NordaLix.Api;
using NordaLix.UI.Theme;
using NordaLix.Xamarin;

namespace NordaLix.UI
{
    public class TableViewComponent : Component
    {
        public int Count { get; set; }
        public Item Item { get; set; }
        public Parent Parent { get; set; }
        public Page Page { get; set; }
        public TableSection ChildSection { get; set; }
        public EventHandler OnClick { get; set; }
        /// <summary>
        /// Reads through to Item, so Item must be set before CreateView runs.
        /// </summary>
        public bool IsSearch { get { return Item.IsSearch; } }
        /// <summary>
        /// FROMDESIGN means the Design's separator setting is used. Any other value is cast straight to
        /// SeparatorVisibility.
        /// </summary>
        public int ShowSeparators { get; set; } = Design.FROMDESIGN;

        public TableViewComponent(Renderer renderer, Design design) : base(renderer, design)
        {
            // The cast assumes only ItemCells raise this handler; RenderCells attaches it to each
            // cell it creates.
            OnClick = async (sender, e) =>
            {
                ItemCell cell = (ItemCell)sender;
                await NordaLix.Open(cell.Item, Parent, design);
            };
        }

        public override View CreateView()
        {
            try
            {
                StackLayout wrapper = new StackLayout()
                {
                    Orientation = StackOrientation.Vertical,
                    BackgroundColor = Color.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                TableRoot root = new TableRoot();
                bool hasHeader = false;

                if (IsSearch)
                {
                    hasHeader = true;
                    SearchBar search = new SearchBar()
                    {
                        Placeholder = "Search...",
                        VerticalOptions = LayoutOptions.Start,
                        BackgroundColor = Design.BarColor,
                        TextColor = Design.BarTextColor
                    };

                    search.SearchCommand = new Command(async () =>
                    {
                        // With no match the current cells stay; with a match the list is cleared
                        // and rebuilt from Item.Children.
                        bool found = await Item.Search(search.Text);
                        if (found)
                        {
                            Clear();
                            AddCells(Item.Children);
                        }
                    });

                    wrapper.Children.Add(search);
                }
                else
                {
                    ContentRenderer contentRenderer = NordaLix.GetContentRenderer(Item);
                    if (contentRenderer != null)
                    {
                        // Any header is placed in the wrapper above the table, outside it. With a
                        // HeaderRenderer it is null unless StaticHeader is true.
                        View header = contentRenderer.Render(Item, Parent, Page, Design);
                        if (header != null)
                        {
                            hasHeader = true;
                            header.HorizontalOptions = LayoutOptions.Fill;
                            header.VerticalOptions = LayoutOptions.Start;
                            wrapper.Children.Add(header);
                        }

                        // The additional content gets its own single-cell section, added to the
                        // root before ChildSection, so it appears in the table ahead of the
                        // children.
                        View additional = contentRenderer.RenderAdditional(Item, Parent, Page, Design);
                        if (additional != null)
                        {
                            TableSection additionalSection = new TableSection();
                            List<Cell> cells = new List<Cell>()
                            {
                                new ViewCell() { View = additional }
                            };
                            additionalSection.Add(cells);
                            root.Add(additionalSection);
                        }
                    }
                }

                ChildSection = new TableSection();

                // Search items start empty until a search matches. Other items show children only
                // if they are already loaded.
                if (!IsSearch && Item.DataLoaded)
                {
                    AddCells(Item.Children);
                }

                root.Add(ChildSection);

                // With a header present, the table is pushed toward the end of the stack instead
                // of filling it. Pull-to-refresh is off for search items and StaticItem items.
                AdvancedTableView table = new AdvancedTableView()
                {
                    VerticalOptions = hasHeader ? LayoutOptions.EndAndExpand : LayoutOptions.FillAndExpand,
                    SeparatorVisibility = ShowSeparators == Design.FROMDESIGN ? Design.SeparatorVisibility : (SeparatorVisibility)ShowSeparators,
                    HideBlankHeaders = true,
                    PullToRefresh = !IsSearch && !(Item is StaticItem),
                    Intent = TableIntent.Settings,
                    HasUnevenRows = true,
                    Root = root,
                    BackgroundColor = Design.BodyBackgroundColor
                };

                table.InfiniteScroll += InfiniteScroll;
                // This binding context is how a pull-to-refresh reaches Refresh on this component.
                table.MainView.BindingContext = new TableRefreshNotifier { Component = this };

                wrapper.Children.Add(table.MainView);

                return wrapper;
            }
            catch (Exception ex)
            {
                // Any failure while building is logged to the console, and CreateView returns
                // null.
                Console.WriteLine(ex.StackTrace);
                Console.WriteLine(ex.Message);
            }

            return null;
        }

        public List<Cell> RenderCells(List<Item> children)
        {
            List<Cell> cells = new List<Cell>();

            if (children != null)
            {
                foreach (Item child in children)
                {
                    // Count is the running position passed to renderer selection, so it keeps
                    // growing across pages added by infinite scroll until Clear resets it.
                    // Children with no renderer are skipped and do not advance it.
                    Renderer renderer = NordaLix.GetCellRenderer(child, Count);

                    if (renderer != null)
                    {
                        ItemCell cell = new ItemCell(child)
                        {
                            View = renderer.Render(child, Parent, Page, Design)
                        };
                        cells.Add(cell);
                        cell.Tapped += OnClick;
                        Count++;
                    }
                }
            }

            return cells;
        }

        public virtual void Clear()
        {
            Count = 0;
            if (ChildSection != null)
                ChildSection.Clear();
        }

        public virtual async Task<bool> Refresh()
        {
            // Cells and the item's children are cleared before loading, so a failed load leaves an
            // empty list and returns false.
            Clear();
            Item.Clear();

            bool loaded = await NordaLix.Load(Item);
            if (loaded)
            {
                AddCells(Item.Children);
                return true;
            }

            return false;
        }

        public void AddCells(List<Item> children)
        {
            ChildSection.Add(RenderCells(children));
        }

        public async void InfiniteScroll(object sender, ScrolledEventArgs e)
        {
            // More children are fetched only after a load has produced children and cells are
            // showing. Fetch errors are logged and dropped, because nothing awaits this async void
            // handler.
            if (Item.DataLoaded && Item.Children != null && Item.Children.Count > 0 && ChildSection.Count > 0)
            {
                try
                {
                    AddCells(await Item.GetNextChildren());
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// The pull-to-refresh binding source of the table: a pull reloads the list.
        /// </summary>
        public class TableRefreshNotifier : RefreshNotifier
        {
            public TableViewComponent Component { get; set; }

            public override async Task<bool> HandleRefresh()
            {
                return await Component.Refresh();
            }
        }

        public class ItemCell : ViewCell
        {
            public Item Item { get; set; }

            public ItemCell(Item item)
            {
                // Keeps the source item so the tap handler can open it.
                Item = item;
            }
        }
    }
}
