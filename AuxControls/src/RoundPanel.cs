using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AuxControls
{
	/// <summary>
	/// Places its children evenly round a circle, each one rotated to point at the centre
	/// with its top edge on the rim (child i at i * 360 / count degrees from the top, clockwise).
	/// </summary>
	public class RoundPanel : Panel
	{
		protected override Size MeasureOverride(Size availableSize)
		{
			foreach (UIElement child in InternalChildren)
				child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

			// The panel takes the space it is given; a circle needs a finite size.
			double width = double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width;
			double height = double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height;
			return new Size(width, height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			int count = InternalChildren.Count;
			if (count == 0)
				return finalSize;

			double radius = Math.Min(finalSize.Width, finalSize.Height) / 2;
			var center = new Point(finalSize.Width / 2, finalSize.Height / 2);
			double step = 360.0 / count;

			for (int i = 0; i < count; i++)
			{
				var child = InternalChildren[i];
				var size = child.DesiredSize;
				child.Arrange(new Rect(center.X - size.Width / 2, center.Y - radius, size.Width, size.Height));
				child.RenderTransform = new RotateTransform(i * step, size.Width / 2, radius);
			}

			return finalSize;
		}
	}
}
