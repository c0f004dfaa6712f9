/*
 * Supplies the IsBusy and RefreshCommand pair that AdvancedTableView binds its pull-to-refresh
 * layout to. Subclasses put their work in HandleRefresh, and the command keeps IsBusy true while
 * that work runs.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

namespace NordaLix.Xamarin
{
    public class RefreshNotifier : INotifyPropertyChanged
    {
        private bool isBusy;
        private ICommand refreshCommand;

        public RefreshNotifier()
        {
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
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
        /// A refresh requested while one is running is ignored. An exception from HandleRefresh is
        /// swallowed after a 10 ms wait, so IsBusy returns to false on both success and failure.
        /// </summary>
        async Task ExecuteRefreshCommand()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                await HandleRefresh();
            }
            catch (Exception)
            {
                await Task.Delay(10);
            }

            IsBusy = false;
        }

        /// <summary>
        /// The default work just waits one second and reports true.
        /// </summary>
        public virtual async Task<bool> HandleRefresh()
        {
            await Task.Delay(1000);
            return true;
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
