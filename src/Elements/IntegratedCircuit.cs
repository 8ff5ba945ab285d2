/*
 * Integrated circuits are boxes with a title and named input and output fields. SetPoints sizes
 * the box from measured text and spreads pins down the left and right edges. Render draws the
 * names in the same rows. IsOut reads an output's value from a truth table. Four flip-flop
 * subclasses ignore the table and keep one stored bit: UpdateTransientState changes it from the
 * inputs, and Save/RestoreTransientState copy it to and from a private field. Their InitFields
 * must run after construction, since their constructors create no fields or pins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using System.Xml.Serialization;

namespace CircuitDesigner.Elements
{
    [Serializable]
    public class IntegratedCircuit : Element
    {
        private int char_w; //ширина символа(для того чтобы выровнять названия в виджете)
        public string text = "Integrated circuit";
        /// <summary>
        /// Field i names the pin at DefaultInputPoints[i] and is paired with Inputs[i];
        /// OutputFields pairs with Outputs the same way.
        /// </summary>
        public List<string> InputFields = new List<string>();
        public List<string> OutputFields = new List<string>();
        /// <summary>
        /// Each row holds one cell per input, then one per output. In input cells 1 matches true,
        /// -1 matches either value, and any other value matches false; an output cell of 1 means
        /// true.
        /// </summary>
        public List<List<int>> TruthTable = new List<List<int>>();
        
        public IntegratedCircuit()
        {
            element = ElementType.IntegratedCircuit;
        }

        /// <summary>
        /// Returns the names whose slot is past the end of Inputs or null. Example: fields [A, B,
        /// C] with Inputs [c1, null] gives [B, C].
        /// </summary>
        public List<string> FreeInputFields()
        {
            List<string> free = new List<string>();
            for (int iter = 0; iter < InputFields.Count; iter++)
                if (iter >= Inputs.Count || Inputs[iter] == null)
                    free.Add(InputFields[iter]);
            return free;
        }

        public List<string> FreeOutputFields()
        {
            List<string> free = new List<string>();
            for (int iter = 0; iter < OutputFields.Count; iter++)
                if (iter >= Outputs.Count || Outputs[iter] == null)
                    free.Add(OutputFields[iter]);
            return free;
        }

        /// <summary>
        /// Clears the table first. GetUpperBound is inclusive, hence the &lt;= loops; a 3x4 array
        /// becomes three rows of four cells.
        /// </summary>
        public void SetTruthTable(int[,] table)
        {
            TruthTable.Clear();
            for (int iterv = 0; iterv <= table.GetUpperBound(0); iterv++)
            {
                List<int> l = new List<int>();
                for (int iterw = 0; iterw <= table.GetUpperBound(1); iterw++)
                    l.Add(table[iterv, iterw]);
                TruthTable.Add(l);
            }
        }

        public IntegratedCircuit(Point point, string text)
        {
            element = ElementType.IntegratedCircuit;
            this.point = point;
            this.text = text;
            SetPoints();
        }

        /// <summary>
        /// Width is the title width only. Height is the title height plus 5, plus one line height
        /// for each row of the longer field list, with ties using the output list. Each pin list is
        /// spread evenly over the area below the title, so the shorter list gets wider gaps.
        /// </summary>
        public void SetPoints()
        {
            Bitmap b = new Bitmap(1,1);
            Graphics g = Graphics.FromImage(b);
            Font titleFont = new Font("Arial", 12), fieldFont = new Font("Arial", 10);
            SizeF size = g.MeasureString(text, titleFont);
            extents = new Point((int)size.Width, (int)size.Height);
            extents.Y += 5;

            int y_begin = extents.Y;

            DefaultInputPoints = new List<Point>();
            DefaultOutputPoints = new List<Point>();
            InputPoints = new List<Point>();
            OutputPoints = new List<Point>();

            // charH keeps the last measured line height and stays 0 when neither side has fields.
            int charH = 0;
            if (InputFields.Count > OutputFields.Count)
                for (int iter = 0; iter < InputFields.Count; iter++)
                {
                    size = g.MeasureString(text, fieldFont);
                    extents.Y += (int)size.Height;
                    charH = (int)size.Height;
                    char_w = (int)size.Width;
                }
            else
                for (int iter = 0; iter < OutputFields.Count; iter++)
                {
                    size = g.MeasureString(text, fieldFont);
                    extents.Y += (int)size.Height;
                    charH = (int)size.Height;
                    char_w = (int)size.Width;
                }
            for (int iter = 0; iter < InputFields.Count; iter++)
            {
                // Example: y_begin 25 with two 16-pixel rows gives extents.Y 57. Pin 1 is then at
                // y = 25 + 32 * 1 / 2 = 41, and 41 + 8 - 28 = 21 relative to the centre before
                // SnapTo.
                int y = y_begin + (int)((extents.Y - y_begin) * (float)iter / InputFields.Count);
                DefaultInputPoints.Add(new Point(-extents.X / 2, ctlCircuitDisplay.SnapTo(y + charH / 2 - extents.Y / 2, 5)));
            }
            for (int iter = 0; iter < OutputFields.Count; iter++)
            {
                int y = y_begin + (int)((extents.Y - y_begin) * (float)iter / OutputFields.Count);
                DefaultOutputPoints.Add(new Point(extents.X / 2, ctlCircuitDisplay.SnapTo(y + charH / 2 - extents.Y / 2, 5)));
            }

            InputPoints.AddRange(DefaultInputPoints);
            OutputPoints.AddRange(DefaultOutputPoints);

            // The 1x1 bitmap exists only to get a Graphics for measuring, so both are disposed
            // here, with the fonts.
            titleFont.Dispose();
            fieldFont.Dispose();
            g.Dispose();
            b.Dispose();
        }

        /// <summary>
        /// y_begin is measured again with the caller's Graphics, so the rows line up with the pins
        /// only when this measurement agrees with the one in SetPoints. Input names start at the
        /// left edge; output names end at the right edge by subtracting their measured width.
        /// </summary>
        public override void Render(Graphics g, bool ShowOn)
        {
            Font titleFont = new Font("Arial", 12), fieldFont = new Font("Arial", 10);
            g.DrawString(text, titleFont, Brushes.Black, point.X - extents.X / 2, point.Y - extents.Y / 2);
            SizeF size = g.MeasureString(text, titleFont);
            int y_begin = (int)size.Height + 5;
            for (int iter = 0; iter < InputFields.Count; iter++)
            {
                int y = y_begin + (int)((extents.Y - y_begin) * (float)iter / InputFields.Count);
                g.DrawString(InputFields[iter], fieldFont, Brushes.Black, ctlCircuitDisplay.SnapTo(point.X - extents.X / 2, 5), ctlCircuitDisplay.SnapTo(point.Y - extents.Y / 2 + y, 5));
            }
            for (int iter = 0; iter < OutputFields.Count; iter++)
            {
                int y = y_begin + (int)((extents.Y - y_begin) * (float)iter / OutputFields.Count);
                size = g.MeasureString(OutputFields[iter], titleFont);
                g.DrawString(OutputFields[iter], fieldFont, Brushes.Black, ctlCircuitDisplay.SnapTo(point.X + extents.X / 2 - (int)size.Width, 5), ctlCircuitDisplay.SnapTo(point.Y - extents.Y / 2 + y, 5));
            }
            g.DrawRectangle(Pens.Black, point.X - extents.X / 2, point.Y - extents.Y / 2, extents.X, extents.Y);
            titleFont.Dispose();
            fieldFont.Dispose();
        }

        /// <summary>
        /// Returns false on an input-count mismatch, a null con, or a con not in Outputs. Rows are
        /// checked in order and the first match wins. Example: inputs (true, false) against row [1,
        /// -1, 0] match, and outindex 0 reads row[2] = 0, so the result is false. With no matching
        /// row the result is false.
        /// </summary>
        public virtual bool IsOut(List<bool> inputs, Connection con)
        {
            if (inputs.Count != InputFields.Count || con == null)
                return false;
            int outindex = Outputs.IndexOf(con);
            if (outindex == -1)
                return false;
            for (int iter = 0; iter < TruthTable.Count; iter++)
            {
                List<int> row = TruthTable[iter];
                bool equals = true;
                // Only the cells present in both the row and the inputs are compared.
                for (int iterv = 0; iterv < inputs.Count && iterv < row.Count; iterv++)
                {
                    if (row[iterv] != -1 && (row[iterv] == 1) != inputs[iterv])
                        equals = false;
                }
                if (equals)
                    return row[inputs.Count + outindex] == 1;
            }
            return false;
        }

        /// <summary>
        /// Both layout overrides are empty, so the base behaviour is not run for integrated
        /// circuits.
        /// </summary>
        public override void OptimizeSelfLayout()
        {
        }

        public override void OptimizeConnectionsLayout()
        {
        }
    }

    [Serializable]
    public class FlipFlop_JK : IntegratedCircuit
    {
        /// <summary>
        /// Value driven on Q; Q' gets the inverse.
        /// </summary>
        public bool mem_on;
        private bool saved_state;

        /// <summary>
        /// The stored bit is put back before the base restore runs; SaveTransientState mirrors this
        /// order.
        /// </summary>
        public override void RestoreTransientState()
        {
            mem_on = saved_state;
            base.RestoreTransientState();
        }

        public override void SaveTransientState()
        {
            saved_state = mem_on;
            base.SaveTransientState();
        }

        public FlipFlop_JK()
        {
            text = "JK Flip-flop";
            element = ElementType.IntegratedCircuit;
        }
        /// <summary>
        /// The names are appended, so a second call would duplicate the fields. SetPoints then
        /// rebuilds the pins for the new lists.
        /// </summary>
        public void InitFields()
        {
            InputFields.Add("R");
            InputFields.Add("S");
            InputFields.Add("Clk");
            OutputFields.Add("Q");
            OutputFields.Add("Q'");
            SetPoints();
        }

        /// <summary>
        /// Changes state only while Clk (index 2) is high and R differs from S: R clears the bit
        /// and S sets it. Equal R and S keep the stored bit.
        /// </summary>
        public override void UpdateTransientState(List<bool> inputs)
        {
            if (inputs.Count != InputFields.Count)
                return;
            if (!inputs[2])
                return;
            if (inputs[0] == inputs[1])
                return;
            if (inputs[0])
                mem_on = false;
            if (inputs[1])
                mem_on = true;
        }

        /// <summary>
        /// Uses the stored bit rather than the truth table. Outputs[1] returns the inverse; any
        /// other output, including a lone one, returns mem_on.
        /// </summary>
        public override bool IsOut(List<bool> inputs, Connection con)
        {
            if (inputs.Count != InputFields.Count || con == null)
                return false;
            int outindex = Outputs.IndexOf(con);
            if (outindex == -1)
                return false;
            if (Outputs.Count < 2)
                return mem_on;
            if (con == Outputs[1])
                return !mem_on;
            else
                return mem_on;
        }
    }

    [Serializable]
    public class FlipFlop_T : IntegratedCircuit
    {
        public bool mem_on;
        /// <summary>
        /// The T value from the previous call, used for edge detection.
        /// </summary>
        public bool in_on;
        private bool saved_state;
        private bool saved_in_on;
        public override void RestoreTransientState()
        {
            mem_on = saved_state;
            in_on = saved_in_on;
            base.RestoreTransientState();
        }

        public override void SaveTransientState()
        {
            saved_state = mem_on;
            saved_in_on = in_on;
            base.SaveTransientState();
        }

        public FlipFlop_T()
        {
            text = "T Flip-flop";
            element = ElementType.IntegratedCircuit;
        }
        public void InitFields()
        {
            InputFields.Add("T");
            OutputFields.Add("Q");
            OutputFields.Add("Q'");
            SetPoints();
        }

        /// <summary>
        /// Toggles only when T goes from false to true. Example: in_on false and T true toggles the
        /// bit; a second call with T still true does not.
        /// </summary>
        public override void UpdateTransientState(List<bool> inputs)
        {
            if (inputs.Count != InputFields.Count)
                return;

            if (inputs[0] && inputs[0] != in_on)
                mem_on = !mem_on;

            in_on = inputs[0];
        }

        public override bool IsOut(List<bool> inputs, Connection con)
        {
            if (inputs.Count != InputFields.Count || con == null)
                return false;
            int outindex = Outputs.IndexOf(con);
            if (outindex == -1)
                return false;
            if (Outputs.Count < 2)
                return mem_on;
            if (con == Outputs[1])
                return !mem_on;
            else
                return mem_on;
        }
    }

    [Serializable]
    public class FlipFlop_D : IntegratedCircuit
    {
        public bool mem_on;
        public bool in_on;
        private bool saved_state;
        private bool saved_in_on;
        public override void RestoreTransientState()
        {
            mem_on = saved_state;
            in_on = saved_in_on;
            base.RestoreTransientState();
        }

        public override void SaveTransientState()
        {
            saved_state = mem_on;
            saved_in_on = in_on;
            base.SaveTransientState();
        }

        public FlipFlop_D()
        {
            text = "D Flip-flop";
            element = ElementType.IntegratedCircuit;
        }
        public void InitFields()
        {
            InputFields.Add("D");
            InputFields.Add("Clk");
            OutputFields.Add("Q");
            OutputFields.Add("Q'");
            SetPoints();
        }

        /// <summary>
        /// While Clk is low, nothing changes, including in_on. While Clk is high, D is copied only
        /// when it differs from the D last seen on a clocked call. Example: in_on false, Clk true,
        /// D true sets mem_on true.
        /// </summary>
        public override void UpdateTransientState(List<bool> inputs)
        {
            if (inputs.Count != InputFields.Count)
                return;
            if (!inputs[1])
                return;

            if (inputs[0] != in_on)
                mem_on = inputs[0];

            in_on = inputs[0];
        }

        public override bool IsOut(List<bool> inputs, Connection con)
        {
            if (inputs.Count != InputFields.Count || con == null)
                return false;
            int outindex = Outputs.IndexOf(con);
            if (outindex == -1)
                return false;
            if (Outputs.Count < 2)
                return mem_on;
            if (con == Outputs[1])
                return !mem_on;
            else
                return mem_on;
        }
    }

    [Serializable]
    public class FlipFlop_RS : IntegratedCircuit
    {
        public bool mem_on;
        private bool saved_state;
        public override void RestoreTransientState()
        {
            mem_on = saved_state;
            base.RestoreTransientState();
        }

        public override void SaveTransientState()
        {
            saved_state = mem_on;
            base.SaveTransientState();
        }

        public FlipFlop_RS()
        {
            text = "RS Flip-flop";
            element = ElementType.IntegratedCircuit;
        }
        public void InitFields()
        {
            InputFields.Add("R");
            InputFields.Add("S");
            OutputFields.Add("Q");
            OutputFields.Add("Q'");
            SetPoints();
        }

        /// <summary>
        /// Has no clock: R alone clears the bit, S alone sets it, and equal inputs keep it.
        /// </summary>
        public override void UpdateTransientState(List<bool> inputs)
        {
            if (inputs.Count != InputFields.Count)
                return;
            if (inputs[0] == inputs[1])
                return;
            if (inputs[0])
                mem_on = false;
            if (inputs[1])
                mem_on = true;
        }

        public override bool IsOut(List<bool> inputs, Connection con)
        {
            if (inputs.Count != InputFields.Count || con == null)
                return false;
            int outindex = Outputs.IndexOf(con);
            if (outindex == -1)
                return false;
            if (Outputs.Count < 2)
                return mem_on;
            if (con == Outputs[1])
                return !mem_on;
            else
                return mem_on;
        }
    }
}
