// Stand-in for the tab badge plugin's TabBadge: attached properties holding a tab page's badge text and colour, for the host to show.
using Xamarin.Forms;

namespace Plugin.Badge.Abstractions
{
    public static class TabBadge
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.CreateAttached("BadgeText", typeof(string), typeof(TabBadge), default(string));

        public static readonly BindableProperty BadgeColorProperty =
            BindableProperty.CreateAttached("BadgeColor", typeof(Color), typeof(TabBadge), Color.Default);

        public static string GetBadgeText(BindableObject view) => (string)view.GetValue(BadgeTextProperty);

        public static void SetBadgeText(BindableObject view, string value) => view.SetValue(BadgeTextProperty, value);

        public static Color GetBadgeColor(BindableObject view) => (Color)view.GetValue(BadgeColorProperty);

        public static void SetBadgeColor(BindableObject view, Color value) => view.SetValue(BadgeColorProperty, value);
    }
}
