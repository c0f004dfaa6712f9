/*
 * Holds the string keys shared by the WPVS classes: endpoint and post type names, the genre query
 * parameter, and the JSON field names for images and video sources.
 */
namespace NordaLix.Api.Wordpress.WPVS
{
  public class WPVSMain {

    public static string VIDEOS = "wpvsvideos";
    public static string GENRES = "wpvsgenres";
    public static string VIDEOS_TYPE = "rvs_video";
    public static string VIDEOPARAM = "videos";
    public static string IMAGES = "images";
    public static string YOUTUBE = "youtube";
    public static string VIMEO = "vimeo";
    public static string ID = "id";
    public static string URL = "url";
  }
}
