/*
 * WordPress post that represents a WPVS video. SetJson fills the base fields and uses the
 * thumbnail for both icon and image. It resolves an embed URL from the post's youtube or vimeo
 * data and makes the post's first genre its owner, as a WPVSVideoList.
 */
using Newtonsoft.Json.Linq;
using NordaLix.Api.YouTube;
using NordaLix.Utils;
using NordaLix.Api.Vimeo;

namespace NordaLix.Api.Wordpress.WPVS
{
  public class WPVSVideo : WordpressPost
  {

    public WPVSVideo(Wordpress site, string postid) : base(site, postid)
    {
      Init();
    }

    public WPVSVideo(Wordpress site, JObject post) : base(site, post)
    {
      Init();
    }

    /// <summary>
    /// Runs after each base constructor, so the suffix always ends up as the videos endpoint name.
    /// </summary>
    public void Init()
    {
      Suffix = WPVSMain.VIDEOS;
    }

    /// <summary>
    /// YouTube is checked first, so a post with both sources embeds YouTube. The result is null
    /// when neither source has a non-blank url or id.
    /// </summary>
    public string GetVideo(JObject post)
    {
      JObject youtube = JsonUtils.GetObject(post, WPVSMain.YOUTUBE);
      if (youtube != null)
      {
        string url = JsonUtils.GetString(youtube, WPVSMain.URL);
        if (!StringUtils.Blank(url))
        {
          string id = YouTube.YouTube.GetId(JsonUtils.GetString(youtube, WPVSMain.URL));
          return YouTube.YouTube.GetVideoEmbed(id);
        }
      }

      JObject vimeo = JsonUtils.GetObject(post, WPVSMain.VIMEO);
      if (vimeo != null)
      {
        string id = JsonUtils.GetString(vimeo, WPVSMain.ID);
        if (!StringUtils.Blank(id))
        {
          // The Vimeo embed URL is the EMBED prefix followed directly by the video id.
          return Vimeo.Vimeo.EMBED + id;
        }
      }
      return null;
    }

    public override void SetJson(JObject post)
    {
      base.SetJson(post);

      Icon = GetImage(post, Wordpress.THUMBNAIL);
      Image = GetImage(post, Wordpress.THUMBNAIL);

      EmbedUrl = GetVideo(post);

      JObject termdetails = JsonUtils.GetObject(post, Wordpress.TERMDETAILS);
      if (termdetails != null)
      {
        JArray genres = JsonUtils.GetArray(termdetails, WPVSMain.GENRES);
        if (genres != null && genres.Count > 0)
        {
          // Only the first genre is used, and it must be a JSON object.
          JObject genre = (JObject)genres[0];
          string id = JsonUtils.GetString(genre, Wordpress.TERMID);
          // The owner's genre filter is added only when this term id parses as an integer, per the
          // WPVSVideoList constructor.
          Owner = new WPVSVideoList(Site, id)
          {
            Title = JsonUtils.GetString(genre, Wordpress.NAME)
          };
        }
      }
    }
  }
}
