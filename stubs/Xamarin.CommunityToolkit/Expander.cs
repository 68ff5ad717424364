// Stand-in for Xamarin.CommunityToolkit's Expander: a ContentView showing a Header and, while IsExpanded, its Content; tapping the header toggles it.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public enum ExpandDirection
    {
        Down = 0,
        Up = 1,
        Left = 2,
        Right = 3
    }

    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), propertyChanged: OnHeaderChanged);

        public static readonly BindableProperty IsExpandedProperty =
            BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay);

        public static readonly BindableProperty DirectionProperty =
            BindableProperty.Create(nameof(Direction), typeof(ExpandDirection), typeof(Expander), ExpandDirection.Down,
                                    propertyChanged: (bindable, oldValue, newValue) => ((Expander)bindable).Arrange());

        readonly TapGestureRecognizer _headerTap = new TapGestureRecognizer();

        public Expander()
        {
            // A tap only flips IsExpanded here. The toolkit's Expander also raises its Tapped
            // event and runs its Command, and this stub has neither.
            _headerTap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
            Arrange();
        }

        public View Header
        {
            get => (View)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public ExpandDirection Direction
        {
            get => (ExpandDirection)GetValue(DirectionProperty);
            set => SetValue(DirectionProperty, value);
        }

        /// <summary>The content opens on the side the direction names: below, above, left or right of the header.</summary>
        void Arrange()
        {
            var direction = Direction;
            var contentFirst = direction == ExpandDirection.Up || direction == ExpandDirection.Left;
            var horizontal = direction == ExpandDirection.Left || direction == ExpandDirection.Right;
            ControlTemplate = new ControlTemplate(() =>
            {
                var header = new ContentView();
                header.SetBinding(ContentProperty, new Binding(nameof(Header), source: RelativeBindingSource.TemplatedParent));
                var body = new ContentPresenter();
                // The content appears or disappears at once through IsVisible in this stub,
                // whereas the toolkit's Expander animates the change in size.
                body.SetBinding(IsVisibleProperty, new Binding(nameof(IsExpanded), source: RelativeBindingSource.TemplatedParent));
                return new StackLayout
                {
                    Spacing = 0,
                    Orientation = horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical,
                    Children = { contentFirst ? (View)body : header, contentFirst ? (View)header : body }
                };
            });
        }

        static void OnHeaderChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var expander = (Expander)bindable;
            (oldValue as View)?.GestureRecognizers.Remove(expander._headerTap);
            (newValue as View)?.GestureRecognizers.Add(expander._headerTap);
        }
    }
}
