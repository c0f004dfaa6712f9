/*
 * Demo view model for pull-to-refresh. Its RefreshCommand clears Items, then after five seconds
 * fills in 100 timestamps and clears IsBusy, which a refresh layout can bind to in order to show
 * progress.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace NordaLix.Xamarin
{
    public class PullToRefreshViewModel : INotifyPropertyChanged
    {
        private bool isBusy;
        private ICommand refreshCommand;

        public ObservableCollection<string> Items { get; set; }

        public PullToRefreshViewModel()
        {
            Items = new ObservableCollection<string>();
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                // Notifies only on a real change, so setting the same value raises no event.
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new Command(async () => await ExecuteRefreshCommand()));
            }
        }

        /// <summary>
        /// Returns right after scheduling the timer, so IsBusy stays true until the callback runs,
        /// and a refresh requested in the meantime is ignored.
        /// </summary>
        async System.Threading.Tasks.Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            Items.Clear();

            Device.StartTimer(TimeSpan.FromSeconds(5), () =>
            {
                // Entries run from now to now plus 99 minutes, each in the full date and time
                // pattern. Returning false makes the timer fire only once.
                for (int i = 0; i < 100; i++)
                    Items.Add((DateTime.Now.AddMinutes(i)).ToString("F"));

                IsBusy = false;
                return false;
            });
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
