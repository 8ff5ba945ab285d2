/*
 * Input is a rectangular element with one output pin and no input pins. Render draws its box
 * centred on point, red when ShowOn is set and black otherwise. OptimizeSelfLayout first restores
 * the default pin, then moves it to whichever side of the box faces the element, or the nearest
 * bend, at the far end of the first output connection.
 */
using System;
using System.Collections.Generic;

using System.Drawing;

namespace CircuitDesigner.Elements
{
    [Serializable]
    public class Input : Element
    {
        public Input()
        {
        }
        public Input(Point point)
        {
            this.point = point;
            SetPoints();
        }
        /// <summary>
        /// Replaces the point lists with the default pin.
        /// </summary>
        private void SetPoints()
        {
            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();
            // The only pin is the middle of the right edge, as an offset from point;
            // DefaultInputPoints gets nothing, so InputPoints stays empty.
            DefaultOutputPoints.Add(new Point(extents.X / 2, 0));
            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);
        }

        public override void Render(Graphics g, bool ShowOn)
        {
            Pen pen = ShowOn ? Pens.Red : Pens.Black;
            g.DrawRectangle(pen, point.X - extents.X / 2, point.Y - extents.Y / 2, extents.X, extents.Y);
        }

        public override void OptimizeSelfLayout()
        {
            SetPoints();

            if (Outputs.Count == 0)
                return;
            // other is this element's position minus the target's; with keypoints the target is
            // the bend next to this end: the first for A, the last for B.
            Point other = Point.Subtract(point, new Size(Outputs[0].GetOther(this).point));
            if(Outputs[0].Keypoints.Count > 0)
            {
                if (this == Outputs[0].A)
                    other = Point.Subtract(point, new Size(Outputs[0].Keypoints[0]));
                if (this == Outputs[0].B)
                    other = Point.Subtract(point, new Size(Outputs[0].Keypoints[Outputs[0].Keypoints.Count-1]));
            }
            OutputPoints.Clear();
            // The larger component picks the side; ties take the vertical branch. Example: other =
            // (-30, 10) means the target lies right, so the pin goes to (extents.X / 2, 0).
            if (Math.Abs(other.X) > Math.Abs(other.Y))
            {
                if (other.X < 0)
                    OutputPoints.Add(new Point(extents.X / 2, 0));
                else
                    OutputPoints.Add(new Point(-extents.X / 2, 0));
            }
            else
            {
                if (other.Y < 0)
                    OutputPoints.Add(new Point(0, extents.Y / 2));
                else
                    OutputPoints.Add(new Point(0, -extents.Y / 2));
            }
        }
    }

}
