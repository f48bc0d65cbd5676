#pragma warning disable RECS0108 // Warns about static fields in generic types

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaVex.Views
{
    public partial class MainPage : global::Xamarin.Forms.ContentPage
    {
        private sealed partial class bd
        {
            /// <summary>
            /// Builds one fresh row cell each time it is called, so every row gets its own controls
            /// and name scope and no row shares a view with another.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var __rowDefinition1 = new global::Xamarin.Forms.RowDefinition();
                var __rowDefinition2 = new global::Xamarin.Forms.RowDefinition();
                var __columnDefinition1 = new global::Xamarin.Forms.ColumnDefinition();
                var __columnDefinition2 = new global::Xamarin.Forms.ColumnDefinition();
                var __layout3 = new global::Xamarin.Forms.StackLayout();
                var __image2 = new global::Xamarin.Forms.Image();
                var __layout2 = new global::Xamarin.Forms.StackLayout();
                var __label3 = new global::Xamarin.Forms.Label();
                var __layout4 = new global::Xamarin.Forms.StackLayout();
                var __boundLabel3 = new global::Xamarin.Forms.Label();
                var __boundLabel4 = new global::Xamarin.Forms.Label();
                var __layout1 = new global::Xamarin.Forms.StackLayout();
                var __label6 = new global::Xamarin.Forms.Label();
                var __label5 = new global::Xamarin.Forms.Label();
                var __layout0 = new global::Xamarin.Forms.StackLayout();
                var __stackLayout1 = new global::Xamarin.Forms.StackLayout();
                var __grid12 = new global::Xamarin.Forms.Grid();
                var __viewCell1 = new global::Xamarin.Forms.ViewCell();
                var _nameScope = new global::Xamarin.Forms.Internals.NameScope();
                // The name scope belongs to this cell. "PositionCircleImg" is therefore looked up
                // per row, and the same name in many rows never collides.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(__viewCell1, _nameScope);
                ((global::Xamarin.Forms.Internals.INameScope)_nameScope).RegisterName("PositionCircleImg", __image2);
                // An existing StyleId is kept. The registered name is used only when none was set.
                if (__image2.StyleId == null)
                    __image2.StyleId = "PositionCircleImg";
                // Zero spacing and padding keep the 1-unit separator row flush against the content
                // row, with no gap above or below it.
                __grid12.RowSpacing = 0d;
                __grid12.ColumnSpacing = 0d;
                __grid12.Padding = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                // Row 0 is a fixed 1-unit strip. It holds only the grey separator layout, and row
                // 1 takes all remaining height.
                __rowDefinition1.Height = new global::Xamarin.Forms.GridLength(1d);
                __grid12.RowDefinitions.Add(__rowDefinition1);
                __rowDefinition2.Height = global::Xamarin.Forms.GridLength.Star;
                __grid12.RowDefinitions.Add(__rowDefinition2);
                // The fixed 100-unit left column holds the badge and rank. The right column gets
                // the rest of the row width.
                __columnDefinition1.Width = new global::Xamarin.Forms.GridLength(100d);
                __grid12.ColumnDefinitions.Add(__columnDefinition1);
                __columnDefinition2.Width = global::Xamarin.Forms.GridLength.Star;
                __grid12.ColumnDefinitions.Add(__columnDefinition2);
                __layout3.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                __layout3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                // Spanning both columns makes the separator line run the full row width.
                __layout3.SetValue(global::Xamarin.Forms.Grid.ColumnSpanProperty, 2);
                __layout3.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // Each channel is 0.8, roughly 204 of 255, which gives a light grey.
                __layout3.BackgroundColor = new global::Xamarin.Forms.Color(0.800000011920929, 0.800000011920929, 0.800000011920929, 1d);
                __layout3.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __layout3.Spacing = 0d;
                __layout3.Padding = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __grid12.Children.Add(__layout3);
                __layout2.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                __layout2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                __layout2.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __layout2.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __image2.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __image2.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __image2.Aspect = global::Xamarin.Forms.Aspect.AspectFit;
                // Only the height is fixed. With AspectFit the width follows the image's
                // proportions, so a square badge is about 60 by 60.
                __image2.HeightRequest = 60d;
                // Binding paths are plain strings and are not checked at compile time. Renaming
                // ImgCircle, Position, LastNameChar, Name, VehicleBrand or VehicleModel on the row
                // item leaves the control empty without any error.
                __image2.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "ImgCircle");
                __layout2.Children.Add(__image2);
                __grid12.Children.Add(__layout2);
                __layout4.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                // This layout shares row 1, column 0 with the badge layout. It is added to the
                // grid after it, so the rank number is drawn on top of the circle image. Swapping
                // the order of the two Children.Add calls would hide the number behind the image.
                __layout4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                __layout4.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                __layout4.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                __layout4.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                __layout4.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __label3.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Position");
                __label3.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __label3.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __label3.FontSize = 22d;
                __label3.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                // 0.2039 and 0.5961 times 255 give RGB(52, 152, 0), a green shared by the rank and
                // the vehicle labels.
                __label3.TextColor = new global::Xamarin.Forms.Color(0.20392157137393951, 0.5960784554481506, 0d, 1d);
                __label3.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                __label3.XAlign = global::Xamarin.Forms.TextAlignment.Center;
                __layout4.Children.Add(__label3);
                __grid12.Children.Add(__layout4);
                __stackLayout1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                __stackLayout1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                __stackLayout1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                __stackLayout1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.CenterAndExpand;
                __layout1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                // The horizontal stack puts the surname initial and the name side by side on one
                // line. The brand and model line below uses the same layout.
                __layout1.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                __layout1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                __boundLabel3.SetBinding(global::Xamarin.Forms.Label.TextProperty, "LastNameChar");
                __boundLabel3.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                __boundLabel3.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                __boundLabel3.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                // Channels scale to RGB(0, 52, 102), a dark blue used for both name labels.
                __boundLabel3.TextColor = new global::Xamarin.Forms.Color(0d, 0.20392157137393951, 0.4000000059604645, 1d);
                __boundLabel3.FontSize = 14d;
                __boundLabel3.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __layout1.Children.Add(__boundLabel3);
                __boundLabel4.SetBinding(global::Xamarin.Forms.Label.TextProperty, "Name");
                __boundLabel4.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                __boundLabel4.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                __boundLabel4.FontAttributes = global::Xamarin.Forms.FontAttributes.Bold;
                __boundLabel4.TextColor = new global::Xamarin.Forms.Color(0d, 0.20392157137393951, 0.4000000059604645, 1d);
                __boundLabel4.FontSize = 14d;
                __boundLabel4.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __layout1.Children.Add(__boundLabel4);
                __stackLayout1.Children.Add(__layout1);
                __layout0.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                __layout0.Orientation = global::Xamarin.Forms.StackOrientation.Horizontal;
                __layout0.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                __label6.SetBinding(global::Xamarin.Forms.Label.TextProperty, "VehicleBrand");
                __label6.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                __label6.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                __label6.TextColor = new global::Xamarin.Forms.Color(0.20392157137393951, 0.5960784554481506, 0d, 1d);
                __label6.FontSize = 14d;
                __label6.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __layout0.Children.Add(__label6);
                __label5.SetBinding(global::Xamarin.Forms.Label.TextProperty, "VehicleModel");
                __label5.YAlign = global::Xamarin.Forms.TextAlignment.Center;
                __label5.XAlign = global::Xamarin.Forms.TextAlignment.Start;
                __label5.TextColor = new global::Xamarin.Forms.Color(0.20392157137393951, 0.5960784554481506, 0d, 1d);
                __label5.FontSize = 14d;
                __label5.Margin = new global::Xamarin.Forms.Thickness(0d, 0d, 0d, 0d);
                __layout0.Children.Add(__label5);
                __stackLayout1.Children.Add(__layout0);
                __grid12.Children.Add(__stackLayout1);
                // The grid must be attached as the cell's view before returning, or the row shows
                // nothing.
                __viewCell1.View = __grid12;
                return __viewCell1;
            }

        }
    }
}
