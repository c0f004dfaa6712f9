/*
 * Base for platform helpers. It provides a lazily created PlatformUtils singleton and virtual
 * operations that throw NotSupportedException until a platform subclass overrides them. Static
 * helpers pick values from Device.RuntimePlatform and Device.Idiom. DialNumber normalizes its
 * input and then delegates to DialNumberImp, and GetLibraryFolder builds on GetDocumentsFolder, so
 * both work only once a subclass supplies those overrides.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Text.RegularExpressions;


using Xamarin.Forms;

namespace NordaLix.Xamarin
{
	public class PlatformUtilsInterface
	{
		/// <summary>
		/// Created on first read of Instance; because it is public, it can also be replaced
		/// directly.
		/// </summary>
		static public PlatformUtils instance;

		public PlatformUtilsInterface()
		{
		}

		static public PlatformUtils Instance
		{
			get
			{
				if (instance == null)
					instance = new PlatformUtils();
				return instance;
			}
		}

		public virtual void Init() {
			throw new NotSupportedException();
		}

		public virtual void GlobalStyles(Dictionary<String, Object> styles)
		{
			foreach (var style in styles) {
				
			}
		}

		public static String TEL = "tel:";

		public virtual bool DialNumber(String number)
		{
			// The number is lower-cased first, so a "TEL:" prefix is stripped too; then spaces become
			// dashes and only digits and dashes stay. Example: "TEL:(555) 123" becomes "555-123".
			number = number.ToLower();
			number = number.StartsWith(TEL) ? number.Substring(TEL.Length) : number;
			number = Regex.Replace(number.Trim().Replace(' ', '-'), "[^0-9-]", "");

			// The base DialNumberImp throws, so dialing needs a subclass override; a null number
			// already throws at ToLower.
			return DialNumberImp(number);
		}

		protected virtual bool DialNumberImp(String number)
		{
			throw new NotSupportedException();
		}

		public virtual async Task<Stream> OpenFile(String filename)
		{
			throw new NotSupportedException();
		}

		public virtual String GetDocumentsFolder()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Creates the Library folder under the documents folder on first use, so later calls just
		/// return the path.
		/// </summary>
		public virtual String GetLibraryFolder()
		{
			var path = Path.Combine(GetDocumentsFolder(), "Library");

			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}

			return path;
		}

		public virtual void StatusBarColor(Color color, bool light)
		{
		}

		public virtual String GetFont(String file)
		{
			return GetFont(file, Path.GetFileNameWithoutExtension(file));
		}

		public virtual String GetFont(String file, String name)
		{
			return GetFont(file, name, "/Assets");
		}

		/// <summary>
		/// Builds the font family string each platform expects. Example: GetFont("Title.ttf") uses
		/// the name Title, giving Title.ttf#Title on Android, /Assets/Title.ttf#Title on UWP, and
		/// Title on iOS and any other platform.
		/// </summary>
		public virtual String GetFont(String file, String name, String path)
		{
			if (Device.RuntimePlatform == "iOS")
				return name;

			if (Device.RuntimePlatform == "Android")
				return file + "#" + name;

			if (Device.RuntimePlatform == "UWP")
				return path + "/" + file + "#" + name;

			return name;
		}

		/// <summary>
		/// Shorter overloads fill the missing values from later ones: OnPlatform(1, 2) becomes (1,
		/// 2, 2, 2, 2), so Android gets 1 and every other platform gets 2.
		/// </summary>
		public static double OnPlatform(double android, double other) {
			return OnPlatform(android, other, other);
		}

		public static double OnPlatform(double android, double windows, double apple) {
			return OnPlatform(android, windows, apple, apple);
		}

		public static double OnPlatform(double android, double windows, double mac, double ios)
		{
			return (double)OnPlatform(android, windows, mac, ios, ios);
		}

		public static int OnPlatform(int android, int other)
		{
			return OnPlatform(android, other, other);
		}

		public static int OnPlatform(int android, int windows, int apple)
		{
			return OnPlatform(android, windows, apple, apple);
		}

		public static int OnPlatform(int android, int windows, int mac, int ios)
		{
			return (int)OnPlatform(android, windows, mac, ios, ios);
		}

		public static String OnPlatform(String android, String other)
		{
			return OnPlatform(android, other, other);
		}

		public static String OnPlatform(String android, String windows, String apple)
		{
			return OnPlatform(android, windows, apple, apple);
		}

		public static String OnPlatform(String android, String windows, String mac, String ios)
		{
			return (String)OnPlatform(android, windows, mac, ios, ios);
		}

		/// <summary>
		/// Checks Android, UWP, macOS and iOS in that order and falls back to other. The typed
		/// overloads pass ios as other, so an unknown platform gets the iOS value.
		/// </summary>
		public static Object OnPlatform(Object android, Object windows, Object mac, Object ios, Object other)
		{
			if (IsAndroid())
			{
				return android;
			}
			else if (IsWindows())
			{
				return windows;
			}
			else if (IsMac())
			{
				return mac;
			}
			else if (IsiOS())
			{
				return ios;
			}
			return other;
		}

		/// <summary>
		/// An invalid or null link only prints the exception's stack trace; nothing is thrown to
		/// the caller.
		/// </summary>
		public static void OpenUrl(String link)
		{
			try
			{
				Device.OpenUri(new Uri(link));
			}
			catch (Exception e)
			{
				Console.WriteLine(e.StackTrace);
				return;
			}
		}

		public static bool IsAndroid()
		{
			return Device.RuntimePlatform == "Android";
		}

		public static bool IsWindows()
		{
			return Device.RuntimePlatform == "UWP";
		}

		public static bool IsMac()
		{
			return Device.RuntimePlatform == "macOS";
		}

		public static bool IsiOS()
		{
			return Device.RuntimePlatform == "iOS";
		}

		public static bool IsApple()
		{
			return IsMac() || IsiOS();
		}

		public static bool IsTablet()
		{
			return Device.Idiom == TargetIdiom.Tablet;
		}

		public static bool IsDesktop()
		{
			return Device.Idiom == TargetIdiom.Desktop;
		}

		public static bool IsTV()
		{
			return Device.Idiom == TargetIdiom.TV;
		}

		public static bool IsLarge()
		{
			return IsTablet() || IsDesktop() || IsTV();
		}

		/// <summary>
		/// True for phones and tablets only, so desktop, TV and watch idioms give false.
		/// </summary>
		public static bool IsDevice()
		{
			return IsPhone() || IsTablet();
		}

		public static bool IsSmall()
		{
			return IsWatch() || IsPhone();
		}

		public static bool IsPhone()
		{
			return Device.Idiom == TargetIdiom.Phone;
		}

		public static bool IsWatch()
		{
			return Device.Idiom == TargetIdiom.Watch;
		}

	}
}
