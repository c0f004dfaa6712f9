/*
 * Builds a Facebook video-plugin embed URL by appending the given address, parameter-encoded, to a
 * fixed player address.
 */
using NordaLix.Utils;

namespace NordaLix.Api.Facebook
{
    public class Facebook
    {

        public Facebook()
        {
        }


        public static string GetVideoEmbedUrl(string url)
        {
            return "https://www.facebook.com/v2.10/plugins/video.php?allowfullscreen=true&mute=0&href=" + NetUtils.EncodeParam(url);
        }
    }
}
