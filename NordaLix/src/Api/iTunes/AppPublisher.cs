/*
 * Builds a publisher entry whose child item depends on the runtime platform: an AndroidPublisher
 * from the android value on Android, otherwise an iTunesLookup that queries the iTunes value by
 * FIELD_ID with MEDIA_SOFTWARE. Buttons are kept as a label-to-handler dictionary, and the URL
 * overload wraps a handler that opens that URL.
 */
using System;
using System.Collections.Generic;
using NordaLix.Api.Android;
using NordaLix.Xamarin;
using Xamarin.Forms;

namespace NordaLix.Api.iTunes
{
    public class AppPublisher : WrapperItem
    {
        public string iTunes { get; set; }
        public string Android { get; set; }
        public string Privacy { get; set; }
        public string Terms { get; set; }
        /// <summary>
        /// Keyed by button label, so adding the same label twice makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public Dictionary<string, EventHandler> Buttons = new Dictionary<string, EventHandler>();

        public AppPublisher(string title, string itunes, string android) : base()
        {
            if (Device.RuntimePlatform == Device.Android)
                ChildItem = new AndroidPublisher(android);
            else
                ChildItem = new iTunesLookup(itunes, global::NordaLix.Api.iTunes.iTunes.FIELD_ID,
                    global::NordaLix.Api.iTunes.iTunes.MEDIA_SOFTWARE);

            this.iTunes = itunes;
            this.Android = android ;
            Title = title;
            IsSingle = false;
            HandleChildren = NordaLix.OPEN_BROWSER;
        }

        public void AddButton(string text, string url)
        {
            AddButton(text, async (sender, args) =>
                PlatformUtilsInterface.OpenUrl(url)
            );
        }

        public void AddButton(string text, string url, UI.Parent parent)
        {
            AddButton(text, async (sender, args) =>
                {
                });
        }

        public void AddButton(string text, EventHandler callback)
        {
            // Every AddButton overload ends here, so labels must be unique across all of them.
            Buttons.Add(text, callback);
        }

        public void AddLogout()
        {
            // The check happens once, at call time, so a user who signs in later does not get a
            // Logout button.
            if (NordaLix.Auth != null)
                AddButton("Logout", async (sender, args) =>
                {
                    await NordaLix.Logout();
                });
        }
    }
}
