// Stand-in for "EllipsePolygon" of SixLabors.ImageSharp.Drawing (not to be used: paid): an ellipse given by its
// centre and size, filled by Fill.
namespace SixLabors.ImageSharp.Drawing
{
    public class EllipsePolygon
    {
        public EllipsePolygon(float x, float y, float width, float height)
        {
            this.Center = new PointF(x, y);
            this.Size = new SizeF(width, height);
        }

        public PointF Center { get; }
        public SizeF Size { get; }
    }
}
