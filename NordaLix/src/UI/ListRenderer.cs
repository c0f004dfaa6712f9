/*
 * Adds no members to PageRenderer; list-style renderers such as TableListRenderer derive from it.
 */
using NordaLix.UI.Theme;
using NordaLix.Api;

namespace NordaLix.UI
{
    public abstract class ListRenderer : PageRenderer
    {
    }
}
