/*
 * Adds no members to Renderer; RetryRenderer, ViewRenderer and ListRenderer derive from it.
 */
using NordaLix.Api;
using Xamarin.Forms;
using NordaLix.UI.Theme;

namespace NordaLix.UI
{
    public abstract class PageRenderer : Renderer
    {
    }
}
