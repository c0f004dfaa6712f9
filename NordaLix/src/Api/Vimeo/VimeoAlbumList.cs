using System;
using System.Net.Http;
using System.Threading.Tasks;
using VimeoDotNet;
using VimeoDotNet.Models;
using VimeoDotNet.Parameters;
using System.Collections.Generic;
using NordaLix.Utils;
using Xamarin.Forms;
using VimeoDotNet.Enums;
using static VimeoDotNet.Models.Album;

namespace NordaLix.Api.Vimeo
{
    /// <summary>
    ///  Represents an Vimeo album video list.
    /// </summary>
    public class VimeoAlbumList : Item
    {
        /// <summary>
        /// Set once a page brings back no children. Later calls then return an empty list without a
        /// request.
        /// </summary>
        public bool LastPage;


        public VimeoAlbumList() : this((string)null)
        {
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public VimeoAlbumList(List<VimeoDotNet.Models.Album> albums) : this((string)null)
        {
            init();
            SetAlbums(albums);
        }

        /// <summary>
        /// Last page number fetched. Page 1 comes from LoadDataImplementation, so paging continues
        /// at 2.
        /// </summary>
        public int Page = 1;

        /// <summary>
        /// Class constructor
        /// </summary>
        public VimeoAlbumList(string id) : base(id, Vimeo.VIMEO, Vimeo.ALBUMS)
        {
            init();
        }

        protected void init()
        {
            IsSingle = false;
        }

        /// <summary>
        /// Used to dynamically load child items
        /// </summary>
        /// <returns>
        /// Returns items that have been dynamically added</returns>
        public async override Task<List<Item>> GetNextChildrenImplementation()
        {
            if (!LastPage)
            {
                try
                {
                    // The page after Page is fetched, and Page advances only once it has arrived, so
                    // a failed request is asked for again.
                    List<VimeoDotNet.Models.Album> page = await GetPage(Page + 1);
                    Page++;
                    var children = GetChildren(page);
                    // A page on which Add rejects every album also ends paging.
                    LastPage = children.Count == 0;
                    return children;
                }
                catch (Exception e)
                {
                }
            }
            return new List<Item>();
        }


        /// <summary>
        /// Used to lazy load raw data
        /// </summary>
        /// <returns>
        /// True or False
        /// </returns>
        public async override Task<bool> LoadDataImplementation()
        {
            LastPage = false;
            Page = 1;
            SetAlbums(await GetPage(1));
            return true;
        }


        /// <summary>
        /// Gets a page of albums
        /// </summary>
        /// <returns> Returns a Task containing the albums
        /// </returns>
        public async Task<List<VimeoDotNet.Models.Album>> GetPage(int page)
        {
            return await GetAlbums(page);
        }

        /// <summary>
        /// Gets the albums of the user
        /// </summary>
        /// <returns>
        /// Returns a Task containing the albums
        /// </returns>
        public async Task<List<VimeoDotNet.Models.Album>> GetAlbums(int page)
        {
            // A fixed alphabetical, ascending sort keeps page boundaries stable from one request
            // to the next.
            var request = new GetAlbumsParameters
            {
                Page = page,
                PerPage = Vimeo.PerPage,
                Sort = GetAlbumsSortOption.Alphabetical,
                Direction = GetAlbumsSortDirectionOption.Asc
            };
            // A null Id lists the current user's albums. Otherwise Id must parse as a long, or
            // Convert throws.
            Paginated<VimeoDotNet.Models.Album> result = await Vimeo.Client.GetAlbumsAsync(Id == null ? UserId.Me : (UserId)Convert.ToInt64(Id), request);
            return result.Data;
        }

        /// <summary>
        /// Null input gives an empty list. Albums carry their own pictures, so icon and image are
        /// taken from them directly, with 1280 passed for the image.
        /// </summary>
        public virtual List<Item> GetChildren(List<VimeoDotNet.Models.Album> albums)
        {
            List<Item> children = new List<Item>();
            if (albums != null)
            {
                foreach (var album in albums)
                {
                    if (Add(album))
                    {
                        var albumVideos = new VimeoAlbumVideos(album.GetAlbumId().ToString() ?? "");
                        albumVideos.Title = album.Name;
                        albumVideos.Body = album.Description;
                        albumVideos.Parent = this;
                        albumVideos.Icon = Vimeo.GetPhotoUrl(album.Pictures);
                        albumVideos.Image = Vimeo.GetPhotoUrl(album.Pictures, 1280);
                        children.Add(albumVideos);
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Filter hook for subclasses. The default keeps every album.
        /// </summary>
        public virtual bool Add(VimeoDotNet.Models.Album album)
        {
            return true;
        }

        public virtual void SetAlbums(List<VimeoDotNet.Models.Album> albums)
        {
            Raw = albums;
            Children = GetChildren(albums);
        }
    }
}
