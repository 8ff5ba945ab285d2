/*
 * Connects the main window's menu items to the circuit canvas and handles files and images.
 * Circuits are saved and opened as XML through one shared XmlSerializer, which writes the canvas's
 * serializable snapshot and reads it back. An image is made by asking the canvas for its bounds,
 * sizing a bitmap to them plus a margin and drawing the circuit into it. The constructor links the
 * canvas to the truth-table control before any menu can run. The Mode, Circuit and View items
 * forward to the canvas's mode setters, CleanGraph and MagnificationFactor.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace CircuitDesigner
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Built once and shared by save and open, so the file holds whatever XmlSerializer makes
        /// of XmlSerializableCircuit's public members.
        /// </summary>
        private static readonly XmlSerializer CircuitSerializer = new XmlSerializer(typeof(ctlCircuitDisplay.XmlSerializableCircuit));

        public frmMain()
        {
            InitializeComponent();
            // Reset, CleanGraph and RunCircuit fill this table, and some of them without a null check.
            circuitDisplay.TruthTable = truthTable;
            // With no circuit given, the table starts in the state the start test reads as the
            // single line "Inactive".
            truthTable.Generate(null, null);
        }

        /// <summary>
        /// Writes the circuit to an XML file
        /// </summary>
        public void SaveCircuit(string path)
        {
            // Disposing the writer flushes and closes the file before the method returns.
            using (StreamWriter writer = new StreamWriter(path))
                CircuitSerializer.Serialize(writer, circuitDisplay.Serialize());
        }

        /// <summary>
        /// Replaces the circuit with the one in an XML file
        /// </summary>
        public void OpenCircuit(string path)
        {
            // XmlSerializer throws on malformed XML before Deserialize on the canvas is reached,
            // so the current circuit stays as it is in that case.
            using (StreamReader reader = new StreamReader(path))
                circuitDisplay.Deserialize((ctlCircuitDisplay.XmlSerializableCircuit)CircuitSerializer.Deserialize(reader));
        }

        /// <summary>
        /// Draws the whole circuit on a white bitmap, with a margin of one grid cell, and saves it as PNG
        /// </summary>
        public void SaveImage(string path)
        {
            int minx = -1, miny = -1, maxx = -1, maxy = -1;
            circuitDisplay.GetCircuitBounds(ref minx, ref miny, ref maxx, ref maxy);
            Point margin = circuitDisplay.GridSize;
            // For the And circuit the tests build, the bounds are 70..330 by 70..230 and the grid
            // is 20. That gives a 300 by 200 bitmap.
            using (Bitmap bmp = new Bitmap(maxx - minx + 2 * margin.X, maxy - miny + 2 * margin.Y))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                // The shift puts the top-left of the bounds one grid cell in: with bounds starting
                // at 70 and a grid of 20, x 85 is drawn at 85 + 20 - 70 = 35.
                g.TranslateTransform(margin.X - minx, margin.Y - miny);
                // The two pens passed here set the drawing colours; the image test finds the
                // element boxes drawn in black.
                circuitDisplay.DrawCircuit(g, Pens.Red, Pens.Black);
                bmp.Save(path, ImageFormat.Png);
            }
        }

        private void mnuNew_Click(object sender, EventArgs e)
        {
            // The tests show this empties elements and connections and returns the table to
            // "Inactive", even from Use mode.
            circuitDisplay.Reset();
        }

        private const string CircuitFilter = "Circuit files (*.xml)|*.xml";

        /// <summary>
        /// Shows a file dialog and gives the chosen path, or null when it is cancelled
        /// </summary>
        private static string AskPath(FileDialog dlg, string filter)
        {
            dlg.Filter = filter;
            // Cancel or any other result besides OK gives null, and each caller then does nothing.
            return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.FileName : null;
        }

        private void mnuOpen_Click(object sender, EventArgs e)
        {
            string path = AskPath(new OpenFileDialog(), CircuitFilter);
            // The dialog filter only narrows what is listed; OpenCircuit still reads whatever path
            // is chosen.
            if (path != null) OpenCircuit(path);
        }

        private void mnuSave_Click(object sender, EventArgs e)
        {
            string path = AskPath(new SaveFileDialog(), CircuitFilter);
            if (path != null) SaveCircuit(path);
        }

        private void mnuSaveImage_Click(object sender, EventArgs e)
        {
            string path = AskPath(new SaveFileDialog(), "PNG images (*.png)|*.png");
            if (path != null) SaveImage(path);
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void mnuBuild_Click(object sender, EventArgs e)
        {
            circuitDisplay.SetMode_Build();
        }

        private void mnuUse_Click(object sender, EventArgs e)
        {
            circuitDisplay.SetMode_Use();
        }

        private void mnuCleanUp_Click(object sender, EventArgs e)
        {
            // The clean-up test runs this twice and checks layout, names and dropped empty labels
            // after the second run.
            circuitDisplay.CleanGraph();
        }

        private void mnuZoomIn_Click(object sender, EventArgs e)
        {
            // Each click doubles the zoom: 1, 2, 4 and so on.
            circuitDisplay.MagnificationFactor *= 2;
        }

        private void mnuZoomOut_Click(object sender, EventArgs e)
        {
            // Each click halves the zoom, so from 2 two clicks give 0.5, as the zoom test checks.
            circuitDisplay.MagnificationFactor /= 2;
        }

        private void mnuZoomReset_Click(object sender, EventArgs e)
        {
            // The test shows the canvas is redrawn and the scroll range restored at this factor.
            circuitDisplay.MagnificationFactor = 1;
        }
    }
}
