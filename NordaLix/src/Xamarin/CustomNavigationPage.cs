/*
 * A NavigationPage that carries a FontFamily string; the class itself never applies it.
 */
using System;
using Xamarin.Forms;

namespace NordaLix.Xamarin
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage()
        {
        }

        public String FontFamily { get; set; }
    }
}
