/*
 * Holds the circuit's data model: elements placed by a center point with pin offsets, and
 * connections that join an output pin of one element to an input pin of another along optional
 * bend points. A Connection registers itself in both elements' Outputs and Inputs lists when it is
 * built. The index it occupies there picks the pin offset in OutputPoints or InputPoints, so list
 * order and pin order must stay matched. Connection geometry (length, hit distance, nearest point,
 * drawing) is rebuilt on each call from those indices plus the element positions. It yields an
 * empty result, or draws nothing, when either end is missing or no longer lists the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;

namespace CircuitDesigner.Elements
{
    /// <summary>
    /// Base for every placeable part; the XmlInclude list lets XmlSerializer write and read the
    /// listed subtypes through Element-typed references. The Inputs and Outputs links here and each
    /// Connection's A and B are excluded from XML, so positions, pin offsets, names, flags and bend
    /// points are written but not which elements are joined.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(FlipFlop_JK))]
    [XmlInclude(typeof(FlipFlop_T))]
    [XmlInclude(typeof(GateNot))]
    [XmlInclude(typeof(GateOr))]
    [XmlInclude(typeof(FlipFlop_RS))]
    [XmlInclude(typeof(FlipFlop_D))]
    [XmlInclude(typeof(GateXor))]
    [XmlInclude(typeof(IntegratedCircuit))]
    [XmlInclude(typeof(Element))]
    [XmlInclude(typeof(GateAnd))]
    [XmlInclude(typeof(GateNand))]
    [XmlInclude(typeof(Input))]
    [XmlInclude(typeof(LogicGate))]
    [XmlInclude(typeof(Output))]
    [XmlInclude(typeof(Splitter))]
    [XmlInclude(typeof(Label))]
    public class Element
    {
        /// <summary>
        /// Only LogicGate and IntegratedCircuit get special handling in Disconnect and in
        /// truth-table evaluation; any other value, Unknown included, takes the default path there.
        /// </summary>
        public enum ElementType
        {
            Unknown = 0,
            LogicGate,
            IntegratedCircuit
        }

        public ElementType element = ElementType.Unknown;
        public string Name = "";
        public bool IsOn = false;

        /// <summary>
        /// Center of the element in canvas coordinates; Select treats it as the middle of the hit
        /// box, and pin offsets are added to it.
        /// </summary>
        public System.Drawing.Point point = System.Drawing.Point.Empty;
        /// <summary>
        /// Full width and height of the hit box; Select uses half of each on every side of point.
        /// </summary>
        public System.Drawing.Point extents = new System.Drawing.Point(30, 30);

        protected List<System.Drawing.Point> DefaultInputPoints = new List<Point>();        // the default relative in/out points
        protected List<System.Drawing.Point> DefaultOutputPoints = new List<Point>();

        /// <summary>
        /// Pin offsets relative to point. Entry i is the pin for Inputs[i], and OutputPoints[i] is
        /// the pin for Outputs[i], which is how Connection locates its ends.
        /// </summary>
        public List<System.Drawing.Point> InputPoints = new List<Point>();       // the relative in/out points
        public List<System.Drawing.Point> OutputPoints = new List<Point>();


        /// <summary>
        /// Connections attached at each pin, indexed like InputPoints and OutputPoints. A slot can
        /// hold null where a connection was built at a higher index or an integrated circuit's pin
        /// was disconnected.
        /// </summary>
        [XmlIgnore]
        public List<Connection> Inputs = new List<Connection>();
        [XmlIgnore]
        public List<Connection> Outputs = new List<Connection>();


        public virtual void Render(System.Drawing.Graphics g, bool ShowOn)
        {

        }

        /// <summary>
        /// Inclusive box test with integer halving: with point (100, 50) and extents (30, 30), X
        /// from 85 to 115 and Y from 35 to 65 hit. An odd extent of 31 also halves to 15.
        /// </summary>
        public bool Select(System.Drawing.Point p)
        {
            return ((p.X >= point.X - (extents.X / 2)) &&
                    (p.Y >= point.Y - (extents.Y / 2)) &&
                    (p.X <= point.X + (extents.X / 2)) &&
                    (p.Y <= point.Y + (extents.Y / 2)));
        }

        /// <summary>
        /// Empty hooks for stateful parts. The truth table calls SaveTransientState on all
        /// elements, then UpdateTransientState with each element's evaluated inputs, then
        /// RestoreTransientState, so an override can advance stored state for one evaluation and
        /// roll it back afterward.
        /// </summary>
        public virtual void UpdateTransientState(List<bool> inputs)
        {
        }

        public virtual void SaveTransientState()
        {
        }

        public virtual void RestoreTransientState()
        {
        }

        public virtual void OptimizeSelfLayout()
        {
        }

        /// <summary>
        /// layout input connections, so they connect to where they are the closest to. Not hugely efficient... it's N squared, where N is the number of connections
        /// </summary>
        public virtual void OptimizeConnectionsLayout()
        {
            // Pairwise pass over input pins: for each pair i < j, try swapping which connection
            // sits on which pin, and keep the swap when it lowers the summed squared distances.
            for (int i = 0; i < Inputs.Count; i++)
            {
                if (Inputs[i] != null)
                {
                    for (int j = i + 1; j < Inputs.Count; j++)
                    {
                        if ((i != j) && (Inputs[j] != null))
                        {
                            Point io1_p = Inputs[i].GetOther(this).point;
                            Point io2_p = Inputs[j].GetOther(this).point;
                            // When a connection has bend points, measure from the bend point
                            // nearest this element instead of the far element's center: the first
                            // one when this element is A, the last when it is B.
                            if (Inputs[i].Keypoints.Count > 0)
                            {
                                if (this == Inputs[i].A)
                                {
                                    io1_p = Inputs[i].Keypoints[0];
                                }
                                if (this == Inputs[i].B)
                                {
                                    io1_p = Inputs[i].Keypoints[Inputs[i].Keypoints.Count - 1];
                                }
                            }
                            if (Inputs[j].Keypoints.Count > 0)
                            {
                                if (this == Inputs[j].A)
                                {
                                    io2_p = Inputs[j].Keypoints[0];
                                }
                                if (this == Inputs[j].B)
                                {
                                    io2_p = Inputs[j].Keypoints[Inputs[j].Keypoints.Count - 1];
                                }
                            }
                            // Pin positions are offset plus point. Example with point (0,0), pin i
                            // at (0,-10), pin j at (0,10), and far ends at (-50,20) and (-50,-20):
                            // the current sum is 3400 + 3400 = 6800 and the swapped sum is 2600 +
                            // 2600 = 5200, so the two connections trade pins.
                            Point diff1 = Point.Subtract(io1_p, new Size(Point.Add(InputPoints[i], new Size(point))));
                            Point diff2 = Point.Subtract(io2_p, new Size(Point.Add(InputPoints[j], new Size(point))));
                            Point diff3 = Point.Subtract(io1_p, new Size(Point.Add(InputPoints[j], new Size(point))));
                            Point diff4 = Point.Subtract(io2_p, new Size(Point.Add(InputPoints[i], new Size(point))));
                            float sum1 = diff1.X * diff1.X + diff1.Y * diff1.Y + diff2.X * diff2.X + diff2.Y * diff2.Y;
                            float sum2 = diff3.X * diff3.X + diff3.Y * diff3.Y + diff4.X * diff4.X + diff4.Y * diff4.Y;

                            if (sum2 < sum1)
                            {
                                Connection c = Inputs[j];
                                Inputs[j] = Inputs[i];
                                Inputs[i] = c;
                                // Stepping j back re-tests the same pair after the swap. The two
                                // sums are then exchanged, so the strict less-than fails and the
                                // loop moves on.
                                j--;
                            }
                        }
                    }
                }
            }
            // Output pins are compared over every ordered pair, with j starting at 0. Distances
            // use only the far element's center, without bend points.
            for (int i = 0; i < Outputs.Count; i++)
            {
                if (Outputs[i] != null)
                {
                    for (int j = 0; j < Outputs.Count; j++)
                    {
                        if ((i != j) && (Outputs[j] != null))
                        {
                            Point io1_p = Outputs[i].GetOther(this).point;
                            Point io2_p = Outputs[j].GetOther(this).point;
                            Point diff1 = Point.Subtract(io1_p, new Size(Point.Add(OutputPoints[i], new Size(point))));
                            Point diff2 = Point.Subtract(io2_p, new Size(Point.Add(OutputPoints[j], new Size(point))));
                            Point diff3 = Point.Subtract(io1_p, new Size(Point.Add(OutputPoints[j], new Size(point))));
                            Point diff4 = Point.Subtract(io2_p, new Size(Point.Add(OutputPoints[i], new Size(point))));
                            float sum1 = diff1.X * diff1.X + diff1.Y * diff1.Y + diff2.X * diff2.X + diff2.Y * diff2.Y;
                            float sum2 = diff3.X * diff3.X + diff3.Y * diff3.Y + diff4.X * diff4.X + diff4.Y * diff4.Y;

                            if (sum2 < sum1)
                            {
                                Connection c = Outputs[j];
                                Outputs[j] = Outputs[i];
                                Outputs[i] = c;
                                j--;
                            }
                        }
                    }
                }
            }
        }
    }

    [Serializable]
    public abstract class LogicGate : Element
    {
        /// <summary>
        /// Maps the input values, in pin order, to the single output value; the truth table calls
        /// it for elements whose element field is LogicGate.
        /// </summary>
        public abstract bool Gate(List<bool> inputs);
    }

    /// <summary>
    /// A wire from an output pin of A to an input pin of B, routed through Keypoints. CompareTo
    /// orders connections by their straight pin-to-pin length.
    /// </summary>
    [Serializable]
    public class Connection : IComparable
    {
        /// <summary>
        /// The ends are kept out of XML, so a deserialized connection starts with null ends, and
        /// every geometry method returns its empty result while either end is null.
        /// </summary>
        [XmlIgnore]
        public Element A = null;
        [XmlIgnore]
        public Element B = null;
        public bool IsOn = false;
        /// <summary>
        /// Bend points in absolute canvas coordinates, ordered from A's pin to B's pin. Render and
        /// the distance methods use them as is, without adding either element's position.
        /// </summary>
        public List<System.Drawing.Point> Keypoints = new List<Point>();

        public Connection()
        {
        }

        /// <summary>
        /// Registers this connection on A's output list and B's input list, then stores the ends.
        /// An index of -1 appends. Otherwise the list is padded with nulls up to that index and the
        /// slot is overwritten: with Outputs holding 1 entry and AIndex 3, slots 1 to 3 are added
        /// and slot 3 is set.
        /// </summary>
        public Connection(Element A, Element B, int AIndex, int BIndex)
        {
            if (AIndex == -1)
            {
                A.Outputs.Add(this);
            }
            else
            {
                while (A.Outputs.Count <= AIndex)
                {
                    A.Outputs.Add(null);
                }
                A.Outputs[AIndex] = this;
            }
            if (BIndex == -1)
            {
                B.Inputs.Add(this);
            }
            else
            {
                while (B.Inputs.Count <= BIndex)
                {
                    B.Inputs.Add(null);
                }
                B.Inputs[BIndex] = this;
            }

            this.A = A;
            this.B = B;
        }

        /// <summary>
        /// Squared straight-line distance between the two pins, ignoring bend points; 0 when
        /// detached. Example: pins at (10,0) and (40,40) give 30² + 40² = 2500.
        /// </summary>
        private float LengthSq()
        {
            if ((A == null) || (B == null))
            {
                return 0.0f;
            }
            int A_index = A.Outputs.IndexOf(this);
            int B_index = B.Inputs.IndexOf(this);
            if ((A_index == -1) || (B_index == -1))
            {
                return 0.0f;
            }
            Point io1_p = A.OutputPoints[A_index];
            io1_p.X += A.point.X;
            io1_p.Y += A.point.Y;
            Point io2_p = B.InputPoints[B_index];
            io2_p.X += B.point.X;
            io2_p.Y += B.point.Y;
            Point vect = Point.Subtract(io1_p, new Size(io2_p));
            return(vect.X * vect.X + vect.Y * vect.Y);
        }

        /// <summary>
        /// Finds the point on the wire nearest pt by walking each segment from A's pin through the
        /// bend points to B's pin. It writes through previndex the Keypoints index where a new bend
        /// point would be inserted there. It starts from A's pin and MaxValue, so only a closer
        /// candidate replaces them.
        /// </summary>
        public Point ClosestPt(System.Drawing.Point pt, ref int previndex)
        {
            if ((A == null) || (B == null))
            {
                return Point.Empty;
            }
            int A_index = A.Outputs.IndexOf(this);
            int B_index = B.Inputs.IndexOf(this);
            if ((A_index == -1) || (B_index == -1))
            {
                return Point.Empty;
            }
            Point io1_p = A.OutputPoints[A_index];
            io1_p.X += A.point.X;
            io1_p.Y += A.point.Y;
            Point io2_p = B.InputPoints[B_index];
            io2_p.X += B.point.X;
            io2_p.Y += B.point.Y;

            List<Point> points = new List<Point>();
            points.Add(io1_p);
            points.AddRange(Keypoints);
            points.Add(io2_p);

            float MinDist = float.MaxValue;
            Point SelectedPoint = io1_p;

            for (int k = 0; k < points.Count - 1; k++)
            {
                Point a = points[k];
                Point b = points[k + 1];

                Point ab = Point.Subtract(a, new Size(b));
                Point ap = Point.Subtract(pt, new Size(a));
                Point abOrig = Point.Subtract(b, new Size(a));
                // proj is where pt falls along the segment, as a fraction of its length. At or
                // below 0 the nearest point is a, at or above 1 it is b, and between them it is
                // the foot of the perpendicular.
                float proj = (((float)ap.X * (float)abOrig.X) + ((float)ap.Y * (float)abOrig.Y)) / (float)(abOrig.X * abOrig.X + abOrig.Y * abOrig.Y);
                if (proj <= 0.0f)
                {
                    float d = (ap.X * ap.X) + (ap.Y * ap.Y);
                    float dist = (float)Math.Sqrt(d);
                    if (dist < MinDist)
                    {
                        MinDist = dist;
                        SelectedPoint = a;
                        // previndex is the keypoint insertion index that puts a new bend point
                        // after a. IndexOf returns -1 for the pin endpoint io1_p, which gives 0; the far
                        // pin io2_p gives the end of the list.
                        previndex = Keypoints.IndexOf(a) + 1;
                    }
                }
                else if (proj >= 1.0f)
                {
                    ap = Point.Subtract(pt, new Size(b));
                    float d = (ap.X * ap.X) + (ap.Y * ap.Y);
                    float dist = (float)Math.Sqrt(d);
                    if (dist < MinDist)
                    {
                        MinDist = dist;
                        SelectedPoint = b;
                        // On the last segment b is B's pin, which is not in Keypoints, so
                        // insertion goes at the end of the list.
                        previndex = (k == points.Count - 2) ? Keypoints.Count : Keypoints.IndexOf(b) + 1;
                    }
                }
                else
                {
                    // The absolute dot product of ap with the segment's unit normal is the
                    // perpendicular distance. Example: for segment (0,0) to (10,0) and pt (4,3),
                    // proj is 0.4, the distance is 3, and the selected point is (4,0).
                    PointF norm = new Point(-(ab.Y), ab.X);
                    float mag = (float)Math.Sqrt(norm.X * norm.X + norm.Y * norm.Y);
                    norm.X /= mag;
                    norm.Y /= mag;
                    float dProj = ap.X * norm.X + ap.Y * norm.Y;
                    float uDist = Math.Abs(dProj);
                    if (uDist < MinDist)
                    {
                        MinDist = Math.Min(MinDist, uDist);
                        SelectedPoint = new Point((int)(a.X + (proj * (float)(b.X - a.X))), (int)(a.Y + (proj * (float)(b.Y - a.Y))));
                        // The new bend point goes right after a, between a and b in Keypoints.
                        previndex = Keypoints.IndexOf(a) + 1;
                    }
                }
            }
            return (SelectedPoint);
        }

        /// <summary>
        /// Same segment walk as ClosestPt, but returns only the smallest distance from pt to the
        /// wire, for hit testing; 0 when detached.
        /// </summary>
        public float Dist(System.Drawing.Point pt)
        {
            if ((A == null) || (B == null))
            {
                return 0.0f;
            }
            int A_index = A.Outputs.IndexOf(this);
            int B_index = B.Inputs.IndexOf(this);
            if ((A_index == -1) || (B_index == -1))
            {
                return 0.0f;
            }
            Point io1_p = A.OutputPoints[A_index];
            io1_p.X += A.point.X;
            io1_p.Y += A.point.Y;
            Point io2_p = B.InputPoints[B_index];
            io2_p.X += B.point.X;
            io2_p.Y += B.point.Y;

            List<Point> points = new List<Point>();
            points.Add(io1_p);
            points.AddRange(Keypoints);
            points.Add(io2_p);

            float MinDist = float.MaxValue;

            for (int k = 0; k < points.Count -1; k++)
            {
                Point a = points[k];
                Point b = points[k + 1];

                Point ab = Point.Subtract(a, new Size(b));                                   

                Point ap = Point.Subtract(pt, new Size(a));                
                Point abOrig = Point.Subtract(b, new Size(a));
                float proj = (((float)ap.X * (float)abOrig.X) + ((float)ap.Y * (float)abOrig.Y)) / (float)(abOrig.X*abOrig.X + abOrig.Y*abOrig.Y);
                if (proj <= 0.0f)
                {
                    float d = (ap.X * ap.X) + (ap.Y * ap.Y);
                    // A point sitting exactly on a vertex gives a zero distance, which counts as a hit.
                    MinDist = Math.Min(MinDist, (float)Math.Sqrt(d));
                }
                else if (proj >= 1.0f)
                {
                    ap = Point.Subtract(pt, new Size(b));
                    float d = (ap.X * ap.X) + (ap.Y * ap.Y);
                    MinDist = Math.Min(MinDist, (float)Math.Sqrt(d));
                }
                else
                {
                    PointF norm = new Point(-(ab.Y), ab.X);
                    float mag = (float)Math.Sqrt(norm.X * norm.X + norm.Y * norm.Y);
                    // A zero-length segment makes proj 0/0, which is NaN and fails both earlier
                    // tests. Its normal also has zero length, so the segment is skipped rather
                    // than divided by. If every segment is skipped, the result stays
                    // float.MaxValue.
                    if (mag < 0.0001f)
                    {
                        continue;
                    }
                    norm.X /= mag;
                    norm.Y /= mag;
                    float dProj = ap.X * norm.X + ap.Y * norm.Y;
                    MinDist=Math.Min(MinDist, Math.Abs(dProj));
                }
            }
            return MinDist;
            
        }

        /// <summary>
        /// Draws in red when ShowOn is set and in black otherwise. Bend points get 4-pixel squares,
        /// then the wire runs pin to bend points to pin.
        /// </summary>
        public void Render(System.Drawing.Graphics g, bool ShowOn)
        {
            if ((A == null) || (B == null))
            {
                return;
            }
            int A_index = A.Outputs.IndexOf(this);
            int B_index = B.Inputs.IndexOf(this);
            if ((A_index == -1) || (B_index == -1))
            {
                return;
            }
            Point io1_p = A.OutputPoints[A_index];
            io1_p.X += A.point.X;
            io1_p.Y += A.point.Y;
            Point io2_p = B.InputPoints[B_index];
            io2_p.X += B.point.X;
            io2_p.Y += B.point.Y;
            Pen p = ShowOn ? Pens.Red : Pens.Black;
            if (Keypoints == null || Keypoints.Count == 0)
            {
                g.DrawLine(p, io1_p, io2_p);
            }
            else
            {
                for (int i = 0; i < Keypoints.Count; i++)
                {
                    g.FillRectangle(Brushes.Black, Keypoints[i].X - 2, Keypoints[i].Y - 2, 4, 4);
                }
                g.DrawLine(p, io1_p, Keypoints[0]);
                for (int i = 0; i < Keypoints.Count - 1; i++)
                {
                    g.DrawLine(p, Keypoints[i], Keypoints[i+1]);
                }
                g.DrawLine(p, Keypoints[Keypoints.Count - 1], io2_p);
            }
        }

        /// <summary>
        /// Returns B when given A, and A for any other argument, including an element that is
        /// neither end.
        /// </summary>
        public Element GetOther(Element x)
        {
            if (A == x)
            {
                return B;
            }
            return A;
        }


        /// <summary>
        /// Detaches this connection from both ends. Integrated circuits keep the slot as null, so
        /// their other pins keep their indices and pin offsets. Other elements remove it from both
        /// lists, which shifts later connections down one pin.
        /// </summary>
        public void Disconnect()
        {
            if (A.element == Element.ElementType.IntegratedCircuit)
            {
                int index = A.Outputs.IndexOf(this);
                if(index > -1)
                {
                    A.Outputs[index] = null;
                }
            }
            else
            {
                A.Outputs.Remove(this);
                A.Inputs.Remove(this);
            }
            if (B.element == Element.ElementType.IntegratedCircuit)
            {
                int index = B.Inputs.IndexOf(this);
                if (index > -1)
                {
                    B.Inputs[index] = null;
                }
            }
            else
            {
                B.Outputs.Remove(this);
                B.Inputs.Remove(this);
            }
        }

        /// <summary>
        /// A sort puts longer connections first; equal lengths compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            Connection other = (Connection)obj;
            if(other.LengthSq() > this.LengthSq())
            {
                return 1;
            }
            if(other.LengthSq() == this.LengthSq())
            {
                return 0;
            }
            return -1;
        }
    }
}   
