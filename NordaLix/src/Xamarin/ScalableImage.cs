/*
 * An empty class with only a parameterless constructor and no members.
 */
namespace NordaLix.Xamarin
{
    public class ScalableImage
    {
        public ScalableImage()
        {
        }
    }
}
