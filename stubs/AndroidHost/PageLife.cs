// Part of AndroidHost, which stands in for the Android device and OS (none exists here): what the
// Forms platform's page renderers do for a page's life. The page that comes on the screen gets
// Appearing and the one that leaves it Disappearing: when the app's MainPage is set or replaced,
// and when a NavigationPage pushes or pops. As on Android, the page under a popped one appears
// while the popped page is still on the navigation stack (Forms removes it after the renderer).
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace AndroidHost
{
    static class PageLife
    {
        static readonly ConditionalWeakTable<NavigationPage, object> Followed = new ConditionalWeakTable<NavigationPage, object>();
        static Page _shown;

        public static void Follow(Application app)
        {
            app.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    Show(app.MainPage);
                }
            };
            Show(app.MainPage);
        }

        static void Show(Page page)
        {
            while (page is NavigationPage navigation)
            {
                Follow(navigation);
                page = navigation.CurrentPage;
            }
            if (page == _shown)
            {
                return;
            }
            _shown?.SendDisappearing();
            _shown = page;
            page?.SendAppearing();
        }

        static void Follow(NavigationPage navigation)
        {
            if (Followed.TryGetValue(navigation, out _))
            {
                return;
            }
            Followed.Add(navigation, null);
            var controller = (INavigationPageController)navigation;
            controller.PushRequested += (sender, e) => Show(e.Page);
            controller.PopRequested += (sender, e) =>
            {
                var pages = controller.Pages.ToList();
                int index = pages.IndexOf(e.Page);
                if (index > 0)
                {
                    Show(pages[index - 1]);
                }
            };
            controller.PopToRootRequested += (sender, e) => Show(controller.Pages.First());
        }
    }
}
