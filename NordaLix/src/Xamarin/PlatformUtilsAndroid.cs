using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Xamarin.Forms;

namespace NordaLix.Xamarin
{
	/// <summary>
	/// NordaLix's Android platform code. Activity is the app's activity, whose window the status bar
	/// follows; the Android host hands it in.
	/// </summary>
	public class PlatformUtilsAndroid : PlatformUtilsInterface
	{
		public static Activity Activity { get; set; }

		public override void Init()
		{
			DependencyService.Register<IStatusBar, StatusBarAndroid>();
		}

		protected override bool DialNumberImp(String number)
		{
			Device.OpenUri(new Uri(TEL + number));
			return true;
		}

		/// <summary>
		/// A relative name is read from the documents folder.
		/// </summary>
		public override Task<Stream> OpenFile(String filename)
		{
			return Task.FromResult<Stream>(File.OpenRead(Path.Combine(GetDocumentsFolder(), filename)));
		}

		public override String GetDocumentsFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		}
	}

	/// <summary>
	/// Hides the status bar by making the activity's window full screen.
	/// </summary>
	public class StatusBarAndroid : IStatusBar
	{
		public void HideStatusBar()
		{
			PlatformUtilsAndroid.Activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
		}

		public void ShowStatusBar()
		{
			PlatformUtilsAndroid.Activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
		}
	}
}
