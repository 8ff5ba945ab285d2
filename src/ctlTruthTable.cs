/*
 * Builds a text truth table for the circuit. Every combination of the Input elements' values is
 * counted through in binary, and each combination is evaluated to one bit per Output element. Rows
 * are written under a header of names. Evaluation pulls values backward from an element through
 * its input connections by recursion, with transient state saved, stepped once and restored around
 * each row. Column widths come from the names, and alternate columns are shaded gray after the
 * text is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace CircuitDesigner
{
    public partial class ctlTruthTable : UserControl
    {
        /// <summary>
        /// One Input element's current value as 0 or 1, with Index holding its position in the
        /// elements list.
        /// </summary>
        public class Input
        {
            public int IsOn = 0;
            public string Name;
            public int Index = 0;
        }

        public ctlTruthTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds one to the inputs read as a binary number, with the last input least significant,
        /// carrying leftward. Returns false once the first input overflows. Example: [0,1] becomes
        /// [1,0], and [1,1] becomes [2,0] and returns false. Needs at least one input.
        /// </summary>
        public bool IncrPerm(List<Input> inputs)
        {
            inputs[inputs.Count - 1].IsOn++;
            for (int i = inputs.Count - 1; i > 0; i--)
            {
                if (inputs[i].IsOn >= 2)
                {
                    inputs[i].IsOn = 0;
                    inputs[i - 1].IsOn++;
                }
            }
            if (inputs[0].IsOn == 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Computes the output of elements[index] by recursively evaluating the source of each
        /// input connection. connection is the wire being asked about, so an integrated circuit can
        /// answer for the right output pin. Results are not cached, so a shared source is evaluated
        /// again for each use.
        /// </summary>
        bool Circuit_IsOn(int index, bool[] IsOn, List<Elements.Element> elements, Elements.Connection connection, int depth = 0)
        {
            // Only Input elements set to 1 are marked here, so they answer true at once; every
            // other element is computed.
            if (IsOn[index])
            {
                return true;
            }
            if (depth >= 1000)          // assume if maximum depth is reached in the recursion, that it is recursive, and return false
            {
                return false;
            }
            List<bool> rinputs = new List<bool>();
            foreach (Elements.Connection c in elements[index].Inputs)
            {
                // An empty pin slot reads as false, so later inputs keep their positions.
                if (c == null)
                {
                    rinputs.Add(false);
                    continue;
                }
                Elements.Element other = c.GetOther(elements[index]);
                if(other != null)
                {
                    rinputs.Add(Circuit_IsOn(elements.IndexOf(other), IsOn, elements, c, depth+1));
                }
                
            }
            if (elements[index].element == Elements.Element.ElementType.LogicGate)
            {
                return ((Elements.LogicGate)elements[index]).Gate(rinputs);

            }
            else if (elements[index].element == Elements.Element.ElementType.IntegratedCircuit)
            {
                return ((Elements.IntegratedCircuit)(elements[index])).IsOut(rinputs, connection);
            }

            for (int i = 0; i < rinputs.Count; i++)         // default - if any of the inputs are on, output is true
            {
                if (rinputs[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Evaluates one row: marks the switched-on inputs, saves all transient state, steps each
        /// element once with its evaluated inputs, reads every Output element, then restores state.
        /// Results follow the order of Output elements in elements, which matches the header.
        /// </summary>
        public List<int> RunPerm(List<Input> inputs, List<Elements.Element> elements, List<Elements.Connection> connections)
        {
            List<int> results = new List<int>();
            
            bool[] IsOn = new bool[elements.Count];

            for (int i = 0; i < IsOn.Length; i++)
            {
                IsOn[i] = false;
            }
            for (int i = 0; i < inputs.Count; i++)
            {
                IsOn[inputs[i].Index] = (inputs[i].IsOn>0);
            }
            // save the transient state of all elements first - things like flipflops use it as a stored value inbetween updates
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].SaveTransientState();
            }
            for(int i = 0; i < elements.Count; i++)
            {
                Elements.Element t = elements[i];
                List<bool> rinputs = new List<bool>();
                foreach (Elements.Connection c in t.Inputs)
                {
                    if(c == null)
                    {
                        rinputs.Add(false);
                        continue;
                    }
                    Elements.Element other = c.GetOther(t);
                    if (other != null)
                    {
                        rinputs.Add(Circuit_IsOn(elements.IndexOf(other), IsOn, elements, c));
                    }
                }
                t.UpdateTransientState(rinputs);
            }
            for(int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(Elements.Output))
                {
                    
                    results.Add((Circuit_IsOn(i, IsOn, elements, null))?1:0);
                }
            }
            for (int i = 0; i < elements.Count; i++)
            {
                elements[i].RestoreTransientState();
            }
                
            return results;

        }

        public void Generate(List<Elements.Element> elements, List<Elements.Connection> connections)
        {
            // With nothing to evaluate, resets the selection background to the box color and shows
            // a placeholder.
            if (elements==null || connections == null || elements.Count == 0 || connections.Count == 0)
            {
                txtTable.SelectionStart = 0;
                txtTable.SelectionBackColor = txtTable.BackColor;
                txtTable.Text = "Inactive";
                return;
            }
            List<Input> inputs = new List<Input>();
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(Elements.Input))
                {
                    Input newinput = new Input();
                    newinput.Name = elements[i].Name;
                    newinput.IsOn = 0;
                    newinput.Index = i;
                    inputs.Add(newinput);
                }
            }
            // StringLengths holds one width per column: each input name, a one-character gap, then
            // each output name. The same list pads the rows and drives the shading.
            StringBuilder strBuilder = new StringBuilder();
            List<int> StringLengths = new List<int>();
            for (int i = 0; i < inputs.Count; i++)
            {
                strBuilder.Append(inputs[i].Name);
                StringLengths.Add(inputs[i].Name.Length);
            }
            strBuilder.Append(' ');
            StringLengths.Add(1);
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].GetType() == typeof(Elements.Output))
                {
                    strBuilder.Append(elements[i].Name);
                    StringLengths.Add(elements[i].Name.Length);
                }
            }
            strBuilder.AppendLine();
            int column = 0;
            // A do-while, so a circuit with no inputs still gets one row; the Count check keeps
            // IncrPerm from indexing an empty list.
            do
            {
                column = 0;
                int padding = 0;
                for (int i = 0; i < inputs.Count; i++)
                {
                    // Each value is one digit, right-aligned by padding with width minus one
                    // spaces. Example: the header "ACin S" gives the row "0  1 0" for A=0, Cin=1,
                    // S=0.
                    padding = StringLengths[column++] - 1;
                    for (int j = 0; j < padding; j++)
                    {
                        strBuilder.Append(' ');
                    }
                    strBuilder.Append(inputs[i].IsOn);
                }
                strBuilder.Append(' ');
                padding = StringLengths[column++] - 1;
                for (int j = 0; j < padding; j++)
                {
                    strBuilder.Append(' ');
                }
                List<int> outputs = RunPerm(inputs, elements, connections);
                for (int i = 0; i < outputs.Count; i++)
                {
                    padding = StringLengths[column++] - 1;
                    for (int j = 0; j < padding; j++)
                    {
                        strBuilder.Append(' ');
                    }
                    strBuilder.Append(outputs[i].ToString());
                }
                strBuilder.AppendLine();
            } while (inputs.Count > 0 && IncrPerm(inputs));
            txtTable.Text = strBuilder.ToString();
            int len = txtTable.Text.Length;
            // Walks the text line by line. At each line start it selects every column span in
            // turn, alternating gray and white, then moves i past the whole line.
            for (int i = 0; i < len; i++)
            {
                char c = txtTable.Text[i];
                if(c != '\r' && c != '\n')
                {
                    int ind = i;
                    for(int j = 0; j < StringLengths.Count; j++)
                    {
                        txtTable.SelectionStart = ind;
                        txtTable.SelectionLength = StringLengths[j];
                        ind += StringLengths[j];
                        i += StringLengths[j];
                        txtTable.SelectionBackColor = (j % 2 == 0) ? Color.FromArgb(216, 216, 216) : Color.White;
                    }

                }
            }
        }
    }
}
