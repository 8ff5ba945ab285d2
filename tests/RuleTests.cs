/*
 * Unit tests that check each circuit part's logic directly, and UI tests that drive a Designer
 * window through menus, clicks and dialogs. The first group feeds fixed input lists to gates,
 * flip-flops and chip truth tables and compares the outputs. The UI group builds small circuits,
 * then checks the truth table text, the wire slots after saving and reopening, connection bends,
 * grid snapping and how the chip designer validates its input. Dialog handlers are registered with
 * Designer.OnDialog before the action that opens the dialog.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CircuitDesigner.Elements;
using Xunit;

namespace CircuitDesigner.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: gates, flip-flops, chip tables, wire slots and the truth table.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Holds all four two-input combinations in counting order, so expected arrays read as a
        /// truth-table column: index 0 is (0,0) and index 3 is (1,1).
        /// </summary>
        private static readonly bool[][] Pairs = { new[] { false, false }, new[] { false, true }, new[] { true, false }, new[] { true, true } };

        private static bool[] Run(LogicGate gate)
        {
            // Keeps the order of Pairs, so each result lines up with its input combination.
            return Pairs.Select(p => gate.Gate(p.ToList())).ToArray();
        }

        [Fact]
        public void Gates_FollowTheirRules()
        {
            Assert.Equal(new[] { false, false, false, true }, Run(new GateAnd(Point.Empty)));
            Assert.Equal(new[] { true, true, true, false }, Run(new GateNand(Point.Empty)));
            Assert.Equal(new[] { false, true, true, true }, Run(new GateOr(Point.Empty)));
            Assert.Equal(new[] { false, true, true, false }, Run(new GateXor(Point.Empty)));
            // With three inputs and exactly one of them true, the test expects false.
            Assert.False(new GateXor(Point.Empty).Gate(new List<bool> { true, false, false }));
            // The expected values depend only on the first input: (0,x) gives true and (1,x) gives
            // false.
            Assert.Equal(new[] { true, true, false, false }, Run(new GateNot(Point.Empty)));
        }

        /// <summary>
        /// Updates the state before reading output slot 0, so the value read is the one after this
        /// step's inputs.
        /// </summary>
        private static bool Q(IntegratedCircuit ff, bool[] inputs)
        {
            ff.UpdateTransientState(inputs.ToList());
            return ff.IsOut(inputs.ToList(), ff.Outputs[0]);
        }

        private static T Wired<T>(T ff) where T : IntegratedCircuit
        {
            // Nothing stores the new connections. Q reads ff.Outputs[0], so each constructor has
            // to attach itself to its slot on ff, here slots 0 and 1.
            new Connection(ff, new Output(Point.Empty), 0, -1);
            new Connection(ff, new Output(Point.Empty), 1, -1);
            return ff;
        }

        [Fact]
        public void FlipFlops_ChangeStateByTheirRules()
        {
            FlipFlop_RS rs = new FlipFlop_RS();
            rs.InitFields();
            Wired(rs);
            // Each step starts from the state the step before left, so these rows must keep their
            // order. Here the second input alone sets Q, the first input alone clears it, and
            // (0,0) keeps the cleared value.
            Assert.True(Q(rs, new[] { false, true }));
            Assert.True(Q(rs, new[] { true, true }));
            Assert.False(Q(rs, new[] { true, false }));
            Assert.False(Q(rs, new[] { false, false }));
            // Slot 1 gives the complement of slot 0.
            Assert.True(rs.IsOut(new List<bool> { false, false }, rs.Outputs[1]));

            FlipFlop_D d = new FlipFlop_D();
            d.InitFields();
            Wired(d);
            // The values fit a flip-flop where Q follows the first input only while the second
            // input is high.
            Assert.False(Q(d, new[] { true, false }));
            Assert.True(Q(d, new[] { true, true }));
            Assert.False(Q(d, new[] { false, true }));

            FlipFlop_T t = new FlipFlop_T();
            t.InitFields();
            Wired(t);
            // Holding the input high does not toggle Q again. Only the high step after a low one
            // at the fourth step flips Q.
            Assert.True(Q(t, new[] { true }));
            Assert.True(Q(t, new[] { true }));
            Assert.True(Q(t, new[] { false }));
            t.SaveTransientState();
            Assert.False(Q(t, new[] { true }));
            // Restoring brings back the stored memory and the last input, which undoes the toggle
            // above.
            t.RestoreTransientState();
            Assert.True(t.mem_on);
            Assert.False(t.in_on);

            FlipFlop_JK jk = new FlipFlop_JK();
            jk.InitFields();
            Wired(jk);
            Assert.False(Q(jk, new[] { false, true, false }));
            Assert.True(Q(jk, new[] { false, true, true }));
            Assert.True(Q(jk, new[] { true, true, true }));
            Assert.False(Q(jk, new[] { true, false, true }));
            Assert.False(jk.IsOut(new List<bool> { true, false }, jk.Outputs[0]));
        }

        [Fact]
        public void ChipTable_FirstMatchingRowWinsAndDontCareMatchesBoth()
        {
            IntegratedCircuit ic = new IntegratedCircuit();
            ic.InputFields = new List<string> { "A", "B" };
            ic.OutputFields = new List<string> { "Y" };
            // Each row lists A, B and then Y, and -1 matches either value. The row {1,1,0} can
            // never win, because {1,-1,1} also matches (1,1) and comes first. The input (0,1)
            // matches no row, so the output is false.
            ic.SetTruthTable(new int[,] { { 1, -1, 1 }, { 1, 1, 0 }, { 0, 0, 1 } });
            Connection y = new Connection(ic, new Output(Point.Empty), -1, -1);

            Assert.True(ic.IsOut(new List<bool> { true, true }, y));
            Assert.True(ic.IsOut(new List<bool> { true, false }, y));
            Assert.True(ic.IsOut(new List<bool> { false, false }, y));
            Assert.False(ic.IsOut(new List<bool> { false, true }, y));
            // One input against a two-column table gives false, and so does a connection that has
            // no slot set.
            Assert.False(ic.IsOut(new List<bool> { true }, y));
            Assert.False(ic.IsOut(new List<bool> { true, true }, new Connection()));
        }

        [Fact]
        public void TruthTable_AlignsColumnsAndLeavesFlipFlopsAsTheyWere()
        {
            using (Designer d = new Designer())
            {
                d.BuildToggle("Q");
                d.Menu("Rename...");
                // The handler is registered before the click at (500, 300) so that it is ready
                // when the rename dialog opens.
                Designer.OnDialog<frmName>(f =>
                {
                    Designer.Type(f, "textBox1", "Out");
                    Designer.Press(f, "button1");
                });
                d.Click(500, 300);
                d.MainMenu("Use");

                // Each value lines up under the last character of its column header. "Out" ends at
                // column 4, so its bit appears at column 4.
                Assert.Equal(new[] { "A Out", "0   0", "1   1" }, d.Table);
                // Building the table leaves the toggle's memory and the output as they were
                // before.
                Assert.False(d.Single<FlipFlop_T>().mem_on);
                Assert.False(d.IsOn("Out"));
            }
        }

        [Fact]
        public void ChipWireSlots_KeepTheirPlacesThroughSaveOpenAndDisconnect()
        {
            string path = Path.GetTempFileName();
            using (Designer d = new Designer())
            {
                d.BuildToggle("Q'");
                d.Main.SaveCircuit(path);
                d.MainMenu("New");
                d.Main.OpenCircuit(path);

                FlipFlop_T ff = d.Single<FlipFlop_T>();
                // Only slot 1 (Q') was wired. Slot 0 stays null after reopening instead of the
                // wire moving down to slot 0.
                Assert.Null(ff.Outputs[0]);
                Assert.Same(d.Single<Output>().Inputs[0], ff.Outputs[1]);
                d.MainMenu("Use");
                Assert.True(d.IsOn("1"));

                d.MainMenu("Build");
                d.Menu("Disconnect");
                Point pin = Point.Add(ff.point, new Size(ff.OutputPoints[1]));
                // Clicks halfway between the chip's slot-1 pin and the point (485, 300), which
                // removes that single wire.
                d.Click((pin.X + 485) / 2, (pin.Y + 300) / 2);
                Assert.Single(d.Connections);
                Assert.Equal(new Connection[] { null, null }, ff.Outputs);
            }
            File.Delete(path);
        }

        [Fact]
        public void BendInsertsAfterTheClickedSegment()
        {
            using (Designer d = new Designer())
            {
                d.Place("Input", 100, 100);
                d.Place("Output", 300, 100);
                d.Connect(100, 100, 300, 100);
                d.Menu("Segment connection");
                d.Drag(200, 100, 200, 150);
                d.Menu("Segment connection");
                // The zero-length drag lands on the segment that runs after the first bend, so the
                // new keypoint goes after (200,150), with its x set to 240.
                d.Drag(242, 125, 242, 125);

                Assert.Equal(new[] { new Point(200, 150), new Point(240, 125) }, d.Connections[0].Keypoints);
            }
        }

        [Fact]
        public void SnapTo_RoundsToTheNearestStepWithHalvesDown()
        {
            // 31 rounds up to 40, while 30 lies exactly halfway and goes down to 20.
            Assert.Equal(new[] { 40, 20, 20, 0 }, new[] { 31, 30, 29, -15 }.Select(x => ctlCircuitDisplay.SnapTo(x, 20)));
        }

        [Fact]
        public void ChipDesigner_RefusesBadEntriesAndStaysOpen()
        {
            using (Designer d = new Designer())
            {
                List<string> refused = new List<string>();
                Designer.OnDialog<frmICDesigner>(f =>
                {
                    Designer.Type(f, "txtInputs", "A,B");
                    Designer.Type(f, "txtOutputs", "Y");
                    // "1 x 1" contains a non-numeric entry, and "1 1" has two columns where A, B
                    // and Y need three.
                    foreach (string table in new[] { "1 x 1", "1 1" })
                    {
                        Designer.Type(f, "txtTable", table);
                        // Closes the message box that each refused OK opens, so that Press can
                        // return.
                        Designer.OnDialog<Form>(box =>
                        {
                            box.Close();
                        });
                        Designer.Press(f, "btnOk");
                        // "None True" means that the dialog set no result and stayed open.
                        refused.Add(f.DialogResult + " " + f.Visible);
                    }
                    Designer.Type(f, "txtTable", "1 1 1");
                    Designer.Press(f, "btnOk");
                });
                d.Place("Add integrated circuit", 300, 300);

                Assert.Equal(new[] { "None True", "None True" }, refused);
                IntegratedCircuit ic = d.Single<IntegratedCircuit>();
                Assert.Equal(new[] { new List<int> { 1, 1, 1 } }, ic.TruthTable);
                // No name was typed, so the chip keeps the default label.
                Assert.Equal("Integrated circuit", ic.text);
            }
        }
    }
}
