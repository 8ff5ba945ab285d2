namespace CircuitDesigner
{
    partial class ctlCircuitDisplay
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.picRender = new System.Windows.Forms.PictureBox();
            this.hscroll = new System.Windows.Forms.HScrollBar();
            this.vscroll = new System.Windows.Forms.VScrollBar();
            ((System.ComponentModel.ISupportInitialize)(this.picRender)).BeginInit();
            this.SuspendLayout();
            // 
            // picRender
            // 
            this.picRender.BackColor = System.Drawing.Color.White;
            this.picRender.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picRender.Location = new System.Drawing.Point(0, 0);
            this.picRender.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.picRender.Name = "picRender";
            this.picRender.Size = new System.Drawing.Size(562, 398);
            this.picRender.TabIndex = 0;
            this.picRender.TabStop = false;
            // 
            // hscroll
            // 
            this.hscroll.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hscroll.LargeChange = 1;
            this.hscroll.Location = new System.Drawing.Point(0, 372);
            this.hscroll.Maximum = 0;
            this.hscroll.Name = "hscroll";
            this.hscroll.Size = new System.Drawing.Size(562, 26);
            this.hscroll.TabIndex = 1;
            // 
            // vscroll
            // 
            this.vscroll.Dock = System.Windows.Forms.DockStyle.Right;
            this.vscroll.LargeChange = 1;
            this.vscroll.Location = new System.Drawing.Point(536, 0);
            this.vscroll.Maximum = 0;
            this.vscroll.Name = "vscroll";
            this.vscroll.Size = new System.Drawing.Size(26, 372);
            this.vscroll.TabIndex = 2;
            // 
            // ctlCircuitDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.vscroll);
            this.Controls.Add(this.hscroll);
            this.Controls.Add(this.picRender);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "ctlCircuitDisplay";
            this.Size = new System.Drawing.Size(562, 398);
            ((System.ComponentModel.ISupportInitialize)(this.picRender)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox picRender;
        private System.Windows.Forms.HScrollBar hscroll;
        private System.Windows.Forms.VScrollBar vscroll;
    }
}
