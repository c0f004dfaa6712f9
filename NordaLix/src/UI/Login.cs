/*
 * Builds the login page and the two tappable label types it uses. LoginView creates its controls
 * on the first OnAppearing only, keeps the entries and error label in fields, and on later
 * appearances just clears them. The email Return key, the password Return key and the login button
 * all run one handler, which checks for blank input and then awaits NordaLix.DoLogin. Any failure
 * text or exception message appears in the error label. ClickLabel exposes a tap recognizer that
 * callers subscribe to, and LinkLabel uses it to open its Url.
 */
using NordaLix;
using Xamarin.Forms;
using NordaLix.Utils;
using NordaLix.Xamarin;

namespace NordaLix.UI
{
  public class LoginView : ContentPage
  {
    public Entry Email, Password;
    public Label Error;
    /// <summary>
    /// Guards the one-time build; later appearances take the else branch and reuse the existing
    /// Email, Password and Error controls.
    /// </summary>
    public bool Loaded = false;
    public LoginView()
    {
      BackgroundColor = NordaLix.Design.LoginBackgroundColor;
    }
    protected override async void OnAppearing()
    {
      if (!Loaded)
      {
        Loaded = true;
        BackgroundColor = NordaLix.Design.LoginBackgroundColor;
        // 30 is the horizontal margin of the entries, button and signup link (with 5 vertical) and
        // the side margin of the logo.
        int side = 30;
        Thickness Side = new Thickness(side, 5);
        Email = new Entry { Margin = Side, TextColor = NordaLix.Design.EntryColor, Placeholder = "Email", PlaceholderColor = Color.Gray, Text = "" };
        Password = new Entry { Margin = Side, TextColor = NordaLix.Design.EntryColor, Placeholder = "Password", PlaceholderColor = Color.Gray, Text = "", IsPassword = true };
        Button login = new Button { Margin = Side, TextColor = NordaLix.Design.LoginTextColor, Text = "Login", BorderColor = Color.LightGray, BorderWidth = 1, CornerRadius = 5 };
        ClickLabel signup = new ClickLabel { TextColor = NordaLix.Design.LoginTextColor, Text = "Signup →", HorizontalTextAlignment = TextAlignment.Center, Margin=Side};
        signup.Tap.Tapped += (object s, System.EventArgs e) =>
        {
          NordaLix.ShowSignup();
        };
        LinkLabel terms = new LinkLabel { TextColor = NordaLix.Design.LoginTextColor, Text = "Terms of Service", HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 50, 0, 0), Url=NordaLix.TermsUrl };
        LinkLabel privacy = new LinkLabel { TextColor = NordaLix.Design.LoginTextColor, Text = "Privacy Policy", HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(0, 5), Url=NordaLix.PrivacyUrl };
        Error = new Label { TextColor = Color.DarkRed, Text = "", HorizontalTextAlignment = TextAlignment.Center };
        StackLayout Layout = new StackLayout();
        Layout.Children.Add(new Image { Source = NordaLix.GetImage(NordaLix.Logo), Margin = new Thickness(side, 80, side, 50) });
        Layout.Children.Add(Email);
        Layout.Children.Add(Password);
        Layout.Children.Add(login);
        Layout.Children.Add(signup);
        Layout.Children.Add(Error);
        Layout.Children.Add(terms);
        Layout.Children.Add(privacy);
        // The restore link is added after the privacy link, and only when NordaLix.PurcaseOnly is
        // set.
        if (NordaLix.PurcaseOnly)
        {
          ClickLabel purchase = new ClickLabel { TextColor = NordaLix.Design.LoginTextColor, Text = "Restore Purchase", HorizontalTextAlignment = TextAlignment.Center, Margin = Side };
          purchase.Tap.Tapped += async (object s, System.EventArgs e) =>
          {
            NordaLix.RestoreStart();
          };
          Layout.Children.Add(purchase);
        }
        this.Content = Layout;
        // Clears the previous error first so only the current attempt's message shows. Email is
        // checked before password, so only the first blank field is reported, and both values are
        // trimmed before DoLogin.
        System.EventHandler dologin = async (object sender, System.EventArgs args) =>
          {
            Error.Text = "";
            if (StringUtils.Blank(Email.Text))
            {
              Error.Text = "Please enter email.";
            }
            else if (StringUtils.Blank(Password.Text))
            {
              Error.Text = "Please enter password.";
            }
            else
            {
              try
              {
                Api.User Answer = await NordaLix.DoLogin(Email.Text.Trim(), Password.Text.Trim());
                // A null user from DoLogin means the login failed; a successful login is handled
                // inside NordaLix.DoLogin.
                if (Answer == null)
                {
                  Error.Text = "Could not login.";
                }
              }
              catch (System.Exception ex)
              {
                // An exception from DoLogin is caught here and shown as its message text.
                Error.Text = ex.Message;
                System.Console.WriteLine(ex.StackTrace);
                System.Console.WriteLine(ex.Message);
              }
            }
          };
        // Return in the email field moves focus to an empty password instead of logging in; a
        // password of only spaces also counts as empty here.
        Email.ReturnCommand = new Command(() =>
        {
          if (Password.Text.Trim()=="")
          {
            Password.Focus();
          }
          else
          {
            // Passing null sender and args works because the handler reads neither.
            dologin(null, null);
          }
        });
        Password.ReturnCommand = new Command(() =>
        {
          dologin(null, null);
        });
        login.Clicked += dologin;
      }
      else
      {
        // The controls already exist from the first build, so returning to the page only wipes
        // earlier input and errors.
        Email.Text = "";
        Password.Text = "";
        Error.Text = "";
      }
    }

    

  }
  /// <summary>
  /// A tap passes Url to PlatformUtilsInterface.OpenUrl, and a blank or null Url makes the tap do
  /// nothing.
  /// </summary>
  public class LinkLabel : ClickLabel
  {
    public string Url;
    public LinkLabel()
    {
      Tap.Tapped += (object s, System.EventArgs e) =>
      {
        if (!StringUtils.Blank(Url))
        {
          PlatformUtilsInterface.OpenUrl(Url);
        }
      };
    }
  }

  /// <summary>
  /// Adds its TapGestureRecognizer in the constructor and exposes it as Tap so callers can handle
  /// Tapped directly.
  /// </summary>
  public class ClickLabel : Label
  {
    public TapGestureRecognizer Tap = new TapGestureRecognizer();
    public ClickLabel()
    {
      GestureRecognizers.Add(Tap);
    }
  }

}
