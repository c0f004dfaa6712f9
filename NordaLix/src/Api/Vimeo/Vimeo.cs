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
    ///  Represents an Vimeo project  video list.
    /// </summary>
    public class VimeoProjectList : Item
    {
        /// <summary>
        /// Set once a page brings back no children. After that, no further pages are requested.
        /// </summary>
        public bool LastPage;


        public VimeoProjectList() : this((string)null)
        {
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        public VimeoProjectList(List<Project> projects) : this((string)null)
        {
            init();
            SetProjects(projects);
        }

        /// <summary>
        /// Last page number fetched. LoadDataImplementation loads page 1 directly, so the first
        /// request for more children asks for page 2.
        /// </summary>
        public int Page = 1;

        /// <summary>
        /// Class constructor
        /// </summary>
        public VimeoProjectList(string id) : base(id, Vimeo.VIMEO, Vimeo.PROJECTS)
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
                // The page after Page is fetched, and Page advances only once it has arrived, so a
                // failed request is asked for again.
                List<Project> page = await GetPage(Page + 1);
                Page++;
                var children = GetChildren(page);
                // The end is detected only by an empty result. A page whose projects are all
                // rejected by Add also counts as the end.
                LastPage = children.Count == 0;
                return children;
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
            SetProjects(await GetPage(1));
            return true;
        }


        /// <summary>
        /// Gets a page of projects
        /// </summary>
        /// <returns> Returns a Task containing the projects
        /// </returns>
        public async Task<List<Project>> GetPage(int page)
        {
            return await GetProjects(page);
        }

        /// <summary>
        /// Gets the projects of the user
        /// </summary>
        /// <returns>
        /// Returns a Task containing the projects
        /// </returns>
        public async Task<List<Project>> GetProjects(int page)
        {
            // A null Id lists the current user's projects. Otherwise Id must be a decimal number
            // that fits in a long, or Convert throws.
            Paginated<Project> result = await Vimeo.GetProjectsAsync(Id == null  ? UserId.Me : (UserId)Convert.ToInt64(Id), page, Vimeo.PerPage);
            return result.Data;
        }

        /// <summary>
        /// Null input gives an empty list. Each accepted project becomes a VimeoProjectVideos whose
        /// icon and image are a scheme URL carrying the project id, which VimeoImageLoader resolves
        /// later.
        /// </summary>
        public virtual  List<Item> GetChildren(List<Project> projects)
        {
            List<Item> children = new List<Item>();
            if (projects != null)
            {
                foreach (var project in projects)
                {
                    if (Add(project))
                    {
                        var projectVideos = new VimeoProjectVideos(project.GetProjectId().ToString() ?? "");
                        projectVideos.Title = project.Name;
                        projectVideos.Parent = this;
                        projectVideos.Icon = Vimeo.VIMEO + "://" + Vimeo.PROJECT + "?id=" + projectVideos.Id;
                        projectVideos.Image = projectVideos.Icon;
                        children.Add(projectVideos);
                    }
                }
            }
            return children;
        }

        /// <summary>
        /// Filter hook for subclasses. The default keeps every project.
        /// </summary>
        public virtual bool Add(Project project)
        {
            return true;
        }

        public virtual void SetProjects(List<Project> projects)
        {
            // Raw holds the whole list, while Children holds only the accepted projects.
            Raw = projects;
            Children = GetChildren(projects);
        }
    }

    /// <summary>
    /// Turns the scheme URLs built by the project and album lists into the icon of their first
    /// video. Returns an empty string when there are no videos or the URL matches neither kind.
    /// </summary>
    public class VimeoImageLoader : ApiImageLoader
    {
        public async override Task<string> LoadImage(string url)
        {
            var urlparams = NetUtils.DecodeParams(url);
            // The project test runs first, so a URL containing both markers is treated as a
            // project.
            if (url.Contains(Vimeo.PROJECT))
            {
                VimeoProjectVideos project = new VimeoProjectVideos(urlparams["id"]);
                // Every call loads the videos again; nothing here caches the result.
                await project.LoadData();
                var children = project.Children;
                return (children != null) && children.Count > 0 ? children[0].Icon : "";
            }
            else if (url.Contains(Vimeo.ALBUM))
            {
                VimeoAlbumVideos project = new VimeoAlbumVideos(urlparams["id"]);
                await project.LoadData();
                var children = project.Children;
                return (children != null) && children.Count > 0 ? children[0].Icon : "";
            }
            return "";
        }
    }
}
