/*
 * Shows a scrollable signup form, and when NordaLix has subscriptions it also lists each plan as a
 * radio button priced from the in-app billing store. Subscribe checks the email and password
 * locally, then asks NordaLix.Auth whether the email is taken. It then either buys the chosen plan
 * and signs up with that purchase, or signs up without one. On success NordaLix.User is set, and
 * Start closes the page before calling NordaLix.Start. Skip buys a plan without creating an
 * account, and each billing call connects, then disconnects in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using NordaLix;
using NordaLix.Utils;
using NordaLix.Api;
using System.Text.RegularExpressions;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System.Collections;

namespace NordaLix.UI
{
  public class SignupView : ContentPage
  {
    /// <summary>
    /// Text shown in a light gray label at the top of the form.
    /// </summary>
    public string Body;
    /// <summary>
    /// Until a radio button is checked this falls back to the first key of NordaLix.Subscriptions,
    /// so Skip and Signup(plan) get a product id even if the user never touched the list. With no
    /// subscriptions it stays null.
    /// </summary>
    public string Plan
    {
      get
      {
        if (plan == null)
        {
          //try default to first plan
          foreach (string key in NordaLix.Subscriptions.Keys)
          {
            // Returns the first key without storing it, so the fallback is worked out again on
            // each read until a button sets plan.
            return key;
          }
        }
        return plan;
      }

      set
      {
        plan = value;
      }   
    }
    protected string plan;

    public Entry Email, Password;
    public Label Error;

    public SignupView()
    {
      BackgroundColor = NordaLix.Design.SignupBackgroundColor;
      Title = "Sign Up";
      ToolbarItems.Add(new ToolbarItem { Text = "Close", Command = new Command(
        async () =>
        {
          Close();
        }) });
    }

    /// <summary>
    /// Email is null until the first OnAppearing builds the fields, and the check prevents clearing
    /// controls that don't exist yet. It relies on Password and Error being built together with
    /// Email.
    /// </summary>
    public void Close()
    {
      if (Email != null)
      {
        Email.Text = "";
        Password.Text = "";
        Error.Text = "";
      }
      NordaLix.CloseModal();
    }

    /// <summary>
    /// Rebuilds the whole layout on every appearance, including a new store connection and price
    /// lookup. Ok stays false while plans load and becomes true only once prices arrive; on any
    /// failure the page is closed and its Content is left unchanged.
    /// </summary>
    protected override async void OnAppearing()
    {
      BackgroundColor = NordaLix.Design.SignupBackgroundColor;
      StackLayout Layout = new StackLayout();
      ScrollView scroll = new ScrollView { Content = Layout, Padding = new Thickness(10) };
      Layout.Children.Add(new Label { TextColor = Color.LightGray, Text = Body });
      bool Ok = true;
      if (NordaLix.HasSubscriptions())
      {
        Ok = false;
        var PlanButtons = new string[NordaLix.Subscriptions.Count];
        string[] products = new string[NordaLix.Subscriptions.Count];
        NordaLix.Subscriptions.Keys.CopyTo(products, 0);
        NordaLix.Subscriptions.Values.CopyTo(PlanButtons, 0);
        try
        {
          bool connected = await CrossInAppBilling.Current.ConnectAsync();
          if (connected)
          {
            IEnumerable<InAppBillingProduct> items= await CrossInAppBilling.Current.GetProductInfoAsync(ItemType.Subscription, products);
            if (items != null)
            {
              int I = 0;
              bool first = true;
              foreach (InAppBillingProduct item in items)
              {
                // The I-th returned product is labeled with the I-th name, e.g. a plan "Monthly"
                // with LocalizedPrice "$4.99" becomes "Monthly ($4.99/month)"; the product id goes
                // into AutomationId.
                PlanButtons[I] = PlanButtons[I] + " (" + item.LocalizedPrice + "/month)";
                var button = new RadioButton { Content = PlanButtons[I], TextColor=Color.White, AutomationId = products[I], IsChecked = first };
                button.CheckedChanged += (object sender, CheckedChangedEventArgs e) =>
                {
                  RadioButton rb = (RadioButton)sender;
                  if (rb.IsChecked)
                  {
                    // The product id is read back from the captured button's AutomationId.
                    Plan = button.AutomationId;
                  }
                };
                Layout.Children.Add(button);
                first = false;
                I++;
              }
              Ok = true;
            }
            else
            {
              NordaLix.DisplayAlert("Error", "Could not Get subscriptions.", "OK");
              Close();
            }
          }
          else
          {
            NordaLix.DisplayAlert("Error", "Could not connect to App Store.", "OK");
            Close();
          }
        }
        catch (Exception ex)
        {
          NordaLix.DisplayAlert("Error", "Could not connect to App Store.", "OK");
          System.Console.WriteLine(ex.StackTrace);
          System.Console.WriteLine(ex.Message);
          Close();
        }
        finally
        {
          // Runs after success, failure or Close alike, so each appearance ends its billing
          // session.
          await CrossInAppBilling.Current.DisconnectAsync();
        }
      }
      
      Email = new Entry { Margin = new Thickness(0, 10, 0, 5), TextColor = NordaLix.Design.EntryColor, Placeholder = "Email", PlaceholderColor = Color.Gray, Text = "" };
      System.Console.WriteLine(NordaLix.Design.EntryColor.ToHex());
      Layout.Children.Add(Email);
      Email.ReturnCommand = new Command(() =>
      {
        // A blank password takes focus first; otherwise Return submits, as on the login page.
        if (Password.Text.Trim() == "")
        {
          Password.Focus();
        }
        else
        {
          Subscribe();
        }
      });
      Password = new Entry { Margin = new Thickness(0, 5, 0, 10), TextColor = NordaLix.Design.EntryColor, Placeholder = "Password", PlaceholderColor = Color.Gray, Text = "", IsPassword = true }; ;
      Password.ReturnCommand = new Command(() =>
      {
        Subscribe();
      });
      Layout.Children.Add(Password);

      // The label reads "Subscribe" when plans exist, otherwise "Sign Up".
      Button b = new Button { Margin = new Thickness(0, 10), TextColor = Color.White, Text = NordaLix.HasSubscriptions()? "Subscribe" : "Sign Up", BorderColor = Color.LightGray, BorderWidth = 1, CornerRadius = 5 };

      b.Clicked += async (object sender, EventArgs args) =>
      {
        Subscribe();
      };
      Layout.Children.Add(b);
      if (NordaLix.PurcaseOnly)
      {
        ClickLabel skip = new ClickLabel { TextColor = NordaLix.Design.LoginTextColor, Text = "Skip registration", HorizontalTextAlignment = TextAlignment.Center};
        skip.Tap.Tapped += (object s, EventArgs e) =>
        {
          Skip(Plan);
        };
        Layout.Children.Add(skip);
      }
      Error = new Label{ TextColor = Color.Maroon, Text = "" };
      Layout.Children.Add(Error);

      if (Ok) //false if check for subscription list fails.
      {
        this.Content = scroll;
      }
    }

    private bool IsValidEmail(string email)
    {
      if (email != null && email.Length > 0)
      {
        try
        {
          var address = new System.Net.Mail.MailAddress(email);
          return address.Address == email;
        }
        catch
        {
        }
      }
      return false;
    }

    /// <summary>
    /// Needs at least 8 characters and no whitespace anywhere, e.g. "password" passes and "pass
    /// word1" fails.
    /// </summary>
    private bool IsValidPassword(string password)
    {
      if (password != null && password.Length >= 8 && !Regex.IsMatch(password, @"(\s)+"))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// The local checks run first, then the existence lookup. A lookup error or an existing email
    /// returns before any purchase is attempted.
    /// </summary>
    public async Task Subscribe()
    {
      Error.Text = "";
      if (!IsValidEmail(Email.Text))
      {
        Error.Text = "Please enter a valid email address.";
      }
      else if (!IsValidPassword(Password.Text))
      {
        Error.Text = "Please enter a password of at least 8 characters.";
      }
      else
      {
        try
        {
          bool exists = await NordaLix.Auth.UserExists(Email.Text);
          if (exists)
          {
            Error.Text = "Email already exists.";
            return;
          }
        }
        catch (Exception ex)
        {
          Error.Text = ex.Message;
          return;
        }
        if (NordaLix.HasSubscriptions())
        {
          // Signup calls Start itself on success.
          await Signup(Plan);
        }
        else
        {
          await Signup();
        }
      }
    }

    /// <summary>
    /// Closes the modal before awaiting NordaLix.Start.
    /// </summary>
    public async Task Start()
    {
      Close();
      
      await NordaLix.Start();
    }

    /// <summary>
    /// Creates an account without a purchase. A null user shows "Could not signup.", an exception
    /// shows its message, and true comes back only after Start finishes.
    /// </summary>
    public async Task<bool> Signup()
    {
      try
      {
        Api.User Answer = await NordaLix.Auth.Signup(Email.Text.Trim(), Password.Text.Trim());
        NordaLix.User = Answer;
        if (NordaLix.User != null)
        {
          await Start();
          return true;
        }
        else
        {
          Error.Text = "Could not signup.";
        }
      }
      catch (Exception ex)
      {
        Error.Text = ex.Message;
        System.Console.WriteLine(ex.StackTrace);
        System.Console.WriteLine(ex.Message);
      }
      return false;
    }

    /// <summary>
    /// Returns null when the store can't connect or the purchase throws, with the reason put in
    /// Error.
    /// </summary>
    public async Task<InAppBillingPurchase> Purchase(string product)
    {
      InAppBillingPurchase purchase=null;
      try
      {
        bool connected = await CrossInAppBilling.Current.ConnectAsync();
        if (connected)
        {
          if (purchase == null)
          {
            purchase = await CrossInAppBilling.Current.PurchaseAsync(product, ItemType.Subscription, "apppayload");
          }
        }
        else
        {
          Error.Text = "Could not connect to app store.";
        }
      }
      catch (Exception ex)
      {
        Error.Text = ex.Message;
        System.Console.WriteLine(ex.StackTrace);
        System.Console.WriteLine(ex.Message);
      }
      finally
      {
        await CrossInAppBilling.Current.DisconnectAsync();
      }
      return purchase;
    }

    /// <summary>
    /// Buys the plan without creating an account and hands the purchase to NordaLix.PurchaseStart.
    /// </summary>
    public async Task<bool> Skip(string product)
    {
      // A null purchase leaves the page open and returns false, with Purchase's message already in
      // Error.
      InAppBillingPurchase purchase = await Purchase(product);
      if (purchase != null)
      {
        await NordaLix.PurchaseStart(purchase);
        Close();
        return true;
      }
      return false;
    }

    /// <summary>
    /// Buys first and then creates the account with that purchase, so no account is requested when
    /// the purchase returns null.
    /// </summary>
    public async Task<bool> Signup(string product)
    {
      InAppBillingPurchase purchase = await Purchase(product);
      if (purchase != null)
      {
        Api.User Answer = await NordaLix.Auth.Signup(Email.Text.Trim(), Password.Text.Trim(), purchase);
        NordaLix.User = Answer;
        if (NordaLix.User != null)
        {
          await Start();
          return true;
        }
        else
        {
          Error.Text = "Could not signup.";
        }
      }
      return false;
    }

  }
}
