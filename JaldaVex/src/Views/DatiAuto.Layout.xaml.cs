/*
 * Builds the vehicle page's whole view tree in code: a banner over a blue vehicles panel with an
 * alert, a title, an add button, a browsable carousel, a delete icon and a "use this vehicle"
 * button, followed by an "in use" section with a picture, statistics, a busy indicator and an
 * image gallery, all inside a scroll view. InitializeComponent creates every control, keeps in
 * fields those that other members must reach, and hooks taps and clicks to the page's handlers.
 * CreateVehicleField builds each carousel column around a label that the caller passes in.
 * PlatformImage picks the image file for the running platform.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;

using Xamarin.Forms;

namespace JaldaVex.Views
{
    public partial class DatiAuto : ContentPage
    {
        /// <summary>
        /// Set to the page itself; the other fields stay null until InitializeComponent runs.
        /// </summary>
        private DatiAuto datiAuto;
        private Image imageBanner;
        private Label testAlertLbl;
        private Button addBtn;
        private Image ArrowLeft;
        private Label VehicleBrandLbl;
        private Label VehicleModelLbl;
        private Label VehicleAlimLbl;
        private Image ArrowRight;
        private Image DeleteImg;
        private StackLayout carouselLayout;
        private Button CurrentCarBtn;
        private StackLayout slUsaVettura;
        private Label lbPeriodoDati;
        private Image CurrentVehicleImage;
        private Label ConsumoAutoLbl;
        private StackLayout slConsumo;
        private Label lbKmPercorsi;
        private Label kmAutoLbl;
        private Label lbTempoGuida;
        private Label OreTotaliLbl;
        private ActivityIndicator indicator;
        private StackLayout ImageList;
        private StackLayout EmptyGallery;
        private StackLayout imageGallery;
        private StackLayout MasterLayout;

        /// <summary>
        /// In the carousel's outer grid, the delete icon shares cell (0,0) with the carousel
        /// content and is added later, so it sits over the content's top-right corner. In the
        /// picture grid, the 20x20 "+" badge likewise lies over the bottom-right of the framed
        /// image.
        /// </summary>
        private void InitializeComponent()
        {
            var green = Color.FromHex("#349800");
            var blue = Color.FromHex("#003466");

            datiAuto = this;
            Title = "Auto";
            Icon = "white_car.png";
            BackgroundColor = Color.White;

            // Banner row
            imageBanner = new Image { HorizontalOptions = LayoutOptions.CenterAndExpand };
            var bannerTap = new TapGestureRecognizer();
            bannerTap.Tapped += TapGestureRecognizer_Tapped;
            imageBanner.GestureRecognizers.Add(bannerTap);
            var bannerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = { imageBanner }
            };

            // Alert
            testAlertLbl = new Label
            {
                IsVisible = false,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            var alertLayout = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 10),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = green,
                Children = { testAlertLbl }
            };

            // Title
            var vehiclesTitle = new Label
            {
                FontSize = 22,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { ForegroundColor = Color.White, Text = "I tuoi " },
                        new Span { ForegroundColor = green, Text = "Veicoli" }
                    }
                }
            };
            var titleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 10, 0, 10),
                Children = { vehiclesTitle }
            };

            // Add vehicle
            var addImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                MinimumHeightRequest = 40,
                MinimumWidthRequest = 40,
                Source = "white_car.png"
            };
            var addLabel = new Label
            {
                Text = "AGGIUNGI",
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center
            };
            var addLabelLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { addLabel }
            };
            addBtn = new Button
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 50,
                MinimumHeightRequest = 40,
                WidthRequest = 50,
                MinimumWidthRequest = 40,
                BackgroundColor = green,
                Text = "+",
                TextColor = Color.White,
                CornerRadius = 30
            };
            addBtn.Clicked += OnPlusButtonClicked;
            var addLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { addImage, addLabelLayout, addBtn }
            };

            var separator = new StackLayout
            {
                HeightRequest = 1,
                WidthRequest = 100,
                Margin = new Thickness(30, 5, 30, 5),
                BackgroundColor = green
            };

            // Carousel: left arrow
            ArrowLeft = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = PlatformImage("arrow_green_left.png", "left_arrow_green.png")
            };
            var prevTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            prevTap.Tapped += OnPrev;
            ArrowLeft.GestureRecognizers.Add(prevTap);
            var leftArrowInner = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                Children = { ArrowLeft }
            };
            var leftArrowLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children = { leftArrowInner }
            };

            // Carousel: vehicle data
            VehicleBrandLbl = new Label();
            VehicleModelLbl = new Label();
            VehicleAlimLbl = new Label();
            var vehicleDataLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    CreateVehicleField("MARCA", VehicleBrandLbl),
                    CreateVehicleField("MODELLO", VehicleModelLbl),
                    CreateVehicleField("ALIMENT.", VehicleAlimLbl)
                }
            };

            // Carousel: right arrow
            ArrowRight = new Image
            {
                HeightRequest = 30,
                WidthRequest = 30,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = PlatformImage("arrow_green_right.png", "right_arrow_green.png")
            };
            var nextTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            nextTap.Tapped += OnNext;
            ArrowRight.GestureRecognizers.Add(nextTap);
            var rightArrowInner = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 40,
                Children = { ArrowRight }
            };
            var rightArrowMiddle = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children = { rightArrowInner }
            };
            var rightArrowLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Children = { rightArrowMiddle }
            };

            var carouselGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(40) }
                }
            };
            carouselGrid.Children.Add(leftArrowLayout, 0, 0);
            carouselGrid.Children.Add(vehicleDataLayout, 1, 0);
            carouselGrid.Children.Add(rightArrowLayout, 2, 0);

            var carouselContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { carouselGrid }
            };

            // Delete vehicle
            DeleteImg = new Image
            {
                HeightRequest = 25,
                WidthRequest = 25,
                Aspect = Aspect.AspectFit,
                Source = PlatformImage("delete.png", "delete.png")
            };
            var deleteTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            deleteTap.Tapped += DeleteCar;
            DeleteImg.GestureRecognizers.Add(deleteTap);
            var deleteLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 5, 0),
                HeightRequest = 30,
                WidthRequest = 30,
                Children = { DeleteImg }
            };

            var carouselOuterGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            carouselOuterGrid.Children.Add(carouselContent, 0, 0);
            carouselOuterGrid.Children.Add(deleteLayout, 0, 0);

            carouselLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 130,
                Children = { carouselOuterGrid }
            };
            var carouselWrapper = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { carouselLayout }
            };
            var carouselRow = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { carouselWrapper }
            };

            // Use this vehicle
            CurrentCarBtn = new Button
            {
                Text = "Usa questo veicolo",
                TextColor = Color.White,
                FontSize = 14,
                BackgroundColor = green
            };
            slUsaVettura = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(10),
                Children = { CurrentCarBtn }
            };

            var vehiclesLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                BackgroundColor = blue,
                Children = { alertLayout, titleLayout, addLayout, separator, carouselRow, slUsaVettura }
            };

            var headerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(80) },
                    new RowDefinition { Height = new GridLength(2.5, GridUnitType.Star) }
                },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            headerGrid.Children.Add(bannerLayout, 0, 0);
            headerGrid.Children.Add(vehiclesLayout, 0, 1);

            // Vehicle in use
            var inUseTitle = new Label
            {
                FontSize = 22,
                HorizontalTextAlignment = TextAlignment.Center,
                FormattedText = new FormattedString
                {
                    Spans =
                    {
                        new Span { ForegroundColor = green, Text = "Veicolo " },
                        new Span
                        {
                            FontSize = 22,
                            FontAttributes = FontAttributes.Bold,
                            ForegroundColor = blue,
                            Text = "in uso"
                        }
                    }
                }
            };
            var inUseTitleLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,
                Children = { inUseTitle }
            };

            lbPeriodoDati = new Label
            {
                TextColor = blue,
                FontSize = 14,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            var periodLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 10, 0, 10),
                Children = { lbPeriodoDati }
            };

            // Vehicle picture
            CurrentVehicleImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 100,
                WidthRequest = 100
            };
            var pictureInner = new StackLayout
            {
                Margin = new Thickness(2),
                BackgroundColor = Color.White,
                Children = { CurrentVehicleImage }
            };
            var pictureFrame = new StackLayout
            {
                BackgroundColor = green,
                Children = { pictureInner }
            };
            var plusLabel = new Label
            {
                TextColor = Color.White,
                Text = "+",
                FontSize = 12,
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            var plusLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BackgroundColor = green,
                Children = { plusLabel }
            };
            var pictureGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(20) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = new GridLength(20) }
                }
            };
            var pictureTap = new TapGestureRecognizer();
            pictureTap.Tapped += OnSendImageVehicleClicked;
            pictureGrid.GestureRecognizers.Add(pictureTap);
            pictureGrid.Children.Add(pictureFrame, 0, 2, 0, 2);
            pictureGrid.Children.Add(plusLayout, 1, 1);
            var pictureLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20, 5, 5, 5),
                Children = { pictureGrid }
            };

            // Statistics
            var consumptionCaption = new Label
            {
                TextColor = blue,
                Text = "Il tuo consumo medio",
                FontSize = 14
            };
            ConsumoAutoLbl = new Label
            {
                TextColor = blue,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            };
            slConsumo = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { consumptionCaption, ConsumoAutoLbl }
            };

            lbKmPercorsi = new Label
            {
                TextColor = blue,
                Text = "Km rilevati",
                FontSize = 14,
                IsVisible = false
            };
            kmAutoLbl = new Label
            {
                TextColor = blue,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                IsVisible = false
            };
            lbTempoGuida = new Label
            {
                TextColor = blue,
                Text = "Tempo di guida rilevato",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                IsVisible = false
            };
            OreTotaliLbl = new Label
            {
                TextColor = blue,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14,
                IsVisible = false
            };

            var statsInner = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(20, 0, 0, 0),
                Children =
                {
                    slConsumo,
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbKmPercorsi } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { kmAutoLbl } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { lbTempoGuida } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { OreTotaliLbl } }
                }
            };
            var statsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Start,
                Children = { statsInner }
            };

            var detailsGrid = new Grid
            {
                RowSpacing = 5,
                ColumnSpacing = 5,
                Margin = new Thickness(0),
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(130) },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            detailsGrid.Children.Add(pictureLayout, 0, 0);
            detailsGrid.Children.Add(statsLayout, 1, 0);

            indicator = new ActivityIndicator
            {
                IsRunning = false,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = false,
                WidthRequest = Device.RuntimePlatform == Device.iOS ? 70 : 50
            };

            // Gallery
            var galleryLine = new StackLayout
            {
                HeightRequest = 1,
                BackgroundColor = green,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ImageList = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 150,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            var emptyGalleryImage = new Image
            {
                HeightRequest = 60,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = PlatformImage("empty_gallery.png", "empty_gallery.png")
            };
            var emptyGalleryLabel = new Label
            {
                TextColor = blue,
                Text = "La galleria è vuota!",
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                HorizontalOptions = LayoutOptions.Center
            };
            var emptyGalleryContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20),
                Children = { emptyGalleryImage, emptyGalleryLabel }
            };
            EmptyGallery = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(20),
                Children = { emptyGalleryContent }
            };
            var galleryContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5),
                Children = { galleryLine, ImageList, EmptyGallery }
            };
            imageGallery = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5, 0, 5, 0),
                Spacing = 5,
                Children = { galleryContent }
            };

            var detailsLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { detailsGrid, indicator, imageGallery }
            };

            var inUseLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = { inUseTitleLayout, periodLayout, detailsLayout }
            };

            MasterLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = { headerGrid, inUseLayout }
            };

            var scrollView = new ScrollView { Content = MasterLayout };

            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Margin = new Thickness(0),
                Children = { scrollView }
            };
        }

        /// <summary>
        /// The returned column holds the caption over a 60-wide white underline, then the value
        /// label.
        /// </summary>
        private static StackLayout CreateVehicleField(string caption, Label valueLabel)
        {
            var captionLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = caption,
                FontSize = 10,
                TextColor = Color.White,
                Margin = new Thickness(0),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            var underline = new StackLayout
            {
                HeightRequest = 1,
                WidthRequest = 60,
                BackgroundColor = Color.White
            };
            var captionLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Children = { captionLabel, underline }
            };

            // Styles the caller's own label rather than a copy, so the field that holds it can
            // still set the text that is shown.
            valueLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            valueLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            valueLabel.TextColor = Color.White;
            valueLabel.FontAttributes = FontAttributes.Bold;
            valueLabel.FontSize = 14;
            valueLabel.HorizontalTextAlignment = TextAlignment.Center;
            valueLabel.VerticalTextAlignment = TextAlignment.Center;
            var valueLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = { valueLabel }
            };

            return new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 5, 0, 5),
                Children = { captionLayout, valueLayout }
            };
        }

        private static ImageSource PlatformImage(string iosFile, string androidFile)
        {
            switch (Device.RuntimePlatform)
            {
                // Matches the platform name against Device.iOS and Device.Android.
                case Device.iOS:
                    return ImageSource.FromFile(iosFile);
                case Device.Android:
                    return ImageSource.FromFile(androidFile);
                default:
                    // On any other platform the source is null, so the image shows nothing.
                    return null;
            }
        }
    }
}
