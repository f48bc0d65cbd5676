#pragma warning disable RECS0108 // Warns about static fields in generic types

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    public partial class MainPage : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class PositionTemplate
        {
            /// <summary>
            /// Reads no fields of the class and keeps nothing after returning. The declared return
            /// type is object, but the value returned is the ViewCell built here.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var separatorRow = new global::Xamarin.Forms.RowDefinition();
                var contentRow = new global::Xamarin.Forms.RowDefinition();
                var badgeColumn = new global::Xamarin.Forms.ColumnDefinition();
                var detailsColumn = new global::Xamarin.Forms.ColumnDefinition();
                var separator = new global::Xamarin.Forms.StackLayout();
                var circleImage = new global::Xamarin.Forms.Image();
                var circleLayout = new global::Xamarin.Forms.StackLayout();
                var positionLabel = new global::Xamarin.Forms.Label();
                var positionLayout = new global::Xamarin.Forms.StackLayout();
                var lastNameCharLabel = new global::Xamarin.Forms.Label();
                var nameLabel = new global::Xamarin.Forms.Label();
                var nameRow = new global::Xamarin.Forms.StackLayout();
                var vehicleBrandLabel = new global::Xamarin.Forms.Label();
                var vehicleModelLabel = new global::Xamarin.Forms.Label();
                var vehicleRow = new global::Xamarin.Forms.StackLayout();
                var detailsContainer = new global::Xamarin.Forms.StackLayout();
                var grid = new global::Xamarin.Forms.Grid();
                var cell = new global::Xamarin.Forms.ViewCell();
                // The name scope is attached to the cell rather than to the page, so each cell
                // registers its own image under "PositionCircleImg" and two cells never clash over
                // the name.
                var nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(cell, nameScope);
                ((global::Xamarin.Forms.Internals.INameScope)nameScope).RegisterName("PositionCircleImg", circleImage);
                // Assigns the registered name to StyleId only while StyleId is still null, so an
                // existing value is kept.
                if (circleImage.StyleId == null)
                    circleImage.StyleId = "PositionCircleImg";
                // Zero row and column spacing and zero padding let the 1-unit separator row touch
                // the content row directly; any spacing would leave a gap between the line and the
                // row content.
                grid.RowSpacing = 0d;
                grid.ColumnSpacing = 0d;
                grid.Padding = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                // Row 0 is fixed at 1 unit and holds only the separator. Row 1 takes all remaining
                // height because of GridLength.Star.
                separatorRow.Height = new global::Xamarin.Forms.GridLength(1d);
                grid.RowDefinitions.Add(separatorRow);
                contentRow.Height = global::Xamarin.Forms.GridLength.Star;
                grid.RowDefinitions.Add(contentRow);
                // Column 0 is fixed at 100 wide for the image and position number, and column 1
                // takes the rest. For example, a 360-wide row leaves 260 for the details column.
                badgeColumn.Width = new global::Xamarin.Forms.GridLength(100d);
                grid.ColumnDefinitions.Add(badgeColumn);
                detailsColumn.Width = global::Xamarin.Forms.GridLength.Star;
                grid.ColumnDefinitions.Add(detailsColumn);
                separator.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                separator.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                // A column span of 2 stretches the separator across both columns; with a span of 1
                // it would cover only the 100-wide first column.
                separator.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
                separator.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // The red, green and blue components are all 0.8 with full alpha, giving a light
                // gray. This StackLayout has no children, so its background color is the only
                // thing drawn for the line.
                separator.BackgroundColor = new global::Xamarin.Forms.Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1d);
                separator.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                separator.Spacing = 0d;
                separator.Padding = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                grid.Children.Add(separator);
                // circleLayout and positionLayout both occupy row 1, column 0. positionLayout is
                // added to the grid later, so it draws on top and the position number appears over
                // the image.
                circleLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                circleLayout.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                circleLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                circleLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                circleImage.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                circleImage.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                circleImage.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                // Only a height is requested. With AspectFit the image keeps its proportions, and
                // its width follows from that height within the 100-wide column.
                circleImage.HeightRequest = 60d;
                circleImage.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ImgCircle");
                circleLayout.Children.Add(circleImage);
                grid.Children.Add(circleLayout);
                positionLayout.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                positionLayout.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                positionLayout.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                positionLayout.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // positionLayout fills the whole cell of column 0, so the label's CenterAndExpand
                // options center the number over the image area.
                positionLayout.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                positionLayout.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                positionLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Position");
                positionLabel.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                positionLabel.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                positionLabel.FontSize = 22d;
                positionLabel.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                // The same color is reused for the vehicle brand and model labels, so the position
                // number and vehicle line share one accent color.
                positionLabel.TextColor = new global::Xamarin.Forms.Color(0.20392157137393951, 0.5960784554481506, 0d, 1d);
                // YAlign and XAlign are the older property names for vertical and horizontal text
                // alignment.
                positionLabel.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                positionLabel.XAlign = global::Xamarin.Forms.TextAlignment.Center;
                positionLayout.Children.Add(positionLabel);
                grid.Children.Add(positionLayout);
                // No orientation is set here, so detailsContainer stacks vertically with the name
                // row above the vehicle row. CenterAndExpand keeps that pair vertically centered
                // in row 1.
                detailsContainer.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                detailsContainer.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                detailsContainer.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                detailsContainer.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                nameRow.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                nameRow.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                nameRow.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // "LastNameChar" and "Name" sit side by side in one horizontal row, separated only
                // by the StackLayout's default spacing because both label margins are zero.
                lastNameCharLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "LastNameChar");
                lastNameCharLabel.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                lastNameCharLabel.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                lastNameCharLabel.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                // Both name labels share this bold color and 14-point size, so they read as a
                // single line.
                lastNameCharLabel.TextColor = new global::Xamarin.Forms.Color(0d, 0.20392157137393951, 0.4000000059604645, 1d);
                lastNameCharLabel.FontSize = 14d;
                lastNameCharLabel.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                nameRow.Children.Add(lastNameCharLabel);
                nameLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Name");
                nameLabel.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                nameLabel.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                nameLabel.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                nameLabel.TextColor = new global::Xamarin.Forms.Color(0d, 0.20392157137393951, 0.4000000059604645, 1d);
                nameLabel.FontSize = 14d;
                nameLabel.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                nameRow.Children.Add(nameLabel);
                detailsContainer.Children.Add(nameRow);
                vehicleRow.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                vehicleRow.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                vehicleRow.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // The brand and model labels form the second line. They are not bold and use the
                // same color as the position number.
                vehicleBrandLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "VehicleBrand");
                vehicleBrandLabel.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                vehicleBrandLabel.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                vehicleBrandLabel.TextColor = new global::Xamarin.Forms.Color(0.20392157137393951, 0.5960784554481506, 0d, 1d);
                vehicleBrandLabel.FontSize = 14d;
                vehicleBrandLabel.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                vehicleRow.Children.Add(vehicleBrandLabel);
                vehicleModelLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, "VehicleModel");
                vehicleModelLabel.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                vehicleModelLabel.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                vehicleModelLabel.TextColor = new global::Xamarin.Forms.Color(0.20392157137393951, 0.5960784554481506, 0d, 1d);
                vehicleModelLabel.FontSize = 14d;
                vehicleModelLabel.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                vehicleRow.Children.Add(vehicleModelLabel);
                detailsContainer.Children.Add(vehicleRow);
                // detailsContainer is added last. Because it sits in column 1 it does not overlap
                // the two layouts in column 0.
                grid.Children.Add(detailsContainer);
                // Setting View makes the grid, with all the children added above, the visible
                // content of the cell that the method returns.
                cell.View = grid;
                return cell;
            }

        }
    }
}
