using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CircuitDesigner.Elements;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CircuitDesigner.Tests
{
    /// <summary>
    /// Drives a real frmMain the way a user does: the canvas's context menu, the main menu, and
    /// mouse events raised on the canvas's own PictureBox, so they pass through its handlers.
    /// </summary>
    public sealed class Designer : IDisposable
    {
        public readonly frmMain Main = new frmMain();
        public readonly ctlCircuitDisplay Display;
        public readonly PictureBox Canvas;

        public Designer()
        {
            Main.Show();
            Display = (ctlCircuitDisplay)Find("circuitDisplay");
            Canvas = (PictureBox)Find("picRender");
        }

        public Control Find(string name)
        {
            return Main.Controls.Find(name, true)[0];
        }

        public void Menu(string text)
        {
            Canvas.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.Text == text).PerformClick();
        }

        public void MainMenu(string text)
        {
            Main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(m => m.Text == text).PerformClick();
        }

        public void Mouse(string what, int x, int y)
        {
            typeof(Control).GetMethod("OnMouse" + what, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Canvas, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        public void Click(int x, int y)
        {
            Mouse("Down", x, y);
            Mouse("Up", x, y);
        }

        public void Drag(int x1, int y1, int x2, int y2)
        {
            Mouse("Down", x1, y1);
            Mouse("Move", x2, y2);
            Mouse("Up", x2, y2);
        }

        public void Place(string menu, int x, int y)
        {
            Menu(menu);
            Click(x, y);
        }

        /// <summary>
        /// A chip end answers frmICConnect with its first free field.
        /// </summary>
        public void Connect(int x1, int y1, int x2, int y2)
        {
            Menu("Connect");
            Click(x1, y1);
            Click(x2, y2);
        }

        public static void PickFirstField()
        {
            OnDialog<frmICConnect>(f =>
            {
                ((ListBox)f.Controls.Find("lstInput", true)[0]).SelectedIndex = 0;
                Press(f, "btnOk");
            });
        }

        public List<Element> Elements
        {
            get { return Display.Serialize().Elements.Select(e => e.elem).ToList(); }
        }

        public List<Connection> Connections
        {
            get { return Display.Serialize().Connections.Select(c => c.con).ToList(); }
        }

        public T Single<T>() where T : Element
        {
            return Elements.OfType<T>().Single();
        }

        public string[] Table
        {
            get { return Find("txtTable").Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>
        /// A, B at (100,100) and (100,200) into an And gate at (200,140), then output 1 at (300,140).
        /// </summary>
        public void BuildAnd()
        {
            Place("Input", 100, 100);
            Place("Input", 100, 200);
            Place("Gate And", 200, 140);
            Place("Output", 300, 140);
            Connect(100, 100, 200, 140);
            Connect(100, 200, 200, 140);
            Connect(200, 140, 300, 140);
        }

        /// <summary>
        /// Input A at (100,300) into a T flip-flop at (300,300), whose output pin goes to output 1 at
        /// (500,300).
        /// </summary>
        public void BuildToggle(string pin)
        {
            Place("Input", 100, 300);
            Place("Flip-Flop T", 300, 300);
            Place("Output", 500, 300);
            PickFirstField();
            Connect(100, 300, 300, 300);
            OnDialog<frmICConnect>(f =>
            {
                ((ListBox)f.Controls.Find("lstInput", true)[0]).SelectedItem = pin;
                Press(f, "btnOk");
            });
            Connect(300, 300, 500, 300);
        }

        public bool IsOn(string name)
        {
            return Elements.Single(e => e.Name == name).IsOn;
        }

        /// <summary>
        /// Runs handle on the topmost modal dialog of type T once one shows, from a timer that its modal
        /// loop serves.
        /// </summary>
        public static void OnDialog<T>(Action<T> handle) where T : Form
        {
            Timer timer = new Timer();
            timer.Interval = 20;
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Modal && f.Visible);
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                try
                {
                    handle(form);
                }
                catch (Exception ex)
                {
                    // Thrown on, it would stop the modal loop with an error dialog of its own.
                    Failure = ex;
                    form.Close();
                }
            };
            timer.Start();
        }

        public static void Type(Form form, string box, string text)
        {
            form.Controls.Find(box, true)[0].Text = text;
        }

        public static void Press(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true)[0]).PerformClick();
        }

        private static Exception Failure;

        public void Dispose()
        {
            Main.Dispose();
            Exception failure = Failure;
            Failure = null;
            if (failure != null) throw failure;
        }
    }
}
