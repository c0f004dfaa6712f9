using System.Threading.Tasks;

namespace NordaLix.Api
{
    /// <summary>
    /// Turns an image URL of its own scheme (such as vimeo://) into an ordinary image URL.
    /// </summary>
    public abstract class ApiImageLoader
    {
        public abstract Task<string> LoadImage(string url);
    }
}
