/*
 * Contract for renderers whose web view can be paused and resumed, as AdvancedWebViewRenderer
 * does.
 */
namespace NordaLix.Xamarin
{
	public interface IPlayPauseWebViewRenderer
	{
		void Pause();
		void Resume();
	}
}
