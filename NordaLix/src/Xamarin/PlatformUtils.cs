/*
 * Inherits everything from PlatformUtilsAndroid and adds only an empty constructor.
 */
using Newtonsoft.Json;

using Xamarin.Forms;

namespace NordaLix.Xamarin
{
	public class PlatformUtils : PlatformUtilsAndroid
	{
        public PlatformUtils()
		{
        }
    }
}
