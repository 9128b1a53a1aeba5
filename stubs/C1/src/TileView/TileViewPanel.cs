// Stand-in for ComponentOne C1.WPF (C1.WPF.TileView), written from the project's calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.TileView
{
    /// <summary>
    /// The items panel of C1TileView. With no tile maximized the tiles share the space in a
    /// near-square grid; otherwise the maximized tile fills the space left by a strip holding the
    /// others, one after another, on the MinimizedItemsPosition side.
    /// </summary>
    public class TileViewPanel : Panel
    {
        /// <summary>
        /// Largest part of the width (left/right strip) or height (top/bottom strip) the strip
        /// of minimized tiles takes.
        /// </summary>
        private const double StripShare = 0.2;

        private const double StripMaxWidth = 200;

        private const double StripMaxHeight = 120;

        private C1TileView Owner
        {
            get { return ItemsControl.GetItemsOwner(this) as C1TileView; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var owner = Owner;
            if (owner != null)
                owner.Panel = this;

            if (double.IsInfinity(availableSize.Width) || double.IsInfinity(availableSize.Height))
            {
                var desired = new Size();
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(availableSize);
                    desired.Width = Math.Max(desired.Width, child.DesiredSize.Width);
                    desired.Height = Math.Max(desired.Height, child.DesiredSize.Height);
                }
                return desired;
            }

            Rect[] slots = GetSlots(availableSize);
            for (int i = 0; i < InternalChildren.Count; i++)
                InternalChildren[i].Measure(slots[i].Size);
            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Rect[] slots = GetSlots(finalSize);
            for (int i = 0; i < InternalChildren.Count; i++)
                InternalChildren[i].Arrange(slots[i]);
            return finalSize;
        }

        private Rect[] GetSlots(Size size)
        {
            int count = InternalChildren.Count;
            var slots = new Rect[count];
            if (count == 0)
                return slots;

            int maximized = -1;
            for (int i = 0; i < count; i++)
            {
                if (InternalChildren[i] is C1TileViewItem tile && tile.TiledState == TiledState.Maximized)
                {
                    maximized = i;
                    break;
                }
            }

            if (maximized < 0 || count == 1)
            {
                if (maximized == 0)
                {
                    slots[0] = new Rect(size);
                    return slots;
                }
                int columns = (int)Math.Ceiling(Math.Sqrt(count));
                int rows = (int)Math.Ceiling(count / (double)columns);
                double width = size.Width / columns;
                double height = size.Height / rows;
                for (int i = 0; i < count; i++)
                    slots[i] = new Rect(i % columns * width, i / columns * height, width, height);
                return slots;
            }

            Dock side = Owner?.MinimizedItemsPosition ?? Dock.Right;
            bool vertical = side == Dock.Left || side == Dock.Right;
            double strip = vertical
                ? Math.Min(StripMaxWidth, size.Width * StripShare)
                : Math.Min(StripMaxHeight, size.Height * StripShare);

            Rect main;
            Rect stripRect;
            switch (side)
            {
                case Dock.Left:
                    stripRect = new Rect(0, 0, strip, size.Height);
                    main = new Rect(strip, 0, size.Width - strip, size.Height);
                    break;
                case Dock.Top:
                    stripRect = new Rect(0, 0, size.Width, strip);
                    main = new Rect(0, strip, size.Width, size.Height - strip);
                    break;
                case Dock.Bottom:
                    stripRect = new Rect(0, size.Height - strip, size.Width, strip);
                    main = new Rect(0, 0, size.Width, size.Height - strip);
                    break;
                default:
                    stripRect = new Rect(size.Width - strip, 0, strip, size.Height);
                    main = new Rect(0, 0, size.Width - strip, size.Height);
                    break;
            }

            int others = count - 1;
            double step = (vertical ? stripRect.Height : stripRect.Width) / others;
            int n = 0;
            for (int i = 0; i < count; i++)
            {
                if (i == maximized)
                {
                    slots[i] = main;
                    continue;
                }
                slots[i] = vertical
                    ? new Rect(stripRect.X, stripRect.Y + n * step, stripRect.Width, step)
                    : new Rect(stripRect.X + n * step, stripRect.Y, step, stripRect.Height);
                n++;
            }
            return slots;
        }
    }
}
