/*
 * Draws a circuit terminal as a rectangle with one input point and no output points. SetPoints
 * rebuilds every point list from the defaults. OptimizeSelfLayout calls it first, then replaces
 * the input with one on the left, right, top or bottom edge, whichever faces the wire that feeds
 * it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CircuitDesigner.Elements
{
	[Serializable]
	public class Output : Element
	{
		public Output() { }

		public Output(Point point)
		{
			this.point = point;
			SetPoints();
		}

		private void SetPoints()
		{
			DefaultInputPoints = new List<Point>();
			DefaultOutputPoints = new List<Point>();
			InputPoints = new List<Point>();
			OutputPoints = new List<Point>();
			DefaultInputPoints.Add(new Point(-extents.X / 2, 0)); //input is on the left
			InputPoints.AddRange(DefaultInputPoints);
			OutputPoints.AddRange(DefaultOutputPoints);
		}

		public override void Render(Graphics g, bool ShowOn)
		{
			Pen p = ShowOn ? Pens.Red : Pens.Black;
			g.DrawRectangle(p,
				point.X - (extents.X / 2), point.Y - (extents.Y / 2),
				extents.X, extents.Y);
		}

		public override void OptimizeSelfLayout()
		{
			SetPoints();
			if (Inputs.Count == 0)
				return;
			// Offset points from the wire's other element to this one, or from the wire keypoint
			// next to this end when the wire has keypoints.
			Point offset = Point.Subtract(point, new Size(Inputs[0].GetOther(this).point));
			if (Inputs[0].Keypoints.Count > 0)
			{
				if (this == Inputs[0].A)
					offset = Point.Subtract(point, new Size(Inputs[0].Keypoints[0]));
				if (this == Inputs[0].B)
					offset = Point.Subtract(point, new Size(Inputs[0].Keypoints[Inputs[0].Keypoints.Count - 1]));
			}
			InputPoints.Clear();
			// The larger axis wins and ties go vertical; for example, offset (-30, 10) means the
			// source lies to the right, so the input goes on the right edge.
			if (Math.Abs(offset.X) > Math.Abs(offset.Y))
			{
				if (offset.X < 0)
					InputPoints.Add(new Point(extents.X / 2, 0));
				else
					InputPoints.Add(new Point(-extents.X / 2, 0));
			}
			else
			{
				if (offset.Y < 0)
					InputPoints.Add(new Point(0, extents.Y / 2));
				else
					InputPoints.Add(new Point(0, -extents.Y / 2));
			}
		}
	}
}
