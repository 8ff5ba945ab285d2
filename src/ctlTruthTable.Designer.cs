namespace CircuitDesigner
{
    partial class ctlTruthTable
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.txtTable = new System.Windows.Forms.RichTextBox();
            this.SuspendLayout();
            // 
            // txtTable
            // 
            this.txtTable.BackColor = System.Drawing.Color.White;
            this.txtTable.DetectUrls = false;
            this.txtTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtTable.Font = new System.Drawing.Font("Courier New", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTable.Location = new System.Drawing.Point(0, 0);
            this.txtTable.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtTable.Name = "txtTable";
            this.txtTable.ReadOnly = true;
            this.txtTable.Size = new System.Drawing.Size(322, 232);
            this.txtTable.TabIndex = 0;
            this.txtTable.Text = "";
            this.txtTable.WordWrap = false;
            // 
            // ctlTruthTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.txtTable);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "ctlTruthTable";
            this.Size = new System.Drawing.Size(322, 232);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.RichTextBox txtTable;
    }
}
