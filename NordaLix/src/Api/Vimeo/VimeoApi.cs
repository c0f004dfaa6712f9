using System.Linq;
using System.Threading.Tasks;
using VimeoDotNet;
using VimeoDotNet.Models;

namespace NordaLix.Api.Vimeo
{
    /// <summary>
    /// Vimeo settings and calls. API_URL (the Vimeo API) and AccessToken set up Client. The first use
    /// registers VimeoImageLoader, which resolves the vimeo:// icons of projects and albums.
    /// </summary>
    public static class Vimeo
    {
        public static string VIMEO = "vimeo";
        public static string PROJECTS = "projects";
        public static string ALBUMS = "albums";
        public static string PROJECT = "project";
        public static string ALBUM = "album";
        public static string VIDEO = "video";
        public static string EMBED = "https://player.vimeo.com/video/";

        public static string API_URL = "https://api.vimeo.com";
        public static string AccessToken = "";
        public static int PerPage = 25;
        /// <summary>
        /// The width GetPhotoUrl(pictures) asks for: icons.
        /// </summary>
        public static int IconWidth = 640;

        static Vimeo()
        {
            NordaLix.AddImageLoader(VIMEO, new VimeoImageLoader());
        }

        public static VimeoClient Client
        {
            get { return new VimeoClient(AccessToken) { BaseUrl = API_URL }; }
        }

        public static Task<Paginated<Project>> GetProjectsAsync(UserId user, int page, int perPage)
        {
            return Client.GetAsync<Paginated<Project>>(user.Path + "/projects", VimeoClient.PageQuery(page, perPage));
        }

        public static string GetPhotoUrl(Pictures pictures)
        {
            return GetPhotoUrl(pictures, IconWidth);
        }

        /// <summary>
        /// The link of the smallest size at least width wide, else of the largest; null without
        /// pictures.
        /// </summary>
        public static string GetPhotoUrl(Pictures pictures, int width)
        {
            if (pictures == null || pictures.Sizes == null || pictures.Sizes.Count == 0)
                return null;
            var sizes = pictures.Sizes.OrderBy(s => s.Width).ToList();
            return (sizes.FirstOrDefault(s => s.Width >= width) ?? sizes.Last()).Link;
        }
    }
}
