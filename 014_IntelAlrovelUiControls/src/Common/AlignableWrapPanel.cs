/*
 * Lays children out left to right and wraps to a new line when the next child would overflow the
 * available width, then positions each line horizontally according to HorizontalContentAlignment.
 * MeasureOverride and ArrangeOverride apply the same wrapping rule to each child's DesiredSize, so
 * the lines that arrange builds match the size that measure reported. ArrangeOverride splits the
 * children into index ranges [start, end), one per line, and ArrangeLine places each range at the
 * line's vertical offset. A child wider than the bounds always gets a line of its own.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Intel.Alrovel.UiControls.Common
{
    //this wrap panel can specify alignment of its content
    public class AlignableWrapPanel : Panel
    {
        /// <summary>
        /// AffectsArrange only: alignment moves lines sideways but never changes where lines break,
        /// so a new measure pass is not needed.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register(
            "HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(AlignableWrapPanel),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment) this.GetValue(HorizontalContentAlignmentProperty); }
            set { this.SetValue(HorizontalContentAlignmentProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var curLineSize = new Size();
            var panelSize = new Size();

            foreach (UIElement child in this.InternalChildren)
            {
                // Each child is measured against the whole panel constraint, so it may ask for up
                // to the full width and height.
                child.Measure(constraint);

                Size childSize = child.DesiredSize;

                // Line-break rule, for example with width 100 and children 40, 40, 30: 40 + 40 =
                // 80 fits, 80 + 30 = 110 does not, so the third child starts line two and the
                // panel measures 80 wide.
                if (curLineSize.Width + childSize.Width > constraint.Width)
                {
                    panelSize.Width = Math.Max(curLineSize.Width, panelSize.Width);
                    panelSize.Height += curLineSize.Height;
                    curLineSize = childSize;


                    // An oversized child is counted as a finished line by itself, and the running
                    // line is reset so the next child starts fresh.
                    if (childSize.Width > constraint.Width)
                    {
                        panelSize.Width = Math.Max(childSize.Width, panelSize.Width);
                        panelSize.Height += childSize.Height;
                        curLineSize = default(Size);
                    }
                }
                else
                {
                    curLineSize.Width += childSize.Width;
                    curLineSize.Height = Math.Max(childSize.Height, curLineSize.Height);
                }
            }

            // Folds in the last open line; with no children the result is 0 by 0.
            panelSize.Width = Math.Max(curLineSize.Width, panelSize.Width);
            panelSize.Height += curLineSize.Height;
            return panelSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Index of the first child on the current line; the line runs up to but not including
            // the current index.
            var firstInLine = 0;
            var curLineSize = new Size();
            double accumulatedHeight = 0;


            var children = InternalChildren;


            for (var i = 0; i < children.Count; i++)
            {
                Size sz = children[i].DesiredSize;

                if (curLineSize.Width + sz.Width > arrangeBounds.Width)
                {
                    // Closes the line [firstInLine, i) before i starts a new one; if the very
                    // first child overflows, this range is empty and nothing is arranged.
                    ArrangeLine(accumulatedHeight, curLineSize, arrangeBounds.Width, firstInLine, i);
                    accumulatedHeight += curLineSize.Height;
                    curLineSize = sz;

                    if (sz.Width > arrangeBounds.Width)
                    {
                        // The oversized child is arranged alone, and the next line starts after
                        // it.
                        ArrangeLine(accumulatedHeight, sz, arrangeBounds.Width, i, i + 1);
                        accumulatedHeight += sz.Height;
                        curLineSize = default(Size);
                        firstInLine = i + 1;
                    }
                    else
                    {
                        firstInLine = i;
                    }
                }
                else
                {
                    curLineSize.Width += sz.Width;
                    curLineSize.Height = Math.Max(sz.Height, curLineSize.Height);
                }
            }

            // Arranges the trailing line unless the last child was an oversized one that already
            // used up the range.
            if (firstInLine < children.Count)
            {
                ArrangeLine(accumulatedHeight, curLineSize, arrangeBounds.Width, firstInLine, children.Count);
            }

            return arrangeBounds;
        }

        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end)
        {
            double x = 0;

            if(HorizontalContentAlignment == HorizontalAlignment.Center)
            {
                x = (boundsWidth - lineSize.Width)/2;
            }
            else if (HorizontalContentAlignment == HorizontalAlignment.Right)
            {
                x = (boundsWidth - lineSize.Width);
            }

            var children = InternalChildren;
            for (var i = start; i < end; i++)
            {
                var child = children[i];

                // With Stretch, the last child on the line fills out to the right edge while the
                // others keep their desired widths; every child gets the full line height.
                if (i == end - 1 && HorizontalContentAlignment == HorizontalAlignment.Stretch)
                {
                    child.Arrange(new Rect(x, y, boundsWidth - x, lineSize.Height));
                }
                else
                {
                    child.Arrange(new Rect(x, y, child.DesiredSize.Width, lineSize.Height));
                    x += child.DesiredSize.Width;
                }
            }
        }
    }
}
