/*
 * Draws an Image clipped to a circle or rounded rectangle, then strokes an outline along the same
 * shape, with an optional shadow. OnElementChanged copies the CircleImg settings into private
 * properties, and DrawChild reads them on every draw. Drawing takes two passes on one canvas:
 * first the child under a clip, then the border with the clip lifted. If drawing fails, the plain,
 * unclipped child is drawn instead.
 */
using JaldaVex.CustomRenderer;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using XForms = Xamarin.Forms.Forms;
using System.Diagnostics;

[assembly: ExportRenderer(typeof(CircleImg), typeof(JaldaVex.Droid.CustomRenderer.ImageCircleAndroid))]

namespace JaldaVex.Droid.CustomRenderer
{
    public class ImageCircleAndroid : ImageRenderer
    {
        #region Constructors

        public ImageCircleAndroid(Context context) : base(context) { }

        #endregion


        #region Properties

        Xamarin.Forms.Color OutlineColor { get; set; }

        int StrokeWidth { get; set; }

        bool HasShadow { get; set; }

        float ShadowWidth { get; set; }

        Xamarin.Forms.Color ShadowColor { get; set; }

        float RectRadius { get; set; }

        ClipType ClipType { get; set; }

        #endregion


        #region Fields

        private RectF RoundRect;


        #endregion


        #region functions

        protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            try
            {
                // The stroke is centred on the path, so the radius loses half of it. Width 200,
                // Height 150 and StrokeWidth 4 give 75 - 2 = 73, which keeps the stroke's outer
                // edge at 75, inside the view. StrokeWidth 5 also subtracts 2, because of integer
                // division.
                int radius = System.Math.Min(Width, Height) / 2;
                radius -= StrokeWidth / 2;

                // The canvas is the view's own, so the rectangle starts at 0, 0 whatever the view's
                // position in its parent.
                RoundRect = new RectF(0, 0, Width, Height);

                // The clipping of the circle or rectangle for our image
                Path path = new Path();

                // If ClipType is neither Circle nor RoundedRectangle, the path stays empty for
                // both the clip and the border.
                if (ClipType == ClipType.Circle)
                    path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                if (ClipType == ClipType.RoundedRectangle)
                    path.AddRoundRect(RoundRect, RectRadius, RectRadius, Path.Direction.Ccw);


                // Save and Restore limit the clip to the child's drawing. Without the Restore, the
                // outer half of the border stroke, which lies outside the path, would be cut off.
                canvas.Save();
                canvas.ClipPath(path);

                var result = base.DrawChild(canvas, child, drawingTime);

                canvas.Restore();

                // This is for the border
                path = new Path();

                if (ClipType == ClipType.Circle)
                    path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);

                if (ClipType == ClipType.RoundedRectangle)
                    path.AddRoundRect(RoundRect, RectRadius, RectRadius, Path.Direction.Ccw);

                var paint = new Paint();

                paint.AntiAlias = true;
                paint.StrokeWidth = StrokeWidth;
                paint.SetStyle(Paint.Style.Stroke);

                // The shadow has zero offset. A ShadowWidth of zero or less becomes a blur radius
                // of 1, and an all-zero colour becomes dark gray.
                if (HasShadow)
                {
                    paint.SetShadowLayer(
                        ShadowWidth > 0 ? ShadowWidth : 1,
                        .0f,
                        .0f,
                        ShadowColor.A == 0 && ShadowColor.R == 0 && ShadowColor.G == 0 && ShadowColor.B == 0
                        ? Android.Graphics.Color.DarkGray
                        : ShadowColor.ToAndroid()
                        );
                }

                // An all-zero outline colour likewise falls back to white.
                paint.Color = OutlineColor.A == 0 && OutlineColor.R == 0 && OutlineColor.G == 0 && OutlineColor.B == 0
                    ? Android.Graphics.Color.White
                    : OutlineColor.ToAndroid();

                canvas.DrawPath(path, paint);
                paint.Dispose();
                path.Dispose();

                return result;
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("Unable to create circle image: " + ex);
            }

            return base.DrawChild(canvas, child, drawingTime);
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);

            // Below API JellyBeanMr2, a replaced or detached element returns here before any
            // settings are copied.
            if (e.OldElement != null || Element == null)
            {
                if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.JellyBeanMr2)
                    return;
            }

            try
            {
                // A new element that is null or not a CircleImg makes the first read throw. The
                // catch logs it, and the properties keep their earlier values.
                var circleImg = e.NewElement as CircleImg;
                OutlineColor = circleImg.OutlineColor;
                StrokeWidth = circleImg.StrokeWidth;
                HasShadow = circleImg.HasShadow;
                ShadowWidth = circleImg.ShadowWidth;
                ShadowColor = circleImg.ShadowColor;
                RectRadius = circleImg.RectRadius;
                ClipType = circleImg.ClipType;
            }
            catch (System.Exception ex)
            {
                Debug.WriteLine("ERROR:", ex.Message);
            }
        }


        #endregion

    }
}
