/*
 * Edits an integrated circuit's name, input and output field names and truth table in a modal
 * dialog. The constructor fills the boxes from a given chip, or from a fresh one when null: names
 * are joined by commas, and each table row becomes one line of space-separated numbers.
 * btnOk_Click parses all boxes and publishes the results only if every row parses and has one
 * value per input and output. In that case it sets InputFields, OutputFields, Table and Name and
 * closes with DialogResult.OK, so callers read those fields after ShowDialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CircuitDesigner
{
    public partial class frmICDesigner : Form
    {
        /// <summary>
        /// These keep their empty starting values until a successful Ok; a click that fails on a
        /// bad row leaves them as they were.
        /// </summary>
        public List<string> InputFields = new List<string>();
        public List<string> OutputFields = new List<string>();
        public List<List<int>> Table = new List<List<int>>();
        /// <summary>
        /// This hides Form.Name, so the chip's title does not rename the form, which the designer
        /// sets through base.Name.
        /// </summary>
        public string Name = "";

        /// <summary>
        /// ic is the chip to modify, or null for a new one. The boxes start filled from it, and it
        /// is left unchanged: the results are new lists.
        /// </summary>
        public frmICDesigner(Elements.IntegratedCircuit ic)
        {
            InitializeComponent();
            if (ic == null) ic = new Elements.IntegratedCircuit();
            txtName.Text = ic.text;
            txtInputs.Text = string.Join(",", ic.InputFields);
            txtOutputs.Text = string.Join(",", ic.OutputFields);
            // Each row is written in the same form that btnOk_Click reads back, so {1, -1, 0}
            // becomes the line "1 -1 0".
            txtTable.Text = string.Join(Environment.NewLine, ic.TruthTable.Select(row => string.Join(" ", row)));
        }

        private static List<string> SplitNames(string names)
        {
            // Pieces are trimmed and empty ones dropped, so " A, B,," gives [A, B] and an empty
            // box gives an empty list; duplicate names are kept.
            return names.Split(',').Select(s => s.Trim()).Where(s => s != "").ToList();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            List<string> inputs = SplitNames(txtInputs.Text);
            List<string> outputs = SplitNames(txtOutputs.Text);
            List<List<int>> table = new List<List<int>>();
            // Blank and whitespace-only lines are skipped, so trailing newlines add no rows.
            foreach (string line in txtTable.Lines.Where(l => l.Trim() != ""))
            {
                List<int> row = new List<int>();
                // Spaces and tabs both separate values, and runs of them count as one separator.
                foreach (string value in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int v;
                    // Any whole number passes this check. The first value that does not parse ends
                    // the click, with nothing published and the dialog left open.
                    if (!int.TryParse(value, out v))
                    {
                        MessageBox.Show("'" + value + "' is not a whole number.", Text);
                        return;
                    }
                    row.Add(v);
                }
                // With inputs "A, B" and outputs "S,C", each row needs 2 + 2 = 4 values, so "1 1
                // 0" is rejected.
                if (row.Count != inputs.Count + outputs.Count)
                {
                    MessageBox.Show("The row '" + line + "' needs " + (inputs.Count + outputs.Count) + " values: the inputs, then the outputs.", Text);
                    return;
                }
                table.Add(row);
            }
            // The results are assigned only here, after every row has passed, so the public fields
            // never hold a half-parsed table.
            InputFields = inputs;
            OutputFields = outputs;
            Table = table;
            Name = txtName.Text;
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
    }
}
