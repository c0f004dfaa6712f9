/*
 * Holds style settings as settable properties with defaults, and LightTheme and DarkTheme preset
 * some of them in their constructors. Five colors keep Color.Transparent in a backing field to
 * mean unset, and their getters then return a fallback. The login colors fall back to the bar
 * colors, the signup colors to black and white, and the entry color to black, or to white on
 * Android. Static int constants provide the coded values for line counts, body content, hyperlink
 * and title case settings.
 */
using System;
using Xamarin.Forms;
using NordaLix.Xamarin;

namespace NordaLix.UI.Theme
{
  public class Design
  {

    public Color TitleColor{get;set;}
    /// <summary>
    /// The sizes come from the platform's named Label sizes when each Design is constructed.
    /// </summary>
    public Font TitleFont { get; set; } = Font.BoldSystemFontOfSize(Device.GetNamedSize(NamedSize.Large, typeof(Label)));
    public TextDecorations TitleDecoration { get; set; }
    public int TitleLines { get; set; } = 2;
    public Color BodyColor { get; set; }
    public Font BodyFont { get; set; } = Font.SystemFontOfSize(Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
    public TextDecorations BodyDecoration { get; set; }
    public int BodyLines { get; set; } = ALLLINES;
    public Color LinkColor{get;set;}=Color.FromHex("#3498db");
    public TextDecorations LinkDecoration { get; set; }
    public Font CellTitleFont { get; set; } = Font.BoldSystemFontOfSize(Device.GetNamedSize(NamedSize.Medium, typeof(Label)));
    public int CellTitleLines { get; set; }=1;
    public Font CellBodyFont { get; set; } = Font.SystemFontOfSize(Device.GetNamedSize(NamedSize.Small, typeof(Label)));
    public int CellBodyLines { get; set; } = 3;
    public float LineHeight { get; set; } = 1;

    public string TitleFontFamily { get; set; }
    public string BodyFontFamily { get; set; }
    public string CellTitleFontFamily { get; set; }
    public Color BarColor { get; set; }
    public Color BarTextColor { get; set; }
    public string BarFontFamily { get; set; }
    public Color NavBackgroundColor { get; set; }
    public Color CellBackgroundColor { get; set; }
    public Color WrapBackgroundColor { get; set; }
    public Color TextBackgroundColor { get; set; }

    public Color ButtonColor { get; set; }
    public Color ButtonTextColor { get; set; }
    /// <summary>
    /// Unset gives Black off Android and White on Android. Setting Transparent explicitly can't be
    /// told apart from leaving it unset.
    /// </summary>
    public Color EntryColor {
      get
      {
        if (entrycolor.Equals(Color.Transparent))
        {
          if (!PlatformUtilsInterface.IsAndroid())
          {
            return Color.Black;
          }
          return Color.White;
        }
        return entrycolor;
      }
      set
      {
        entrycolor=value;
      }
    }
    /// <summary>
    /// For example, in DarkTheme an unset login background resolves to BarColor #292929, and
    /// LoginTextColor resolves to BarTextColor #FFFFFF.
    /// </summary>
    public Color LoginBackgroundColor
    {
      get
      {
        if (loginbackgroundcolor.Equals(Color.Transparent))
        {
          return BarColor;
        }
        return loginbackgroundcolor;
      }
      set
      {
        loginbackgroundcolor=value;
      }
    }
    public Color LoginTextColor
    {
      get
      {
        if (logintextcolor.Equals(Color.Transparent))
        {
          return BarTextColor;
        }
        return logintextcolor;
      }
      set
      {
        logintextcolor=value;
      }
    }
    /// <summary>
    /// Unset gives Black, and SignupTextColor below gives White.
    /// </summary>
    public Color SignupBackgroundColor
    {
      get
      {
        if (signupbackgroundcolor.Equals(Color.Transparent))
        {
          return Color.Black;
        }
        return signupbackgroundcolor;
      }
      set
      {
        signupbackgroundcolor=value;
      }
    }
    public Color SignupTextColor
    {
      get
      {
        if (signuptextcolor.Equals(Color.Transparent))
        {
          return Color.White;
        }
        return signuptextcolor;
      }
      set
      {
        signuptextcolor=value;
      }
    }
    /// <summary>
    /// Transparent is the unset marker the five getters above test for.
    /// </summary>
    protected Color entrycolor = Color.Transparent;
    protected Color loginbackgroundcolor = Color.Transparent;
    protected Color logintextcolor = Color.Transparent;
    protected Color signupbackgroundcolor = Color.Transparent;
    protected Color signuptextcolor = Color.Transparent;

    public Thickness CellMargin { get; set; } = new Thickness(5, 5);
    public Thickness WrapMargin { get; set; } = new Thickness(0, 0);
    public Thickness TextMargin { get; set; } = new Thickness(0, 0);
    public float ImageCorners { get; set; }
    public float WrapCorners { get; set; }
    public float TextCorners { get; set; }
    public SeparatorVisibility SeparatorVisibility { get; set; } = SeparatorVisibility.None;

    public static int ALLLINES = 0;
    public static int FROMDESIGN = -1;

    public static int NONE=0;
    public static int DESCRIPTION=1;
    public static int PARENT=2;
    public static int OWNER = 3;
    public static int OWNERDATE = 4;
    public static int ALL = 4;

    /// <summary>
    /// These hold one of the static codes above; cells default to OWNERDATE and pages to ALL.
    /// </summary>
    public int CellBody { get; set; } = OWNERDATE;
    public int PageBody { get; set; } = ALL;

    public static int NO = 0;
    public static int YES = 1;

    public int Hyperlink { get; set; } = YES;
    public Color TabsColor { get; set; } = Color.Black;
    public Color BodyBackgroundColor { get; set; } = Color.White;
    public static int LOWER=0;
    public static int DEFAULT = 1;
    public static int UPPER = 2;
    public int TitleCase { get; set; } = DEFAULT;

  }

  public class LightTheme : Design
  {
    public LightTheme()
    {
      TitleColor = Color.FromHex("#222222");
      ButtonColor = Color.FromHex("#CCCCCC");
      CellBackgroundColor = Color.White;
    }
  }

  public class DarkTheme : Design
  {
    public DarkTheme()
    {
      BarColor = Color.FromHex("#292929");
      TabsColor = Color.FromHex("#090909");
      NavBackgroundColor = Color.FromHex("#292929");
      // Transparent here leaves the body without its own fill, unlike the white default.
      BodyBackgroundColor = Color.Transparent;
      BarTextColor = Color.FromHex("#FFFFFF");
      TitleColor = Color.FromHex("#FAFAFA");
      BodyColor = Color.FromHex("#EEEEEE");
      ButtonColor = Color.FromHex("#333333");
      ButtonTextColor = Color.FromHex("CCCCCC");
    }
  }

}
