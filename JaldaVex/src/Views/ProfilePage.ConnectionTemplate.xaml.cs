/*
 * Builds, in code rather than XAML, the row layout for the page's list of connections.
 * ConnectionTemplate keeps a reference to the page, and its LoadDataTemplate calls
 * LoadRelatedUserCell. Each row is a grid with a thin separator line on top, a round picture on
 * the left, the first and last name on the right and two coloured status badges beneath them. The
 * controls get their content only through bindings against the row's binding context. Tapping
 * anywhere on the row calls the page's OnItemTap with that row's item.
 */
using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FacebookClient;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Extensions;
using JaldaVex.CustomRenderer;
using JaldaVex.Helpers;
using Xamarin.Forms.Internals;
using Plugin.FirebasePushNotification;
using Plugin.Connectivity;
using Plugin.Media;

namespace JaldaVex.Views
{
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// The connection list's row template: InitializeComponent hands it the page, whose
        /// LoadRelatedUserCell builds each row.
        /// </summary>
        private sealed class ConnectionTemplate
        {
            /// <summary>
            /// This must be set before LoadDataTemplate runs, or the call through it throws a
            /// NullReferenceException.
            /// </summary>
            internal ProfilePage root;

            /// <summary>
            /// A new cell is built on every call, so no two rows share controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return root.LoadRelatedUserCell();
            }
        }

        /// <summary>
        /// Nothing here sets a binding context, so each control stays empty until the list gives
        /// the cell its item.
        /// </summary>
        private ViewCell LoadRelatedUserCell()
        {
            var cell = new ViewCell();

            var grid = new Grid
            {
                Padding = new Thickness(5, 0, 5, 5),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // Row 0 is a fixed 1 unit high and holds only the separator. Rows 1 and 2 split the
            // remaining height equally between the names and the status badges.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // Column 0 is a fixed 100 units wide for the picture, and column 1 takes all the
            // remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var tap = new TapGestureRecognizer();
            tap.Tapped += OnItemTap;
            // The path "." binds the parameter to the whole binding context, which hands the
            // tapped item to OnItemTap. Because the recognizer sits on the grid, a tap anywhere in
            // the row counts.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            grid.GestureRecognizers.Add(tap);

            // White at 0.2 opacity, filling the 1-unit row across both columns, draws a faint line
            // above each row.
            var separator = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Opacity = 0.2,
                Margin = new Thickness(0),
                Spacing = 0,
                Padding = new Thickness(0)
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumn(separator, 0);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            // The 60 by 60 picture plus its 5-unit margin on each side takes 70 units, so it fits
            // inside the 100-unit column. It spans rows 1 and 2, so it is centred against the name
            // and status area together.
            var image = new CircleImg
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(5),
                StrokeWidth = 1,
                ClipType = ClipType.Circle,
                OutlineColor = Color.FromRgb(52, 152, 0),
                WidthRequest = 60,
                HeightRequest = 60,
                Aspect = Aspect.AspectFill
            };
            image.SetBinding(Image.SourceProperty, "ImgUriRelatedUser");
            Grid.SetRow(image, 1);
            Grid.SetColumn(image, 0);
            Grid.SetRowSpan(image, 2);
            grid.Children.Add(image);

            var nameContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(nameContainer, 1);
            Grid.SetColumn(nameContainer, 1);

            // Because the orientation is horizontal, first name and last name sit side by side in
            // one line.
            var nameRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var nameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 14,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };
            // The dotted path reads Name from the object held in UserRelatedUser. LastName below
            // is read the same way.
            nameLabel.SetBinding(Label.TextProperty, "UserRelatedUser.Name");
            nameRow.Children.Add(nameLabel);

            var lastNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 14,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };
            lastNameLabel.SetBinding(Label.TextProperty, "UserRelatedUser.LastName");
            nameRow.Children.Add(lastNameLabel);

            nameContainer.Children.Add(nameRow);
            grid.Children.Add(nameContainer);

            var statusContainer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The status area goes in row 2, column 1, directly under the names.
            Grid.SetRow(statusContainer, 2);
            Grid.SetColumn(statusContainer, 1);

            var statusRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The badge's background colour comes from ColorStatusLevelRelated, and its text label
            // sits inside it. The badge built below does the same with the "Me" properties.
            var relatedStatus = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            relatedStatus.SetBinding(VisualElement.BackgroundColorProperty, "ColorStatusLevelRelated");

            var relatedStatusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 11,
                Margin = new Thickness(10, 5, 10, 5)
            };
            relatedStatusLabel.SetBinding(Label.TextProperty, "TextStatusRelated");
            relatedStatus.Children.Add(relatedStatusLabel);
            // The two badges share statusRow horizontally and both fill and expand, so the related
            // user's badge is on the left and the "Me" badge on the right.
            statusRow.Children.Add(relatedStatus);

            var myStatus = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            myStatus.SetBinding(VisualElement.BackgroundColorProperty, "ColorStatusLevelMe");

            var myStatusLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                FontSize = 11,
                Margin = new Thickness(10, 5, 10, 5)
            };
            myStatusLabel.SetBinding(Label.TextProperty, "TextStatusMe");
            myStatus.Children.Add(myStatusLabel);
            statusRow.Children.Add(myStatus);

            statusContainer.Children.Add(statusRow);
            grid.Children.Add(statusContainer);

            // The grid becomes the cell's entire visible content.
            cell.View = grid;
            return cell;
        }
    }
}
