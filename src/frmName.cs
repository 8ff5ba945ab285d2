/*
 * Dialog for entering a name. Pressing Return or clicking OK stores the box text in the public
 * Text field and closes with an OK result. That field hides the form's Text property, so the
 * designer sets the caption through base.Text.
 */
using System;
using System.Windows.Forms;

namespace CircuitDesigner
{
    public partial class frmName : Form
    {
        public string Text = "";
        public frmName()
        {
            InitializeComponent();
            textBox1.KeyDown += new KeyEventHandler(textBox1_KeyDown);
        }

        void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Text = textBox1.Text;
                Close();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Text = textBox1.Text;
            Close();
        }
    }
}
