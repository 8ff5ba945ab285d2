/*
 * Runs each job through a fresh Designer around a real main window, driving it with context-menu
 * and main-menu clicks and with mouse events on the canvas. Each test then checks the serialized
 * elements and connections, pixels of the render bitmap, or lines of the truth-table box. A dialog
 * that an action opens is answered by a handler registered with Designer.OnDialog before that
 * action, because the modal loop blocks inside it. Coordinates are canvas pixels, and released
 * positions snap to a 20-pixel grid, as the move test shows. The shared helper AddHalfAdder builds
 * the chip circuit that two tests use.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CircuitDesigner.Elements;
using Xunit;

namespace CircuitDesigner.Tests
{
    /// <summary>
    /// One test a job of the job list, in its order, each through the real main window.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Start_ShowsGridCanvasAndInactiveTable()
        {
            // Disposing the Designer closes the window and rethrows any exception raised inside a
            // dialog handler, so such failures still fail the test.
            using (Designer d = new Designer())
            {
                Assert.True(d.Main.Visible);
                // Before any Use mode, the fresh canvas is drawn and the table box holds only the
                // line "Inactive".
                Assert.Equal(Color.LightGray.ToArgb(), d.Display.RenderBmp.GetPixel(20, 7).ToArgb());
                Assert.Equal(new[] { "Inactive" }, d.Table);
            }
        }

        [Fact]
        public void Place_GatesSplitterInputsAndOutputs()
        {
            using (Designer d = new Designer())
            {
                // The ten items are placed left to right at x 100, 160, …, 640, all at y 105.
                string[] menus = { "Gate And", "Gate Nand", "Gate Or", "Gate Xor", "Gate Not", "Splitter", "Input", "Input", "Output", "Output" };
                for (int i = 0; i < menus.Length; i++)
                    d.Place(menus[i], 100 + 60 * i, 105);

                // Elements come back in placing order. Inputs are named A and B, and outputs 1 and
                // 2, in the order they were placed.
                Assert.Equal(new[] { "GateAnd", "GateNand", "GateOr", "GateXor", "GateNot", "Splitter", "Input", "Input", "Output", "Output" },
                    d.Elements.Select(e => e.GetType().Name));
                Assert.Equal(new[] { "A", "B", "1", "2" }, d.Elements.Skip(6).Select(e => e.Name));
                // The second element was clicked at (160,105) and stored at (160,100), its y
                // snapped to the nearest multiple of 20.
                Assert.Equal(new Point(160, 100), d.Elements[1].point);
            }
        }

        [Fact]
        public void Label_TakesTheTextEnteredWithEnter()
        {
            using (Designer d = new Designer())
            {
                // The handler is registered before Place because the name dialog is modal and
                // Place would not return until it closes.
                Designer.OnDialog<frmName>(f =>
                {
                    TextBox box = (TextBox)f.Controls.Find("textBox1", true)[0];
                    box.Text = "Adder";
                    // Raising OnKeyDown with Return through reflection runs the box's key
                    // handlers. The test expects Enter alone to confirm the name.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
                });
                d.Place("Label...", 200, 200);

                Elements.Label label = d.Single<Elements.Label>();
                Assert.Equal("Adder", label.Name);
                Assert.Equal(new Point(200, 200), label.point);
            }
        }

        [Fact]
        public void FlipFlops_ArePlacedWithTheirPins()
        {
            using (Designer d = new Designer())
            {
                d.Place("Flip-Flop RS", 100, 100);
                d.Place("Flip-Flop D", 300, 100);
                d.Place("Flip-Flop T", 100, 300);
                d.Place("Flip-Flop JK", 300, 300);

                // The input pins come from the flip-flop kind, in placing order; the JK chip lists
                // R,S,Clk.
                Assert.Equal(new[] { "R,S", "D,Clk", "T", "R,S,Clk" },
                    d.Elements.Cast<IntegratedCircuit>().Select(ic => string.Join(",", ic.InputFields)));
                Assert.All(d.Elements.Cast<IntegratedCircuit>(), ic =>
                {
                    Assert.Equal(new[] { "Q", "Q'" }, ic.OutputFields);
                    // Each chip gets one input point per input field and one output point for each
                    // of Q and Q'.
                    Assert.Equal(ic.InputFields.Count, ic.InputPoints.Count);
                    Assert.Equal(2, ic.OutputPoints.Count);
                });
            }
        }

        [Fact]
        public void Connect_WiresElementsAndChipPinsPickedInTheDialog()
        {
            using (Designer d = new Designer())
            {
                // Input A goes to the flip-flop's first free field, T, and the second dialog
                // handler picks Q' for the wire to the output.
                d.BuildToggle("Q'");

                IntegratedCircuit ff = d.Single<FlipFlop_T>();
                Assert.Equal(2, d.Connections.Count);
                // Inputs are indexed by the chip's input fields and Outputs by its output fields.
                // Q, slot 0, stays unwired, and Q', slot 1, holds the output's incoming wire.
                Assert.Same(d.Single<Input>(), ff.Inputs[0].A);
                Assert.Null(ff.Outputs[0]);
                Assert.Same(d.Single<Output>().Inputs[0], ff.Outputs[1]);
            }
        }

        [Fact]
        public void Disconnect_RemovesTheClickedWire()
        {
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.Menu("Disconnect");
                // The point lies near the first wire, from A to the gate. Afterwards A has no
                // outputs and the gate keeps only B's input.
                d.Click(150, 112);

                // Three wires minus the one clicked.
                Assert.Equal(2, d.Connections.Count);
                Assert.Empty(d.Elements[0].Outputs);
                Assert.Single(d.Elements[2].Inputs);
            }
        }

        [Fact]
        public void Rename_SetsTheClickedElementsName()
        {
            using (Designer d = new Designer())
            {
                d.Place("Gate Or", 200, 200);
                d.Menu("Rename...");
                Designer.OnDialog<frmName>(f =>
                {
                    Designer.Type(f, "textBox1", "Carry");
                    Designer.Press(f, "button1");
                });
                d.Click(205, 195);

                Assert.Equal("Carry", d.Single<GateOr>().Name);
            }
        }

        [Fact]
        public void Remove_TakesTheElementAndItsWires()
        {
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.Menu("Remove");
                // Clicking the gate's centre removes it. The asserts then check that no element
                // keeps a wire at either end.
                d.Click(200, 140);

                Assert.Equal(new[] { "A", "B", "1" }, d.Elements.Select(e => e.Name));
                Assert.Empty(d.Connections);
                Assert.All(d.Elements, e => Assert.Empty(e.Inputs.Concat(e.Outputs)));
            }
        }

        [Fact]
        public void BendWires_AddDragAndClearSegments()
        {
            using (Designer d = new Designer())
            {
                d.Place("Input", 100, 100);
                d.Place("Output", 300, 100);
                d.Connect(100, 100, 300, 100);
                Connection wire = d.Connections[0];

                d.Menu("Segment connection");
                // A drag that starts on the straight wire adds one keypoint where it ends,
                // rounded: the release at (203,152) is stored as (205,150).
                d.Drag(200, 101, 203, 152);
                Assert.Equal(new[] { new Point(205, 150) }, wire.Keypoints);

                // A drag starting near the existing keypoint, at (206,151), moves that keypoint
                // rather than adding a second one.
                d.Drag(206, 151, 240, 180);
                Assert.Equal(new[] { new Point(240, 180) }, wire.Keypoints);

                d.Menu("Clear segments");
                // A click on the bent wire clears all its keypoints.
                d.Click(177, 140);
                Assert.Empty(wire.Keypoints);
            }
        }

        [Fact]
        public void Move_DragsAndSnapsToTheGridOnRelease()
        {
            using (Designer d = new Designer())
            {
                d.Place("Gate Xor", 200, 200);
                d.Mouse("Down", 200, 200);
                // While dragging, the gate follows the mouse unsnapped. On release it snaps to the
                // nearest multiples of 20: 233 to 240 and 187 to 180.
                d.Mouse("Move", 233, 187);
                Assert.Equal(new Point(233, 187), d.Single<GateXor>().point);
                d.Mouse("Up", 233, 187);

                Assert.Equal(new Point(240, 180), d.Single<GateXor>().point);
            }
        }

        /// <summary>
        /// Places a half-adder chip at (300,220), inputs A and B on its left and outputs 1 and 2 on
        /// its right. Each connect takes the first free field, so the wires come out as A to A, S
        /// to 1, B to B and C to 2.
        /// </summary>
        internal static void AddHalfAdder(Designer d)
        {
            Designer.OnDialog<frmICDesigner>(f =>
            {
                Designer.Type(f, "txtName", "Half adder");
                Designer.Type(f, "txtInputs", "A, B");
                Designer.Type(f, "txtOutputs", "S,C");
                // Columns are A B S C, and -1 is "don't care". Row order matters: 1 1 matches the
                // first three rows, and the expected table gives 0 1, the first row's outputs.
                Designer.Type(f, "txtTable", "1 1 0 1\r\n-1 1 1 0\r\n1 -1 1 0\r\n0 0 0 0");
                Designer.Press(f, "btnOk");
            });
            d.Place("Add integrated circuit", 300, 220);
            d.Place("Input", 100, 180);
            d.Place("Input", 100, 260);
            d.Place("Output", 500, 180);
            d.Place("Output", 500, 260);
            foreach (int y in new[] { 180, 260 })
            {
                Designer.PickFirstField();
                d.Connect(100, y, 300, 220);
                Designer.PickFirstField();
                d.Connect(300, 220, 500, y);
            }
        }

        [Fact]
        public void AddIntegratedCircuit_SimulatesItsTable()
        {
            using (Designer d = new Designer())
            {
                AddHalfAdder(d);
                d.MainMenu("Use");
                // Clicking B in Use mode turns it on, so the inputs are 01 and the chip gives S 1
                // and C 0.
                d.Click(100, 260);

                Assert.Equal("Half adder", d.Single<IntegratedCircuit>().text);
                Assert.True(d.IsOn("1"));
                Assert.False(d.IsOn("2"));
                // The header lists input names, a space, then output names, and the rows run in
                // binary order with A as the high digit.
                Assert.Equal(new[] { "AB 12", "00 00", "01 10", "10 10", "11 01" }, d.Table);
            }
        }

        [Fact]
        public void ModifyIntegratedCircuit_StartsFilledAndChangesTheChip()
        {
            using (Designer d = new Designer())
            {
                AddHalfAdder(d);
                string[] shown = null;
                d.Menu("Modify integrated circuit");
                Designer.OnDialog<frmICDesigner>(f =>
                {
                    // Captures the boxes as the dialog opens, to check they start filled from the
                    // chip.
                    shown = new[] { "txtName", "txtInputs", "txtOutputs", "txtTable" }.Select(n => f.Controls.Find(n, true)[0].Text).ToArray();
                    Designer.Type(f, "txtTable", "1 1 1 1\r\n-1 -1 0 0");
                    Designer.Press(f, "btnOk");
                });
                d.Click(300, 220);

                // Line breaks are normalized so the check does not depend on which break the box
                // returns. "A, B" reads back as "A,B" because the names were trimmed when saved.
                Assert.Equal(new[] { "Half adder", "A,B", "S,C", "1 1 0 1\r\n-1 1 1 0\r\n1 -1 1 0\r\n0 0 0 0" },
                    shown.Select(s => s.Replace("\r", "").Replace("\n", "\r\n")));
                d.MainMenu("Use");
                // With the new table, 11 gives 11, and every other input matches the
                // all-don't-care row and gives 00.
                Assert.Equal(new[] { "AB 12", "00 00", "01 00", "10 00", "11 11" }, d.Table);

                d.MainMenu("Build");
                d.Menu("Modify integrated circuit");
                Designer.OnDialog<frmICDesigner>(f =>
                {
                    // Adding Cin makes three inputs, so the row needs 3 + 2 = 5 values.
                    Designer.Type(f, "txtInputs", "A,B,Cin");
                    Designer.Type(f, "txtTable", "1 1 1 1 1");
                    Designer.Press(f, "btnOk");
                });
                d.Click(300, 220);

                IntegratedCircuit ic = d.Single<IntegratedCircuit>();
                // Changing the input fields drops every wire into the chip: the two from A and B
                // go, and the two to the outputs stay. The chip now has three input points.
                Assert.Empty(ic.Inputs);
                Assert.Equal(2, d.Connections.Count);
                Assert.All(d.Elements.OfType<Input>(), e => Assert.Empty(e.Outputs));
                Assert.Equal(3, ic.InputPoints.Count);
            }
        }

        [Fact]
        public void UseMode_LightsTheOutputOnlyWhenBothInputsAreOn()
        {
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.MainMenu("Use");
                d.Click(100, 100);
                Assert.False(d.IsOn("1"));
                // The wire from A is lit as soon as A is on, even though the And output is still
                // off.
                Assert.True(d.Connections[0].IsOn);

                d.Click(100, 200);
                Assert.True(d.IsOn("1"));
                Assert.True(d.Connections[2].IsOn);
                // The lit wire from the gate to the output is drawn red on the canvas.
                Assert.Equal(Color.Red.ToArgb(), d.Display.RenderBmp.GetPixel(250, 140).ToArgb());

                d.Click(100, 100);
                Assert.False(d.IsOn("1"));
            }
        }

        [Fact]
        public void UseMode_EachClickClocksFlipFlops()
        {
            using (Designer d = new Designer())
            {
                d.BuildToggle("Q");
                d.MainMenu("Use");
                // Before any click, Q is off.
                Assert.False(d.IsOn("1"));

                d.Click(100, 300);
                // The clicks set A on, off and then on again. Q is on after the first click and
                // off after the third, so the two clicks that turned A on each flipped it.
                Assert.True(d.IsOn("1"));
                d.Click(100, 300);
                d.Click(100, 300);
                Assert.False(d.IsOn("1"));
            }
        }

        [Fact]
        public void UseMode_RunsACircuitWithNoInput()
        {
            using (Designer d = new Designer())
            {
                d.Place("Gate Nand", 200, 140);
                d.Place("Output", 300, 140);
                d.Connect(200, 140, 300, 140);
                d.MainMenu("Use");

                // A Nand of no inputs is off, as GateNand.Gate gives false for an empty list.
                Assert.False(d.IsOn("1"));
                // With no inputs the input column is empty: the header is " 1" and the single row
                // is " 0".
                Assert.Equal(new[] { " 1", " 0" }, d.Table);
            }
        }

        [Fact]
        public void TruthTable_ListsEveryInputCombination()
        {
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.MainMenu("Use");

                // Two inputs give four rows, and only 11 turns the And output on.
                Assert.Equal(new[] { "AB 1", "00 0", "01 0", "10 0", "11 1" }, d.Table);
            }
        }

        [Fact]
        public void BuildMode_EditsAgainAndTableReadsInactive()
        {
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.MainMenu("Use");
                // In Use mode placing does nothing, so the count stays 4; after switching back to
                // Build the same placement adds a fifth element.
                d.Place("Gate Not", 400, 400);
                Assert.Equal(4, d.Elements.Count);

                d.MainMenu("Build");
                d.Place("Gate Not", 400, 400);
                Assert.Equal(5, d.Elements.Count);
                Assert.Equal(new[] { "Inactive" }, d.Table);
            }
        }

        [Fact]
        public void Zoom_RedrawsAndScalesClicksAndScrollRange()
        {
            using (Designer d = new Designer())
            {
                ScrollBar hscroll = (ScrollBar)d.Find("hscroll");
                d.Place("Input", 100, 100);
                d.MainMenu("Zoom in");
                Assert.Equal(2f, d.Display.MagnificationFactor);
                // The left edge of the input's box, at x 85, is drawn at twice the size at once.
                Assert.Equal(Color.Black.ToArgb(), d.Display.RenderBmp.GetPixel(170, 190).ToArgb());
                d.Place("Input", 400, 400);
                // At zoom 2 a click at (400,400) lands at canvas point (200,200), the screen
                // position divided by the factor.
                Assert.Equal(new Point(200, 200), d.Elements.OfType<Input>().Last().point);
                // Only the first term of the scroll maximum scales with zoom: 230 * 2 + 50 at 2x,
                // and 230 + 50 back at 1x.
                Assert.Equal(230 * 2 + 50, hscroll.Maximum);

                d.MainMenu("Zoom out");
                d.MainMenu("Zoom out");
                Assert.Equal(0.5f, d.Display.MagnificationFactor);
                d.MainMenu("100%");
                Assert.Equal(1f, d.Display.MagnificationFactor);
                // At 100% the input at (100,100) is drawn with its box edge at x 85 again.
                Assert.Equal(Color.Black.ToArgb(), d.Display.RenderBmp.GetPixel(85, 95).ToArgb());
                Assert.Equal(230 + 50, hscroll.Maximum);
            }
        }

        [Fact]
        public void New_EmptiesTheCanvas()
        {
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.MainMenu("Use");
                // New also works from Use mode and sends the table back to "Inactive".
                d.MainMenu("New");

                Assert.Empty(d.Elements);
                Assert.Empty(d.Connections);
                Assert.Equal(new[] { "Inactive" }, d.Table);
            }
        }

        [Fact]
        public void CleanUp_AlignsDropsEmptyLabelsNamesAndLaysOutPins()
        {
            using (Designer d = new Designer())
            {
                d.Place("Output", 300, 300);
                d.Place("Input", 400, 300);
                d.Connect(400, 300, 300, 300);
                // Pressing the button with an empty box gives a label with no text.
                Designer.OnDialog<frmName>(f => Designer.Press(f, "button1"));
                d.Place("Label...", 500, 500);
                d.Menu("Rename...");
                Designer.OnDialog<frmName>(f => Designer.Press(f, "button1"));
                // The same empty answer renames the input to "", as the next line checks.
                d.Click(400, 300);
                Assert.Equal("", d.Single<Input>().Name);
                d.Place("Splitter", 300, 400);
                d.Place("Output", 340, 440);

                d.MainMenu("Clean up");
                d.MainMenu("Clean up");

                // The empty label is gone, and the other four elements keep their order.
                Assert.Equal(new[] { "Output", "Input", "Splitter", "Output" }, d.Elements.Select(e => e.GetType().Name));
                // The unconnected splitter and output still get their pins: eight splitter outputs
                // and one input on output 2.
                Assert.Equal(8, d.Single<CircuitDesigner.Elements.Splitter>().OutputPoints.Count);
                Assert.Single(d.Elements.Single(e => e.Name == "2").InputPoints);
                // The unnamed input is given the name A.
                Assert.Equal("A", d.Single<Input>().Name);
                // The wired pair is moved to (60,60) and (160,60).
                Assert.Equal(new Point(60, 60), d.Elements.Single(e => e.Name == "1").point);
                Assert.Equal(new Point(160, 60), d.Single<Input>().point);
                // The pins face each other: the output gets its input pin 15 to its right, and the
                // input its output pin 15 to its left.
                Assert.Equal(new[] { new Point(15, 0) }, d.Elements.Single(e => e.Name == "1").InputPoints);
                Assert.Equal(new[] { new Point(-15, 0) }, d.Single<Input>().OutputPoints);
            }
        }

        [Fact]
        public void SaveAndOpen_BringBackACircuitThatSimulatesTheSame()
        {
            // GetTempFileName creates an empty file, which SaveCircuit then overwrites.
            string path = Path.GetTempFileName();
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.Main.SaveCircuit(path);
                d.MainMenu("New");
                d.Main.OpenCircuit(path);

                // Names come back in placing order, and the And gate's name is empty.
                Assert.Equal(new[] { "A", "B", "", "1" }, d.Elements.Select(e => e.Name));
                d.MainMenu("Use");
                d.Click(100, 100);
                d.Click(100, 200);
                // Lighting the output after reopening shows the wiring was restored as well as the
                // elements.
                Assert.True(d.IsOn("1"));
                Assert.Equal(new[] { "AB 1", "00 0", "01 0", "10 0", "11 1" }, d.Table);
            }
            File.Delete(path);
        }

        [Fact]
        public void SaveImage_WritesAPngOfTheCircuit()
        {
            string path = Path.GetTempFileName();
            using (Designer d = new Designer())
            {
                d.BuildAnd();
                d.Main.SaveImage(path);
            }
            using (Bitmap bmp = new Bitmap(path))
            {
                Assert.Equal(ImageFormat.Png, bmp.RawFormat);
                // The bounds are 70..330 by 70..230, plus a 20-pixel margin on each side.
                Assert.Equal(new Size(330 - 70 + 40, 230 - 70 + 40), bmp.Size);
                // The corner lies in the margin, which stays white.
                Assert.Equal(Color.White.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
                // The left edge of input A's box, 15 left of its centre (100,100), shifted by 20 - 70.
                Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(35, 50).ToArgb());
            }
            // The bitmap is disposed first, because a Bitmap loaded from a file keeps that file
            // locked until then.
            File.Delete(path);
        }
    }
}
