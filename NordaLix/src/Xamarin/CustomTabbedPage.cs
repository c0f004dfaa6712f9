/*
 * A TabbedPage subtype that adds no behavior of its own.
 */
using Xamarin.Forms;

namespace NordaLix.Xamarin
{
    public class CustomTabbedPage : TabbedPage
    {
        public CustomTabbedPage()
        {
        }
    }
}
