/*
 * Loads images embedded in this assembly by prefixing a file name with the resource path; GetPixel
 * returns the embedded pixel.png.
 */
using System.Reflection;
using Xamarin.Forms;

namespace NordaLix.Utils
{
    /// <summary>
    /// Images embedded in NordaLix as NordaLix.Images.&lt;name&gt;.
    /// </summary>
    public static class Resources
    {
        public static ImageSource GetPixel()
        {
            return GetImage("pixel.png");
        }

        public static ImageSource GetImage(string name)
        {
            return ImageSource.FromResource("NordaLix.Images." + name, typeof(Resources).GetTypeInfo().Assembly);
        }
    }
}
