// Stand-in for the Syncfusion rich text editor's toolbar container: border lines around a grid with the scrolling toolbar between its scroll buttons, and a sub toolbar below.
using Xamarin.Forms;

namespace Syncfusion.XForms.RichTextEditor
{
    internal class ToolbarContainer : StackLayout
    {
        internal ToolbarContainer(Button leftButton, View toolbar, Button rightButton)
        {
            Spacing = 0;

            ToolbarGridBorder = new BoxView { HeightRequest = 1 };
            ToolbarGridBottomBorder = new BoxView { HeightRequest = 1 };

            ToolbarGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            ToolbarGrid.Children.Add(leftButton, 0, 0);
            ToolbarGrid.Children.Add(toolbar, 1, 0);
            ToolbarGrid.Children.Add(rightButton, 2, 0);

            SubToolbar = new StackLayout { Orientation = StackOrientation.Horizontal };
            SubToolbarGrid = new Grid { IsVisible = false, Children = { SubToolbar } };

            Children.Add(ToolbarGridBorder);
            Children.Add(ToolbarGrid);
            Children.Add(SubToolbarGrid);
            Children.Add(ToolbarGridBottomBorder);
        }

        internal BoxView ToolbarGridBorder { get; }

        internal BoxView ToolbarGridBottomBorder { get; }

        internal Grid ToolbarGrid { get; }

        internal Grid SubToolbarGrid { get; }

        internal StackLayout SubToolbar { get; }
    }
}
