/*
 * Logic gates that share one pattern. The positioned constructor sets the element type and centre,
 * then a private SetPoints builds pin offsets from extents relative to the centre.
 * OptimizeSelfLayout simply restores those defaults, Render draws the symbol around point in red
 * when ShowOn is set, and Gate computes the output from the input list. The starting value of
 * extents comes from the base class; NAND and NOT widen it before SetPoints so their bubble fits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CircuitDesigner.Elements
{
    [Serializable]
    public class GateAnd : LogicGate
    {
        public GateAnd()
        {
        }
        public GateAnd(Point point)
        {
            element = ElementType.LogicGate;
            this.point = point;
            SetPoints();
        }
        private void SetPoints()
        {
            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();
            // The four inputs are added as top corner, bottom corner, quarter above and quarter
            // below the centre, in that order rather than top to bottom. Connections that pick
            // pins by index get this order.
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 4));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 4));
            DefaultOutputPoints.Add(new Point(extents.X / 2, 0));
            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);
        }

        public override void OptimizeSelfLayout()
        {
            SetPoints();
        }

        /// <summary>
        /// The back edge and the top and bottom lines reach half the width. The curve then forms
        /// the rounded front, peaking 5 pixels short of the right edge.
        /// </summary>
        public override void Render(Graphics g, bool ShowOn)
        {
            Point p = new Point(point.X - extents.X / 2, point.Y - extents.Y / 2);
            Pen pen = ShowOn ? Pens.Red : Pens.Black;
            g.DrawLine(pen, p.X, p.Y, p.X + extents.X / 2, p.Y);
            g.DrawLine(pen, p.X, p.Y, p.X, p.Y + extents.Y);
            g.DrawLine(pen, p.X, p.Y + extents.Y, p.X + extents.X / 2, p.Y + extents.Y);
            g.DrawCurve(pen, new Point[] { new Point(p.X + extents.X / 2 - 1, p.Y), new Point(p.X + extents.X - 5, p.Y + extents.Y / 4), new Point(p.X + extents.X - 5, p.Y + 3 * extents.Y / 4), new Point(p.X + extents.X / 2 - 1, p.Y + extents.Y) }, 1f);
        }

        /// <summary>
        /// An empty list returns true.
        /// </summary>
        public override bool Gate(List<bool> inputs)
        {
            foreach (bool input in inputs)
                if (!input)
                    return false;
            return true;
        }
    }

    [Serializable]
    public class GateNand : LogicGate
    {
        public GateNand()
        {
        }
        public GateNand(Point point)
        {
            element = ElementType.LogicGate;
            this.point = point;
            // The widening happens only in this constructor; the parameterless one leaves extents
            // unchanged.
            extents.X += 5;
            SetPoints();
        }
        private void SetPoints()
        {
            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 4));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 4));
            // The output sits 5 pixels past the half-width, to the right of the bubble drawn in
            // Render.
            DefaultOutputPoints.Add(new Point(extents.X / 2 + 5, 0));
            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);
        }

        public override void OptimizeSelfLayout()
        {
            SetPoints();
        }

        public override void Render(Graphics g, bool ShowOn)
        {
            int w = extents.X / 2;
            Point p = new Point(point.X - extents.X / 2, point.Y - extents.Y / 2);
            Pen pen = ShowOn ? Pens.Red : Pens.Black;
            g.DrawLine(pen, p.X, p.Y, p.X + w, p.Y);
            g.DrawLine(pen, p.X, p.Y, p.X, p.Y + extents.Y);
            g.DrawLine(pen, p.X, p.Y + extents.Y, p.X + w, p.Y + extents.Y);
            // A 10x10 bubble centred vertically, its left side 9 pixels inside the right edge; the
            // front curve stops 10 pixels short to make room for it.
            g.DrawEllipse(pen, p.X + extents.X - 9, p.Y + extents.Y / 2 - 5, 10, 10);
            g.DrawCurve(pen, new Point[] { new Point(p.X + extents.X / 2 - 1, p.Y), new Point(p.X + extents.X - 10, p.Y + extents.Y / 4), new Point(p.X + extents.X - 10, p.Y + 3 * extents.Y / 4), new Point(p.X + extents.X / 2 - 1, p.Y + extents.Y) }, 1f);
        }
        
        public override bool Gate(List<bool> inputs)
        {
            // An empty list returns false.
            foreach (bool input in inputs)
                if (!input)
                    return true;
            return false;
        }
    }

    [Serializable]
    public class GateNot : LogicGate
    {
        public GateNot()
        {
        }
        public GateNot(Point point)
        {
            element = ElementType.LogicGate;
            extents.X += 10;
            this.point = point;
            SetPoints();
        }
        private void SetPoints()
        {
            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();
            DefaultInputPoints.Add(new Point(-extents.X / 2, 0));
            DefaultOutputPoints.Add(new Point(extents.X / 2, 0));
            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);
        }

        public override void OptimizeSelfLayout()
        {
            SetPoints();
        }

        public override void Render(Graphics g, bool ShowOn)
        {
            // The triangle's tip is w / 2 from the back edge, with w = extents.X / 2 + 30, and the
            // bubble starts at that tip.
            int w = extents.X / 2 + 30;
            Point p = new Point(point.X - extents.X / 2, point.Y - extents.Y / 2);
            Pen pen = ShowOn ? Pens.Red : Pens.Black;
            g.DrawLine(pen, p.X, p.Y, p.X, p.Y + extents.Y);
            g.DrawLine(pen, p.X, p.Y, p.X + w / 2, p.Y + extents.Y / 2);
            g.DrawLine(pen, p.X, p.Y + extents.Y, p.X + w / 2, p.Y + extents.Y / 2);
            g.DrawEllipse(pen, p.X + w / 2, p.Y + extents.Y / 2 - 5, 10, 10);
        }
        
        /// <summary>
        /// Only the first input is read; an empty list returns false.
        /// </summary>
        public override bool Gate(List<bool> inputs)
        {
            foreach (bool input in inputs)
                return !input;
            return false;
        }
    }

    [Serializable]
    public class GateOr : LogicGate
    {
        public GateOr()
        {
        }
        public GateOr(Point point)
        {
            element = ElementType.LogicGate;
            this.point = point;
            SetPoints();
        }
        private void SetPoints()
        {
            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 4));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 4));
            DefaultOutputPoints.Add(new Point(extents.X / 2, 0));
            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);
        }

        public override void OptimizeSelfLayout()
        {
            SetPoints();
        }

        public override void Render(Graphics g, bool ShowOn)
        {
            Point p = new Point(point.X - extents.X / 2, point.Y - extents.Y / 2);
            Pen pen = ShowOn ? Pens.Red : Pens.Black;
            g.DrawLine(pen, p.X, p.Y, p.X + extents.X / 2, p.Y);
            g.DrawLine(pen, p.X, p.Y + extents.Y, p.X + extents.X / 2, p.Y + extents.Y);
            g.DrawCurve(pen, new Point[] { new Point(p.X + extents.X / 2 - 1, p.Y), new Point(p.X + extents.X - 5, p.Y + extents.Y / 4), new Point(p.X + extents.X - 5, p.Y + 3 * extents.Y / 4), new Point(p.X + extents.X / 2 - 1, p.Y + extents.Y) }, 1f);
            // The concave back edge bows inward by a quarter of the width.
            g.DrawCurve(pen, new Point[] { new Point(p.X - 1, p.Y), new Point(p.X + extents.X / 4, p.Y + extents.Y / 2), new Point(p.X, p.Y + extents.Y) }, 1f);
        }
        
        public override bool Gate(List<bool> inputs)
        {
            // An empty list returns false.
            foreach (bool input in inputs)
                if (input)
                    return true;
            return false;
        }
    }

    [Serializable]
    public class GateXor : LogicGate
    {
        public GateXor()
        {
        }
        public GateXor(Point point)
        {
            element = ElementType.LogicGate;
            this.point = point;
            SetPoints();
        }
        private void SetPoints()
        {
            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();
            // Two inputs only, at the top and bottom corners of the back edge.
            DefaultInputPoints.Add(new Point(-extents.X / 2, -extents.Y / 2));
            DefaultInputPoints.Add(new Point(-extents.X / 2, extents.Y / 2));
            DefaultOutputPoints.Add(new Point(extents.X / 2, 0));
            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);
        }

        public override void OptimizeSelfLayout()
        {
            SetPoints();
        }

        public override void Render(Graphics g, bool ShowOn)
        {
            Point p = new Point(point.X - extents.X / 2, point.Y - extents.Y / 2);
            Pen pen = ShowOn ? Pens.Red : Pens.Black;
            g.DrawLine(pen, p.X, p.Y, p.X + extents.X / 2, p.Y);
            g.DrawLine(pen, p.X, p.Y + extents.Y, p.X + extents.X / 2, p.Y + extents.Y);
            g.DrawCurve(pen, new Point[] { new Point(p.X + extents.X / 2 - 1, p.Y), new Point(p.X + extents.X - 5, p.Y + extents.Y / 4), new Point(p.X + extents.X - 5, p.Y + 3 * extents.Y / 4), new Point(p.X + extents.X / 2 - 1, p.Y + extents.Y) }, 1f);
            g.DrawCurve(pen, new Point[] { new Point(p.X - 1, p.Y), new Point(p.X + extents.X / 4, p.Y + extents.Y / 2), new Point(p.X, p.Y + extents.Y) }, 1f);
            // The second back curve is the first one shifted 3 pixels right.
            g.DrawCurve(pen, new Point[] { new Point(p.X - 1 + 3, p.Y), new Point(p.X + extents.X / 4 + 3, p.Y + extents.Y / 2), new Point(p.X + 3, p.Y + extents.Y) }, 1f);
        }

        public override bool Gate(List<bool> inputs)
        {
            // Any count other than two returns false.
            if (inputs.Count != 2)
                return false;
            return inputs[0] != inputs[1];
        }
    }
}
