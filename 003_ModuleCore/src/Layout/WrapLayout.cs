using System;
using Xamarin.Forms;

namespace Module.Core.Layout
{
    /// <summary>
    /// Lays its children out left to right at their requested sizes, and starts a new row when
    /// the next child would pass the right edge.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Arrange(widthConstraint, null);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(width, new Point(x, y));
        }

        /// <summary>
        /// Walks the visible children row by row and returns the size they take. With an origin,
        /// each child is also placed.
        /// </summary>
        private Size Arrange(double width, Point? origin)
        {
            double rowX = 0, rowY = 0, rowHeight = 0, usedWidth = 0;

            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var request = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                var childWidth = Math.Min(request.Width, width);

                // A child that does not fit on a row that already holds others starts the next
                // row.
                if (rowX > 0 && rowX + childWidth > width)
                {
                    rowX = 0;
                    rowY += rowHeight;
                    rowHeight = 0;
                }

                if (origin.HasValue)
                {
                    LayoutChildIntoBoundingRegion(child, new Rectangle(origin.Value.X + rowX, origin.Value.Y + rowY, childWidth, request.Height));
                }

                rowX += childWidth;
                rowHeight = Math.Max(rowHeight, request.Height);
                usedWidth = Math.Max(usedWidth, rowX);
            }

            return new Size(usedWidth, rowY + rowHeight);
        }
    }
}
