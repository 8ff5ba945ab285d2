/*
 * Label draws its Name centred on point in 12pt Arial and sets extents to the measured text size
 * on every Render, so extents only match the text after a draw.
 */
using System;

using System.Drawing;

namespace CircuitDesigner.Elements
{
    [Serializable]
    public class Label : Element
    {
        public Label()
        {
        }
        public Label(Point point, string text)
        {
            this.point = point;
            this.Name = text;
        }

        public override void Render(Graphics g, bool ShowOn)
        {
            Font font = new Font("Arial", 12);
            SizeF size = g.MeasureString(Name, font);
            extents = new Point((int)size.Width, (int)size.Height);
            g.DrawString(Name, font, Brushes.Black, point.X - extents.X / 2, point.Y - extents.Y / 2);
            font.Dispose();
        }
    }
}
