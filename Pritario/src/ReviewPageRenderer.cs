/*
 * Shows review posts with the standard table-list page, returning its own priority so it claims
 * them ahead of the plain table list.
 */
using Xamarin.Forms;
using NordaLix;
using NordaLix.UI;
using NordaLix.Api;
using NordaLix.Api.Wordpress;

// Review page renderer, its just a table list
namespace Pritario {
	public class ReviewPageRenderer : TableListRenderer {

		public ReviewPageRenderer () : base () {
			Priority = 3;
		}

		// Must be a review and we need more priority than the table list
		public override long CanRender (Item item, long index) {
			// Returns -1 for anything that is not a loaded review post, otherwise Priority, which
			// is 3.
			if (!(item is WordpressPost) || !Pritario.IsReview ((WordpressPost)item)) {
				return -1;
			}
			return Priority;
		}
	}
}
