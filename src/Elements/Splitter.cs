/*
 * Draws a fixed 10 by 10 box with one input and eight outputs, all at its centre;
 * OptimizeSelfLayout only rebuilds these points through SetPoints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CircuitDesigner.Elements
{
	[Serializable]
	public class Splitter : Element
	{
		public Splitter() { }

		public Splitter(Point point)
		{
			extents = new Point(10, 10);
			this.point = point;
			SetPoints();
		}

		private void SetPoints()
		{
			DefaultInputPoints = new List<Point>();
			DefaultOutputPoints = new List<Point>();
			InputPoints = new List<Point>();
			OutputPoints = new List<Point>();
			DefaultInputPoints.Add(new Point(0, 0));
			
			// All eight outputs share the centre offset (0, 0), so every wire attaches to the same
			// spot.
			for (int i = 0; i < 8; i++)
				DefaultOutputPoints.Add(new Point(0, 0));

			InputPoints.AddRange(DefaultInputPoints);
			OutputPoints.AddRange(DefaultOutputPoints);
		}

		public override void OptimizeSelfLayout()
		{
			// Layout does not depend on wiring, so this only sets the fixed points again.
			SetPoints();
		}

		
		public override void Render(Graphics g, bool ShowOn)
		{
			// Red marks the on state and black marks off.
			Pen p = ShowOn ? Pens.Red : Pens.Black;
			g.DrawRectangle(p,
				point.X - (extents.X / 2), point.Y - (extents.Y / 2),
				extents.X, extents.Y);
		}
	}
}
