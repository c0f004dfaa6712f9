/*
 * Builds a UriImageSource from the URL string that NordaLix.LoadImage returns for ApiUrl. The
 * image is cached for NordaLix.ImageCache days, and a value of 0 or less disables caching.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace NordaLix.Xamarin
{
    public class ApiImageSource : ImageSource
    {
        public String ApiUrl { get; set; }

        public async Task<ImageSource> GetImageSource()
        {
			
			var source = new UriImageSource
			{
				Uri = new Uri(await NordaLix.LoadImage(ApiUrl)),
				CachingEnabled = NordaLix.ImageCache > 0,
				CacheValidity = new TimeSpan(NordaLix.ImageCache,0,0,0)
			};
			return source;
           
        }
    }
}
