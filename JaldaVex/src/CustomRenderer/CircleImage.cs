/*
 * An Image subclass that only carries outline, shadow, stroke and corner settings, plus a ClipType
 * enum choosing circle or rounded-rectangle clipping.
 */
using Xamarin.Forms;

namespace JaldaVex.CustomRenderer
{
    public class CircleImg : Image
    {
        public Color OutlineColor { get; set; }

		public Color ShadowColor { get; set; }

		public ClipType ClipType { get; set; }

		public int StrokeWidth { get; set; }

		public bool HasShadow { get; set; }

        public float ShadowWidth { get; set; }

        public float RectRadius { get; set; }
    }

	public enum ClipType
	{
		Circle,
		RoundedRectangle
	}
}
