namespace CircuitDesigner
{
    partial class frmMain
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
            this.circuitDisplay = new CircuitDesigner.ctlCircuitDisplay();
            this.truthTable = new CircuitDesigner.ctlTruthTable();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSaveImage = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMode = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuBuild = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuUse = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCircuit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCleanUp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuZoomIn = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuZoomReset = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // circuitDisplay
            // 
            this.circuitDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.circuitDisplay.Location = new System.Drawing.Point(0, 24);
            this.circuitDisplay.Name = "circuitDisplay";
            this.circuitDisplay.Size = new System.Drawing.Size(678, 537);
            this.circuitDisplay.TabIndex = 0;
            // 
            // truthTable
            // 
            this.truthTable.Dock = System.Windows.Forms.DockStyle.Right;
            this.truthTable.Location = new System.Drawing.Point(678, 24);
            this.truthTable.Name = "truthTable";
            this.truthTable.Size = new System.Drawing.Size(322, 537);
            this.truthTable.TabIndex = 1;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuMode,
            this.mnuCircuit,
            this.mnuView});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1000, 24);
            this.menuStrip1.TabIndex = 2;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNew,
            this.mnuOpen,
            this.mnuSave,
            this.mnuSaveImage,
            this.mnuExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Text = "File";
            // 
            // mnuNew
            // 
            this.mnuNew.Name = "mnuNew";
            this.mnuNew.Text = "New";
            this.mnuNew.Click += new System.EventHandler(this.mnuNew_Click);
            // 
            // mnuOpen
            // 
            this.mnuOpen.Name = "mnuOpen";
            this.mnuOpen.Text = "Open...";
            this.mnuOpen.Click += new System.EventHandler(this.mnuOpen_Click);
            // 
            // mnuSave
            // 
            this.mnuSave.Name = "mnuSave";
            this.mnuSave.Text = "Save...";
            this.mnuSave.Click += new System.EventHandler(this.mnuSave_Click);
            // 
            // mnuSaveImage
            // 
            this.mnuSaveImage.Name = "mnuSaveImage";
            this.mnuSaveImage.Text = "Save image...";
            this.mnuSaveImage.Click += new System.EventHandler(this.mnuSaveImage_Click);
            // 
            // mnuExit
            // 
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.Text = "Exit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // mnuMode
            // 
            this.mnuMode.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuBuild,
            this.mnuUse});
            this.mnuMode.Name = "mnuMode";
            this.mnuMode.Text = "Mode";
            // 
            // mnuBuild
            // 
            this.mnuBuild.Name = "mnuBuild";
            this.mnuBuild.Text = "Build";
            this.mnuBuild.Click += new System.EventHandler(this.mnuBuild_Click);
            // 
            // mnuUse
            // 
            this.mnuUse.Name = "mnuUse";
            this.mnuUse.Text = "Use";
            this.mnuUse.Click += new System.EventHandler(this.mnuUse_Click);
            // 
            // mnuCircuit
            // 
            this.mnuCircuit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCleanUp});
            this.mnuCircuit.Name = "mnuCircuit";
            this.mnuCircuit.Text = "Circuit";
            // 
            // mnuCleanUp
            // 
            this.mnuCleanUp.Name = "mnuCleanUp";
            this.mnuCleanUp.Text = "Clean up";
            this.mnuCleanUp.Click += new System.EventHandler(this.mnuCleanUp_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuZoomIn,
            this.mnuZoomOut,
            this.mnuZoomReset});
            this.mnuView.Name = "mnuView";
            this.mnuView.Text = "View";
            // 
            // mnuZoomIn
            // 
            this.mnuZoomIn.Name = "mnuZoomIn";
            this.mnuZoomIn.Text = "Zoom in";
            this.mnuZoomIn.Click += new System.EventHandler(this.mnuZoomIn_Click);
            // 
            // mnuZoomOut
            // 
            this.mnuZoomOut.Name = "mnuZoomOut";
            this.mnuZoomOut.Text = "Zoom out";
            this.mnuZoomOut.Click += new System.EventHandler(this.mnuZoomOut_Click);
            // 
            // mnuZoomReset
            // 
            this.mnuZoomReset.Name = "mnuZoomReset";
            this.mnuZoomReset.Text = "100%";
            this.mnuZoomReset.Click += new System.EventHandler(this.mnuZoomReset_Click);
            // 
            // frmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1000, 561);
            this.Controls.Add(this.circuitDisplay);
            this.Controls.Add(this.truthTable);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Circuit Designer";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private CircuitDesigner.ctlCircuitDisplay circuitDisplay;
        private CircuitDesigner.ctlTruthTable truthTable;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuNew;
        private System.Windows.Forms.ToolStripMenuItem mnuOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuSave;
        private System.Windows.Forms.ToolStripMenuItem mnuSaveImage;
        private System.Windows.Forms.ToolStripMenuItem mnuExit;
        private System.Windows.Forms.ToolStripMenuItem mnuMode;
        private System.Windows.Forms.ToolStripMenuItem mnuBuild;
        private System.Windows.Forms.ToolStripMenuItem mnuUse;
        private System.Windows.Forms.ToolStripMenuItem mnuCircuit;
        private System.Windows.Forms.ToolStripMenuItem mnuCleanUp;
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        private System.Windows.Forms.ToolStripMenuItem mnuZoomIn;
        private System.Windows.Forms.ToolStripMenuItem mnuZoomOut;
        private System.Windows.Forms.ToolStripMenuItem mnuZoomReset;
    }
}
