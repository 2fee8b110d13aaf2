/*
 * Describes one carousel page as read-only members: its content view, plus title, tab image and
 * color given as strings.
 */
using Xamarin.Forms;

namespace ApprovalCenter
{
   public interface ICarouselViewModel
    {
        ContentView View { get; }
        string Title { get; }
        string TabImageUrl { get; }
        string TabBackgroundColor { get; }
        string TitleColor { get; }
    }
}
