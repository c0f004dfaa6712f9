/*
 * A TableView that tracks its scroll position, can sum its cells' heights, and can be wrapped in a
 * PullToRefreshLayout. Scroll updates arrive through SetScrolledPosition and
 * TriggerInfiniteScroll, which raise the Scrolled and InfiniteScroll events. When PullToRefresh is
 * on, MainView returns the wrapping layout, whose refresh state is bound to IsBusy and
 * RefreshCommand.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Refractored.XamForms.PullToRefresh;
using Xamarin.Forms;

namespace NordaLix.Xamarin
{
    public class AdvancedTableView : TableView
    {

        public SeparatorVisibility SeparatorVisibility { get; set; } = SeparatorVisibility.Default;

		public bool HideBlankHeaders {
			get;
			set;
		}

        public event EventHandler<ScrolledEventArgs> Scrolled;
        public event EventHandler<ScrolledEventArgs> InfiniteScroll;
		public double ScrollX { get; set; }
		public double ScrollY { get; set; }

		/// <summary>
		/// Raises Scrolled only when the position actually changes; a repeat of the stored x and y
		/// is ignored.
		/// </summary>
		public void SetScrolledPosition(double x, double y)
		{
            if (ScrollX == x && ScrollY == y)
                return;

			ScrollX = x;
			ScrollY = y;

            Scrolled?.Invoke(this, new ScrolledEventArgs(x, y));
		}

		public double ContentHeight
		{

			get
			{

				double height = 0;

				// ViewCells are measured by their view's height and other cells by Cell.Height; a
				// null Root gives 0.
				if (Root != null)
					foreach (var section in Root)
					{
						foreach (var cell in section)
						{

							if (cell is ViewCell && ((ViewCell)cell).View != null)
								height += ((ViewCell)cell).View.Height;
							else
								height += cell.Height;
						}
					}

				return height;
			}

		}

        /// <summary>
        /// Has an event-handler signature so it can be attached to another event source; it
        /// re-raises the same arguments with this table as sender.
        /// </summary>
        public void TriggerInfiniteScroll(object sender, ScrolledEventArgs e) {
            InfiniteScroll?.Invoke(this, e);
        }

        public double InfiniteThresholdItems { get; set; } = 3;

        public Command RefreshCommand{ set {} }

        protected Refractored.XamForms.PullToRefresh.PullToRefreshLayout RefreshLayout;
        /// <summary>
        /// Add MainView rather than the table to the page, because with pull-to-refresh on, the
        /// table becomes the content of RefreshLayout.
        /// </summary>
        public View MainView{
                get{
                    if(pulltorefresh)
                        return RefreshLayout;
                    return this;
                }
            }


        protected bool pulltorefresh;
        public bool PullToRefresh
        {
            get { return pulltorefresh; }
            set
            {
                pulltorefresh = value;
                // The layout is created once and copies the table's layout options as they are at
                // this moment. Its bindings look up IsBusy and RefreshCommand on the binding
                // context, as RefreshNotifier exposes them. Turning the flag off drops the layout.
                if (value && RefreshLayout == null)
                {
                    RefreshLayout = new PullToRefreshLayout
                    {
                        VerticalOptions = this.VerticalOptions,
                        HorizontalOptions = this.HorizontalOptions,
                        Content = this,
                        BackgroundColor = Color.Transparent
                    };

                    RefreshLayout.SetBinding<RefreshNotifier>(PullToRefreshLayout.IsRefreshingProperty, vm => vm.IsBusy, BindingMode.OneWay);
                    RefreshLayout.SetBinding<RefreshNotifier>(PullToRefreshLayout.RefreshCommandProperty, vm => vm.RefreshCommand);
                }
                else if (!value)
                {
                    RefreshLayout = null;
                }
            }
        }
    }
}
