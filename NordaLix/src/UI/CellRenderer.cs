/*
 * Common base type that marks a Renderer as a list cell renderer.
 */
using NordaLix.Api;
using NordaLix.UI.Theme;
using NordaLix.Utils;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NordaLix.UI
{
    public abstract class CellRenderer : Renderer
    {
        protected CellRenderer() : base() { }
    }
}
