using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VimeoDotNet;
using VimeoDotNet.Models;

namespace NordaLix.Api.Vimeo
{
    /// <summary>
    /// One video: its embed player, and the raw video file when NordaLix.RawVideo is on.
    /// </summary>
    public class VimeoVideo : Item
    {
        public VimeoVideo(string id) : base(id, Vimeo.VIMEO, Vimeo.VIDEO)
        {
            EmbedUrl = Vimeo.EMBED + id;
        }

        /// <summary>
        /// Built from a list's video, so it is already loaded.
        /// </summary>
        public VimeoVideo(Video video) : this(video.Id.ToString())
        {
            SetVideo(video);
            DataLoaded = true;
        }

        public override bool HasRaw { get { return NordaLix.RawVideo; } }

        /// <summary>
        /// FileUrl is the first of the video's files, where the API gives them.
        /// </summary>
        public void SetVideo(Video video)
        {
            Raw = video;
            Title = video.Name;
            Body = video.Description;
            Link = video.Link;
            Created = video.CreatedTime;
            Icon = Vimeo.GetPhotoUrl(video.Pictures);
            Image = Vimeo.GetPhotoUrl(video.Pictures, 1280);
            if (video.Files != null && video.Files.Count > 0)
                FileUrl = video.Files[0].Link;
        }

        public override async Task<bool> LoadDataImplementation()
        {
            SetVideo(await Vimeo.Client.GetVideoAsync(Convert.ToInt64(Id)));
            return true;
        }

        /// <summary>
        /// Asks for the video itself when its list gave no files.
        /// </summary>
        public override async Task<bool> LoadOptional()
        {
            if (FileUrl == null)
                SetVideo(await Vimeo.Client.GetVideoAsync(Convert.ToInt64(Id)));
            return true;
        }
    }

    /// <summary>
    /// A list of videos read page by page; a page without a next link is the last.
    /// </summary>
    public abstract class VimeoVideoList : Item
    {
        public bool LastPage;

        public int Page = 1;

        public VimeoVideoList(string id, string suffix) : base(id, Vimeo.VIMEO, suffix)
        {
            IsSingle = false;
        }

        protected abstract Task<Paginated<Video>> GetPage(int page);

        public override async Task<bool> LoadDataImplementation()
        {
            Page = 1;
            Paginated<Video> result = await GetPage(Page);
            Raw = result.Data;
            Children = GetChildren(result);
            return true;
        }

        public override async Task<List<Item>> GetNextChildrenImplementation()
        {
            return LastPage ? new List<Item>() : GetChildren(await GetPage(++Page));
        }

        public List<Item> GetChildren(Paginated<Video> result)
        {
            LastPage = result.Paging == null || result.Paging.Next == null;
            List<Item> children = new List<Item>();
            foreach (var video in result.Data)
            {
                children.Add(new VimeoVideo(video) { Parent = this });
            }
            return children;
        }
    }

    /// <summary>
    /// A project's videos.
    /// </summary>
    public class VimeoProjectVideos : VimeoVideoList
    {
        public VimeoProjectVideos(string id) : base(id, Vimeo.PROJECT)
        {
        }

        protected override Task<Paginated<Video>> GetPage(int page)
        {
            return Vimeo.Client.GetAsync<Paginated<Video>>("/me/projects/" + Id + "/videos", VimeoClient.PageQuery(page, Vimeo.PerPage));
        }
    }

    /// <summary>
    /// An album's videos.
    /// </summary>
    public class VimeoAlbumVideos : VimeoVideoList
    {
        public VimeoAlbumVideos(string id) : base(id, Vimeo.ALBUM)
        {
        }

        protected override Task<Paginated<Video>> GetPage(int page)
        {
            return Vimeo.Client.GetAlbumVideosAsync(UserId.Me, Convert.ToInt64(Id), page, Vimeo.PerPage);
        }
    }
}
