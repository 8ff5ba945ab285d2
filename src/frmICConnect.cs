/*
 * Dialog listing the given field names. OK stores the chosen item's text in SelectedField, which
 * stays empty when nothing is selected, and closes with an OK result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CircuitDesigner
{
    public partial class frmICConnect : Form
    {
        public string SelectedField = "";
        public frmICConnect(List<string> fields)
        {
            InitializeComponent();
            foreach (string s in fields)
            {
                lstInput.Items.Add(s);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if(lstInput.SelectedIndex > -1)
            {
                SelectedField = lstInput.SelectedItem.ToString();
            }
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
    }
}
