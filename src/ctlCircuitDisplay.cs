/*
 * Hosts an editable, zoomable drawing of a logic circuit and simulates it. Right-click menu items
 * arm a pending action or an element to place, and the next left click on the picture box carries
 * it out in picRender_MouseDown; mouse move and mouse up drag selected elements or connection
 * keypoints. Every mouse position is turned into circuit units by adding the scroll offset and
 * dividing by the magnification, which reverses the transform Redraw sets. GraphElements and
 * Connections hold the circuit: RunCircuit evaluates them in Use mode, and Serialize and
 * Deserialize flatten them to list indices and rebuild them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace CircuitDesigner
{
    public partial class ctlCircuitDisplay : UserControl
    {
        #region Fields
        /// <summary>
        /// Connection whose keypoint is being dragged, or null. It is set by a click near a
        /// keypoint or by SegmentAdd, and cleared when the drag ends on mouse up. DrawCircuit also
        /// highlights it.
        /// </summary>
        public Elements.Connection SelectedConnection = null;
        /// <summary>
        /// Index into SelectedConnection.Keypoints of the dragged keypoint; -1 means none. Each
        /// write checks that it lies in 0..Count-1 first.
        /// </summary>
        public int SelectedConnectionKeypoint = -1;

        /// <summary>
        /// The circuit itself: every placed element, in placement order. Order matters, because
        /// RunCircuit evaluates in this order and Serialize stores connection ends as indices into
        /// this list.
        /// </summary>
        private List<Elements.Element> GraphElements = new List<Elements.Element>();
        /// <summary>
        /// Elements selected in Build mode. All of them move together during a drag and get a red
        /// box in Redraw.
        /// </summary>
        private List<Elements.Element> SelectedElements = new List<Elements.Element>();
        /// <summary>
        /// All wires. Serialize records each element's input and output connections as indices into
        /// this list.
        /// </summary>
        private List<Elements.Connection> Connections = new List<Elements.Connection>();

        /// <summary>
        /// Last mouse position during a drag, in circuit units. MouseMove moves the selection by
        /// the difference from it and then stores the new position.
        /// </summary>
        private Point DragPoint = new Point(0, 0);
        /// <summary>
        /// True from the first drag move until the button is released. While it is true, Redraw
        /// draws selection boxes at the snapped position the elements will land on.
        /// </summary>
        private bool IsDragging = false;

        /// <summary>
        /// Grid spacing in circuit units. Elements snap to it, keypoints snap to a quarter of it (5
        /// for 20), and a scroll arrow step is ten times it. Each part must be at least 4 so that
        /// the quarter passed to SnapTo is not zero.
        /// </summary>
        public Point GridSize = new Point(20, 20);
        /// <summary>
        /// Scale from circuit units to screen pixels; 2 doubles everything. The mouse handlers
        /// divide by it, so it must not be zero.
        /// </summary>
        private float _MagnificationFactor = 1f;

        /// <summary>
        /// Off-screen bitmap shown by the picture box. The resize handler recreates it at the
        /// picture box size.
        /// </summary>
        public Bitmap RenderBmp;
        /// <summary>
        /// Graphics that Redraw draws through. It is created with RenderBmp in the resize handler,
        /// so Redraw needs that handler to have run once with a nonzero size.
        /// </summary>
        private Graphics RenderBmp_g;

        // For connections
        private int InputIndex = -1;  // Input vector index
        /// <summary>
        /// While connecting, these hold the index of the chosen integrated circuit field:
        /// OutputIndex in OutputFields for the source, InputIndex in InputFields for the target.
        /// Each stays -1 when that end is an ordinary element. Both go to the Connection
        /// constructor and are reset to -1 afterwards.
        /// </summary>
        private int OutputIndex = -1; // Output vector index

        // Circuit simulation
        private enum Modes
        {
            None,
            /// <summary>
            /// Editing: clicks place, connect, select and drag.
            /// </summary>
            Build, 
            /// <summary>
            /// Simulation: left clicks toggle inputs and re-run the circuit, and Redraw cancels any
            /// pending action.
            /// </summary>
            Use
        };
        /// <summary>
        /// Starts in Build mode. In this control only SetMode_Build and SetMode_Use change it.
        /// </summary>
        private Modes Mode = Modes.Build;

        // For rendering
        private enum CurrentAction
        {
            None = 0,
            /// <summary>
            /// Takes two clicks. The first picks the element to connect from and stores it in
            /// ActionElement; the second picks the element to connect to.
            /// </summary>
            Connecting = 1,
            Disconnect = 2,
            Placing = 3,
            Remove = 4,
            /// <summary>
            /// A click near a connection inserts a keypoint, and the action then becomes
            /// SegmentMove.
            /// </summary>
            SegmentAdd = 5, 
            /// <summary>
            /// A keypoint follows the mouse until the left button is released.
            /// </summary>
            SegmentMove = 6,            
            SegmentsClear = 7,    
            /// <summary>
            /// A click on an element renames it through a dialog.
            /// </summary>
            Name = 8,
            /// <summary>
            /// A click on an integrated circuit opens it in the designer dialog.
            /// </summary>
            ModifyIC = 9
        };
        /// <summary>
        /// Pending action armed by a menu item. The next left click in Build mode performs it, and
        /// a press of any other button cancels it.
        /// </summary>
        private CurrentAction Action = CurrentAction.None;        
        /// <summary>
        /// Element waiting to be placed while Placing, or the source element picked while
        /// Connecting; null otherwise.
        /// </summary>
        private Elements.Element ActionElement = null;
        
        /// <summary>
        /// Truth table view. It is regenerated from the circuit after each simulation run and given
        /// null arguments when leaving simulation or resetting.
        /// </summary>
        public ctlTruthTable TruthTable = null;
        #endregion
        /// <summary>
        /// Initialization
        /// </summary>
        public ctlCircuitDisplay()
        {
            // The child controls must exist before the handlers below are attached to them.
            InitializeComponent();

            // Events
            this.Resize += new EventHandler(ctlCircuitDisplay_Resize);
            // The mouse events arrive at the picture box, not at the user control, so all editing
            // input goes through these three handlers.
            picRender.MouseDown += new MouseEventHandler(picRender_MouseDown);
            picRender.MouseMove += new MouseEventHandler(picRender_MouseMove);
            picRender.MouseUp += new MouseEventHandler(picRender_MouseUp);
            // Scrolling only changes the view offset, so both bars simply redraw.
            hscroll.ValueChanged += new EventHandler(hscroll_ValueChanged);
            vscroll.ValueChanged += new EventHandler(vscroll_ValueChanged);
            this.Resize += new EventHandler(ctlCircuitDisplay_Resize);

            // Build context menu for right click menu
            ContextMenu myMainContextMenu = new ContextMenu();

            // Each menu item only arms an action or a pending element. The work happens on the
            // next left click in picRender_MouseDown.
            MenuItem mObjConnect = new MenuItem("Connect");
            mObjConnect.Click += new EventHandler(this.MenuConnect_Click);
            myMainContextMenu.MenuItems.Add(mObjConnect);

            MenuItem mObjDisconnect = new MenuItem("Disconnect");
            mObjDisconnect.Click += new EventHandler(this.MenuDisconnect_Click);
            myMainContextMenu.MenuItems.Add(mObjDisconnect);
            
            // Windows Forms shows a MenuItem whose text is "-" as a separator line.
            myMainContextMenu.MenuItems.Add(new MenuItem("-"));

            MenuItem mObjRename = new MenuItem("Rename...");
            mObjRename.Click += new EventHandler(this.MenuRename_Click);
            myMainContextMenu.MenuItems.Add(mObjRename);

            MenuItem mObjRemove = new MenuItem("Remove");
            mObjRemove.Click += new EventHandler(this.MenuRemove_Click);
            myMainContextMenu.MenuItems.Add(mObjRemove);
            
            myMainContextMenu.MenuItems.Add(new MenuItem("-"));

            MenuItem mObjSplitter = new MenuItem("Splitter");
            mObjSplitter.Click += new EventHandler(this.MenuSplitter_Click);
            myMainContextMenu.MenuItems.Add(mObjSplitter);

            MenuItem mObjGATEA = new MenuItem("Gate And");
            mObjGATEA.Click += new EventHandler(this.MenuGateAnd_Click);
            myMainContextMenu.MenuItems.Add(mObjGATEA);

            MenuItem mObjGATENA = new MenuItem("Gate Nand");
            mObjGATENA.Click += new EventHandler(this.MenuGateNand_Click);
            myMainContextMenu.MenuItems.Add(mObjGATENA);

            MenuItem mObjGATEO = new MenuItem("Gate Or");
            mObjGATEO.Click += new EventHandler(this.MenuGateOr_Click);
            myMainContextMenu.MenuItems.Add(mObjGATEO);

            MenuItem mObjGATEX = new MenuItem("Gate Xor");
            mObjGATEX.Click += new EventHandler(this.MenuGateXor_Click);
            myMainContextMenu.MenuItems.Add(mObjGATEX);

            MenuItem mObjGATENOT = new MenuItem("Gate Not");
            mObjGATENOT.Click += new EventHandler(this.MenuGateNot_Click);
            myMainContextMenu.MenuItems.Add(mObjGATENOT);

            myMainContextMenu.MenuItems.Add(new MenuItem("-"));

            // Opens the designer dialog at once; the new IC is placed on the next click.
            MenuItem mObjAddIC = new MenuItem("Add integrated circuit");
            mObjAddIC.Click += new EventHandler(this.ICAdd_Click);
            myMainContextMenu.MenuItems.Add(mObjAddIC);

            MenuItem mObjModIC = new MenuItem("Modify integrated circuit");
            mObjModIC.Click += new EventHandler(this.ICModify_Click);
            myMainContextMenu.MenuItems.Add(mObjModIC);

            myMainContextMenu.MenuItems.Add(new MenuItem("-"));

            MenuItem mObjInput = new MenuItem("Input");
            mObjInput.Click += new EventHandler(this.MenuInput_Click);
            myMainContextMenu.MenuItems.Add(mObjInput);

            MenuItem mObjOut = new MenuItem("Output");
            mObjOut.Click += new EventHandler(this.MenuOutput_Click);
            myMainContextMenu.MenuItems.Add(mObjOut);

            MenuItem mObjLabel = new MenuItem("Label...");
            mObjLabel.Click += new EventHandler(this.MenuLabel_Click);
            myMainContextMenu.MenuItems.Add(mObjLabel);

            myMainContextMenu.MenuItems.Add(new MenuItem("-"));

            MenuItem mObjFlipFlopRS = new MenuItem("Flip-Flop RS");
            mObjFlipFlopRS.Click += new EventHandler(this.FlipFlop_RS_Click);
            myMainContextMenu.MenuItems.Add(mObjFlipFlopRS);

            MenuItem mObjFlipFlopD = new MenuItem("Flip-Flop D");
            mObjFlipFlopD.Click += new EventHandler(this.FlipFlop_D_Click);
            myMainContextMenu.MenuItems.Add(mObjFlipFlopD);

            MenuItem mObjFlipFlopT = new MenuItem("Flip-Flop T");
            mObjFlipFlopT.Click += new EventHandler(this.FlipFlop_T_Click);
            myMainContextMenu.MenuItems.Add(mObjFlipFlopT);

            MenuItem mObjFlipFlopJK = new MenuItem("Flip-Flop JK");
            mObjFlipFlopJK.Click += new EventHandler(this.FlipFlop_JK_Click);
            myMainContextMenu.MenuItems.Add(mObjFlipFlopJK);

            myMainContextMenu.MenuItems.Add(new MenuItem("-"));

            // The segment items act on the wire nearest the next click, not on a selection.
            MenuItem mObjConnectionSegment = new MenuItem("Segment connection");
            mObjConnectionSegment.Click += new EventHandler(this.MenuConnectionSegment_Click);
            myMainContextMenu.MenuItems.Add(mObjConnectionSegment);

            MenuItem mObjConnectionSegment_Clear = new MenuItem("Clear segments");
            mObjConnectionSegment_Clear.Click += new EventHandler(this.MenuConnectionSegmentsClear_Click);
            myMainContextMenu.MenuItems.Add(mObjConnectionSegment_Clear);

            //Assign the ContextMenu objects to the form.            
            picRender.ContextMenu = myMainContextMenu;
        }

        /// <summary>
        /// Magnification, used for zooming in or out
        /// </summary>
        public float MagnificationFactor
        {
            get
            {
                return _MagnificationFactor;
            }
            set
            {
                // Scroll offsets are in screen pixels of the old scale, so they go back to the
                // top-left. Setting Value raises ValueChanged, which redraws, and Redraw
                // recomputes the scroll ranges for the new scale through UpdateSize.
                _MagnificationFactor = value;
                hscroll.Value = 0;
                vscroll.Value = 0;
                Redraw();
            }
        }

        /// <summary>
        /// Change to build mode and clear the current action
        /// </summary>
        public void SetMode_Build()
        {
            // Switching modes drops any pending action, pending element, selection and dragged
            // keypoint, so no half-finished edit carries into the other mode.
            Mode = Modes.Build;
            Action = CurrentAction.None;
            ActionElement = null;
            SelectedConnection = null;
            SelectedElements.Clear();
            // Passes null in place of the element and connection lists.
            if (TruthTable != null) TruthTable.Generate(null, null);
            Redraw();
        }

        /// <summary>
        /// Change to simulation (use) mode and run the circuit
        /// </summary>
        public void SetMode_Use()
        {
            Mode = Modes.Use;
            Action = CurrentAction.None;
            ActionElement = null;
            SelectedConnection = null;
            SelectedElements.Clear();
            // false: evaluates from the current input states without calling UpdateTransientState
            // on the elements. Only clicks in Use mode pass true.
            RunCircuit(false);
            Redraw();
        }

        #region Flip-Flop insertion
        public void FlipFlop_RS_Click(Object sender, EventArgs e)
        { 
            // Flip-flops are placed like gates, but InitFields must run on the new instance before
            // it is drawn or placed.
            Action = CurrentAction.Placing;
            ActionElement = new Elements.FlipFlop_RS();
            ((Elements.FlipFlop_RS)ActionElement).InitFields();
            Redraw();
        }
        public void FlipFlop_D_Click(Object sender, EventArgs e)
        {
            Action = CurrentAction.Placing;
            ActionElement = new Elements.FlipFlop_D();
            ((Elements.FlipFlop_D)ActionElement).InitFields();
            Redraw();
        }
        public void FlipFlop_T_Click(Object sender, EventArgs e)
        {
            Action = CurrentAction.Placing;
            ActionElement = new Elements.FlipFlop_T();
            ((Elements.FlipFlop_T)ActionElement).InitFields();
            Redraw(); 
        }
        public void FlipFlop_JK_Click(Object sender, EventArgs e)
        {
            Action = CurrentAction.Placing;
            ActionElement = new Elements.FlipFlop_JK();
            ((Elements.FlipFlop_JK)ActionElement).InitFields();
            Redraw(); 
        }
        #endregion
        #region Integrated circuit insertion
        //
        // Modify the current selected IC
        //
        public void ICModify_Click(Object sender, EventArgs e)
        {
            // Only arms the action; the click handler opens the designer for the IC under the
            // cursor.
            Action = CurrentAction.ModifyIC;
            Redraw();
        }
        //
        // Insert new IC
        //
        public void ICAdd_Click(Object sender, EventArgs e)
        { 
            frmICDesigner frm = new frmICDesigner(null);
            // Cleared before the dialog, so a cancelled dialog leaves nothing pending.
            Action = CurrentAction.None;
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Elements.IntegratedCircuit ic = new Elements.IntegratedCircuit();
                ic.InputFields  = frm.InputFields;
                ic.OutputFields = frm.OutputFields;
                ic.TruthTable = frm.Table;
                ic.text = frm.Name;
                // SetPoints is called only after the fields and table are assigned; keep that
                // order.
                ic.SetPoints();
                // The IC is then placed on the next left click like any other element.
                ActionElement = ic;
                Action = CurrentAction.Placing;
            }
            Redraw();
        }
        #endregion 
        //
        // Insert label or rename it (only names will be synthesized)
        //
        public void MenuLabel_Click(Object sender, EventArgs e)
        {
            // The label text is the dialog's Text. If the dialog is cancelled, nothing is armed.
            frmName frm = new frmName();
            if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Action = CurrentAction.Placing;
                ActionElement = new Elements.Label(new Point(0, 0), frm.Text); 
                Redraw();
            }
        }
        public void MenuRename_Click(Object sender, EventArgs e)
        {
            // Renaming uses the same frmName dialog, opened only once an element is clicked.
            Action = CurrentAction.Name;
            Redraw();
        }
        //
        // Action insert gates/spliter
        //
        public void MenuGateNand_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.GateNand(new Point(0, 0));  
            Redraw();
        }
        /// <summary>
        /// Scroll bar controls
        /// </summary>
        private void vscroll_ValueChanged(object sender, EventArgs e)
        {
            // Redraw reads hscroll.Value and vscroll.Value directly, so one handler serves both
            // bars.
            Redraw();
        }
        private void hscroll_ValueChanged(object sender, EventArgs e)
        {
            vscroll_ValueChanged(sender, e);
        }
        /// <summary>
        /// Clear segments in a connection
        /// </summary>
        public void MenuConnectionSegmentsClear_Click(Object sender, EventArgs e)
        {
            // The next left click within 5 units of a connection removes all of its keypoints. A
            // click farther away leaves the action armed.
            Action = CurrentAction.SegmentsClear;  
            Redraw();
        }
        /// <summary>
        /// Make a connection segment (a "corner")
        /// </summary>
        public void MenuConnectionSegment_Click(Object sender, EventArgs e)
        {
            // The next left click within 15 units of a connection inserts a keypoint there and
            // starts dragging it.
            Action = CurrentAction.SegmentAdd;
            Redraw();
        }
        /// <summary>
        /// Remove connection
        /// </summary>
        public void MenuDisconnect_Click(Object sender, EventArgs e)
        {
            // The next left click within 5 units of a connection detaches it and deletes it.
            Action = CurrentAction.Disconnect;   
            Redraw();
        }
        //
        // Action insert gates/spliter
        //
        public void MenuGateXor_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.GateXor(new Point(0, 0));  
            Redraw();
        }
        public void MenuGateNot_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.GateNot(new Point(0, 0));  
            Redraw();
        }
        /// <summary>
        /// Remove element
        /// </summary>
        public void MenuRemove_Click(Object sender, EventArgs e)
        {
            // The next left click on an element deletes it together with every connection attached
            // to it.
            Action = CurrentAction.Remove;
            Redraw();
        }
        //
        // Action insert gates/spliter
        //
        public void MenuSplitter_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.Splitter(new Point(0, 0));  
            Redraw();  
        }
        public void MenuOutput_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.Output(new Point(0, 0));
            // Gets the lowest number not yet used as the Name of any element.
            ActionElement.Name = GetNextOutputName();
            Redraw();  
        }
        public void MenuInput_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.Input(new Point(0, 0));
            // Gets the first letter A to Z not yet used as the Name of any element.
            ActionElement.Name = GetNextInputName(); 
            Redraw(); 
        }
        public void MenuGateOr_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.GateOr(new Point(0, 0));  
            Redraw();
        }
        public void MenuGateAnd_Click(Object sender, EventArgs e)
        { 
            Action = CurrentAction.Placing;
            ActionElement = new Elements.GateAnd(new Point(0, 0));  
            Redraw(); 
        }
        /// <summary>
        /// Make a connection between two elements
        /// </summary>
        public void MenuConnect_Click(Object sender, EventArgs e)
        {
            Action = CurrentAction.Connecting;
            // Both IC field indices and the source are reset, so the first click is taken as the
            // source pick.
            InputIndex = OutputIndex = -1;
            ActionElement = null; 
            Redraw(); 
        }

        #region Names
        /// <summary>
        /// Get the next available input name
        /// </summary>
        private string GetNextInputName()
        {
            // Compares against every element, not only inputs, so a letter used as any element's
            // Name is skipped. Example: with "A" and "C" in use the result is "B".
            for (char cc = 'A'; cc <= 'Z'; cc++)
            { 
                bool bFound = false;
                for (int ii = 0; ii < GraphElements.Count; ii++)
                    if (GraphElements[ii].Name == cc.ToString())
                        bFound = true;
                if (!bFound)
                    return cc.ToString();
            }
            // Fallback when all 26 letters are taken.
            return "A";
        }
        /// <summary>
        /// Get the next available output name
        /// </summary>
        private string GetNextOutputName()
        {
            // Tries "1" up to "98" against every element's Name. With "1" and "2" in use the
            // result is "3".
            for (int ii = 1; ii < 99; ii++)
            {
                bool bFound = false;
                for (int jj = 0; jj < GraphElements.Count; jj++)
                    if (GraphElements[jj].Name == ii.ToString())
                        bFound = true;
                if (!bFound)
                    return ii.ToString();
            }
            // Fallback when 1 to 98 are all taken.
            return "1";
        }
        /// <summary>
        /// Give all inputs in the circuit an automatic and unique name
        /// </summary>
        public void NameInputs()
        {
            // Only elements whose exact type is Input get a name (GetType comparison, so
            // subclasses are excluded), and only when their Name is empty. Existing names are
            // never changed.
            for (int ii = 0; ii < GraphElements.Count; ii++)
                if (GraphElements[ii].GetType() == typeof(Elements.Input))
                    if (GraphElements[ii].Name == "") GraphElements[ii].Name = GetNextInputName();
        }
        /// <summary>
        /// Give all outputs in the circuit an automatic and unique name
        /// </summary>
        public void NameOutputs()
        {
            // Same rule for elements whose exact type is Output: only empty names are filled.
            for (int ii = 0; ii < GraphElements.Count; ii++)
                if (GraphElements[ii].GetType() == typeof(Elements.Output))
                    if (GraphElements[ii].Name == "") GraphElements[ii].Name = GetNextOutputName();
        }
        /// <summary>
        /// Align two points with the grid
        /// </summary>
        public static int SnapTo(int x, int span)
        {
            // Rounds x to the nearest multiple of span, and exact halves round down.
            // SnapTo(27,20): rem 7 is not above 10, giving 20. SnapTo(31,20): rem 11, giving 31+9
            // = 40. SnapTo(30,20) gives 20. For negative x, % gives a negative remainder, so x -
            // rem truncates toward zero: SnapTo(-13,20) gives 0. span must be nonzero.
            int rem = (x % span);
            if (rem > span / 2)
                return x + (span - rem);
            return x - rem;
        }
        #endregion
        //
        // Write global mouse up 
        //
        void picRender_MouseUp(object sender, MouseEventArgs e)
        {
            // Converts picture-box pixels to circuit units by adding the scroll offset and then
            // dividing by the magnification. Example: X 100, hscroll 60, factor 2 gives (100+60)/2
            // = 80. This reverses the transform Redraw applies.
            e = new MouseEventArgs(e.Button, e.Clicks, (int)((e.X + hscroll.Value) / MagnificationFactor), (int)((e.Y + vscroll.Value) / MagnificationFactor), e.Delta);
            // Releasing a button does nothing in Use mode.
            if (Mode == Modes.Build)
            {
                // If we're just dragging an element, end it -- and re-align it to the grid
                if (IsDragging)
                    foreach (Elements.Element ee in SelectedElements)
                    {
                        // During a drag elements move freely; their positions are snapped to the
                        // grid only here, when the drag ends.
                        ee.point.X = SnapTo(ee.point.X, GridSize.X);
                        ee.point.Y = SnapTo(ee.point.Y, GridSize.Y);
                    }
                // Cleared on every button release, so the next press never continues an old drag.
                IsDragging = false;
                Redraw();

                // If a connection is currently being moved, put it down
                if (Action != CurrentAction.None && e.Button == MouseButtons.Left)
                {
                    // A keypoint grabbed by a click, or created by SegmentAdd, is set down where
                    // the left button is released, snapped to a quarter of the grid (5 units with
                    // a 20 grid).
                    if (Action == CurrentAction.SegmentMove)
                    {
                        // The keypoint is written only if the stored index is still inside the
                        // keypoint list.
                        if (SelectedConnection != null && SelectedConnectionKeypoint > -1 &&
                            SelectedConnectionKeypoint < SelectedConnection.Keypoints.Count)
                        {
                            Point V = new Point(SnapTo(e.X, GridSize.X / 4), SnapTo(e.Y, GridSize.Y / 4));
                            SelectedConnection.Keypoints[SelectedConnectionKeypoint] = V;
                            Redraw();
                        }
                        // The connection is deselected and the action ended even when the index
                        // was out of range.
                        SelectedConnection = null;
                        Action = CurrentAction.None;
                    }
                }
            }
        }
        //
        // Write global mouse move 
        //
        void picRender_MouseMove(object sender, MouseEventArgs e)
        {
            // Same pixel-to-circuit conversion as on mouse up.
            e = new MouseEventArgs(e.Button, e.Clicks, (int)((e.X + hscroll.Value) / MagnificationFactor), (int)((e.Y + vscroll.Value) / MagnificationFactor), e.Delta);
            if (Mode == Modes.Build)
            {
                // Any left-button move with a non-empty selection counts as a drag. Selection and
                // DragPoint are both set in mouse down.
                if (e.Button == MouseButtons.Left && SelectedElements.Count > 0)
                {
                    IsDragging = true;
                    // Moves by the difference since the last event and then stores the new
                    // position, so the steps add up. Example: DragPoint (100,100) and the mouse at
                    // (104,97) shift every selected element by (+4,-3).
                    Point vals = new Point(e.X, e.Y);
                    vals.X -= DragPoint.X;
                    vals.Y -= DragPoint.Y;
                    foreach (Elements.Element ee in SelectedElements)
                    {
                        ee.point.X += vals.X;
                        ee.point.Y += vals.Y;
                    }
                    DragPoint = new Point(e.X, e.Y);
                    Redraw();
                }

                // Drag a connection
                if (e.Button == MouseButtons.Left && Action == CurrentAction.SegmentMove &&
                    SelectedConnection != null && SelectedConnectionKeypoint > -1 &&
                    SelectedConnectionKeypoint < SelectedConnection.Keypoints.Count)
                {
                    // While SegmentMove is active, the keypoint follows the mouse, snapped to a
                    // quarter of the grid. This and the element drag are separate checks, so both
                    // can run on the same move.
                    Point V = new Point(SnapTo(e.X, GridSize.X / 4), SnapTo(e.Y, GridSize.Y / 4));
                    SelectedConnection.Keypoints[SelectedConnectionKeypoint] = V;
                    Redraw();
                }
            }
        }
        //
        // IsOn
        //
        private bool Circuit_IsOn(Elements.Element e, Elements.Connection connection, int depth = 0)
        {
            // An element already marked on answers true without looking further. That covers an
            // input switched on by a click, or an element RunCircuit has already evaluated as on.
            if (e.IsOn) return true;
            // Depth cap: a loop in the wiring would otherwise recurse without end, so past 1000
            // levels a branch counts as off.
            if (depth >= 1000) return false;
            //
            // Determine if any of this element's inputs are on
            //
            List<bool> Values = new List<bool>();
            // Collects one value per input slot: false for a null slot, otherwise the state of the
            // element at the other end. When GetOther returns null no value is added, so Values
            // can be shorter than Inputs. Gates then decide with Gate(Values), integrated circuits
            // with IsOut, and any other element type is on when any value is true.
            foreach (Elements.Connection con in e.Inputs)
                if (con == null) Values.Add(false);
                else
                {
                    Elements.Element elem = con.GetOther(e);
                    // The connection is passed down, so an integrated circuit at the far end can
                    // tell through IsOut which connection it is being asked about.
                    if (elem != null)
                        Values.Add(Circuit_IsOn(elem, con, depth + 1));
                }

            // Gates - depends on which gate
            if (e.element == Elements.Element.ElementType.LogicGate)
                return ((Elements.LogicGate)e).Gate(Values);

            // Integrated Circuit - depends on which input the connection is coming in
            else if (e.element == Elements.Element.ElementType.IntegratedCircuit)
                return ((Elements.IntegratedCircuit)e).IsOut(Values, connection);

            // Else -- return OR value
            else
                for (int ii = 0; ii < Values.Count; ii++)
                    if (Values[ii]) return true;

            // Unknown
            return false;
        }
        //
        // Generate truth table and backtrack for simulation
        //
        public void RunCircuit(bool Update)
        {
            // Update is true only for clicks in Use mode. Each element first receives its input
            // values through UpdateTransientState, before the combinational pass below.
            if (Update)
            {
                 // Update flip-flops' state (synchronous circuits)
                for (int ii = 0; ii < this.GraphElements.Count; ii++)
                {
                    // Collects inputs the same way as Circuit_IsOn: false for a null slot, and
                    // nothing when GetOther returns null.
                    List<bool> Values = new List<bool>();
                    Elements.Element el = this.GraphElements[ii];
                    foreach (Elements.Connection con in el.Inputs)
                        if (con == null) Values.Add(false);
                        else
                        {
                            Elements.Element elem = con.GetOther(el);
                            if (elem != null)
                                Values.Add(Circuit_IsOn(elem, con));
                        }
                    // Called for every element, whatever its type.
                    el.UpdateTransientState(Values);
                }
            }
            //
            // For combinatorial circuits (no flip-flops)
            //
            // Set everything but inputs to false
            for (int ii = 0; ii < Connections.Count; ii++) Connections[ii].IsOn = false;
            // Everything except Input elements is cleared, and all connections just before them.
            // Inputs keep the states set by clicks and act as the sources.
            for (int ii = 0; ii < GraphElements.Count; ii++)
                if (GraphElements[ii].GetType() != typeof(Elements.Input))
                    GraphElements[ii].IsOn = false;

            // Go through each element and outward to see if input makes it on
            for (int ii = 0; ii < GraphElements.Count; ii++)
            {
                // Elements are evaluated in list order. Circuit_IsOn returns true at once for an
                // element already marked on, so results set earlier in this loop are reused by
                // later ones.
                GraphElements[ii].IsOn = Circuit_IsOn(GraphElements[ii], null);

                // Also turn on output connections to this device if this device is on
                foreach (Elements.Connection con in GraphElements[ii].Inputs)
                    if (con != null)
                    {
                        // A wire into this element is lit when the element at its other end is on.
                        // Only input lists are walked, so each wire is lit from its receiving
                        // side.
                        Elements.Element elem = con.GetOther(GraphElements[ii]);
                        if (elem != null && Circuit_IsOn(elem, con))
                            con.IsOn = true;
                    }
            }
            // Regenerated from the freshly evaluated circuit.
            if (TruthTable != null)
                TruthTable.Generate(GraphElements, Connections);
            Redraw();
        }
        /// <summary>
        /// Global mouse down
        /// </summary>
        void picRender_MouseDown(object sender, MouseEventArgs e)
        {
            // Same pixel-to-circuit conversion as on mouse up.
            e = new MouseEventArgs(e.Button, e.Clicks, (int)((e.X + hscroll.Value) / MagnificationFactor), (int)((e.Y + vscroll.Value) / MagnificationFactor), e.Delta);
            // A left click in Use mode toggles every Input element whose Select hit test matches,
            // then re-runs the circuit with Update true. Nothing can be edited in this mode.
            if (Mode == Modes.Use  && e.Button == MouseButtons.Left)
            {
                for (int ii = 0; ii < GraphElements.Count; ii++)
                    if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                        if (GraphElements[ii].GetType() == typeof(Elements.Input))
                            GraphElements[ii].IsOn = !GraphElements[ii].IsOn;

                RunCircuit(true);
            }
            #region Build
            if (Mode == Modes.Build)
            {
                #region Action element is something...
                // A pending action takes this click: the left button performs it, any other button
                // cancels it. The handler then redraws once and returns without touching the
                // selection.
                if (Action != CurrentAction.None)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        #region Add keypoint
                        // Finds the connection with the smallest Dist to the click, and only a
                        // distance under 15 counts. A miss keeps SegmentAdd armed.
                        if (Action == CurrentAction.SegmentAdd)
                        {
                            // Search for the closest element to the left click
                            float ClosestElementDist = float.MaxValue;
                            Elements.Connection closestCon = null;
                            foreach (Elements.Connection con in Connections)
                            {
                                float rs = con.Dist(new Point(e.X, e.Y));
                                if (rs < ClosestElementDist)
                                {
                                    ClosestElementDist = rs;
                                    closestCon = con;
                                }
                            }

                            // If we got one (close enough), add a keypoint there
                            if (ClosestElementDist < 15 && closestCon != null)
                            {
                                // Find relative index
                                int Segment = -1;
                                // ClosestPt returns the point on the wire and, through Segment,
                                // the segment that holds it.
                                Point P = closestCon.ClosestPt(new Point(e.X, e.Y), ref Segment);

                                // Add new keypoint after that segment
                                if (Segment > -1)
                                    closestCon.Keypoints.Insert(Segment, P);
                                else closestCon.Keypoints.Add(P);

                                // Drag with mouse
                                SelectedConnectionKeypoint = closestCon.Keypoints.IndexOf(P);
                                // The point is inserted at index Segment, or appended when Segment
                                // is -1. IndexOf then finds the first keypoint equal to P, which
                                // is the new one unless an equal point comes earlier. The action
                                // becomes SegmentMove so the new corner follows the mouse until
                                // release.
                                Action = CurrentAction.None;
                                if (SelectedConnectionKeypoint > -1)
                                {
                                    SelectedConnection = closestCon;
                                    Action = CurrentAction.SegmentMove;
                                }
                            }
                        }
                        #endregion
                        #region Delete segments
                        // Clearing the keypoints leaves a direct wire. The threshold here is 5,
                        // tighter than the 15 used for adding a keypoint.
                        if (Action == CurrentAction.SegmentsClear)
                        {
                            // Search for the closest connection to the left click
                            float ClosestElementDist = float.MaxValue;
                            Elements.Connection closestCon = null;
                            foreach (Elements.Connection con in Connections)
                            {
                                float rs = con.Dist(new Point(e.X, e.Y));
                                if (rs < ClosestElementDist)
                                {
                                    ClosestElementDist = rs;
                                    closestCon = con;
                                }
                            }

                            // Remove its keypoints
                            if (ClosestElementDist < 5 && closestCon != null)
                            {
                                closestCon.Keypoints.Clear();
                                Action = CurrentAction.None;
                            }
                        }
                        #endregion
                        #region Disconnect
                        if (Action == CurrentAction.Disconnect)
                        {
                            // Search for the closest connection to the left click
                            float ClosestElementDist = float.MaxValue;
                            Elements.Connection closestCon = null;
                            foreach (Elements.Connection con in Connections)
                            {
                                float rs = con.Dist(new Point(e.X, e.Y));
                                if (rs < ClosestElementDist)
                                {
                                    ClosestElementDist = rs;
                                    closestCon = con;
                                }
                            }

                            // If within a 5 px radius, disconnect and remove
                            if (ClosestElementDist < 5 && closestCon != null)
                            {
                                // The connection is disconnected before it is removed from
                                // Connections, the same order used when an element is removed.
                                closestCon.Disconnect();
                                Connections.Remove(closestCon);
                                Action = CurrentAction.None;
                            }
                        }
                        #endregion
                        #region Rename element
                        // Renames the first element whose Select matches the click. The action
                        // ends even if the dialog is cancelled, but a click on empty space keeps
                        // it armed.
                        if (Action == CurrentAction.Name)
                        {
                            Elements.Element closestElement = null;
                            for (int ii = 0; ii < GraphElements.Count; ii++)
                                if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                                { closestElement = GraphElements[ii]; break; }

                            // Set new name via dialog box, or leave it if nothing changed
                            if (closestElement != null)
                            {
                                frmName frm = new frmName();
                                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    closestElement.Name = frm.Text;
                                Action = CurrentAction.None;
                            }
                        }
                        #endregion
                        #region Remove element
                        // Takes the first element hit, as renaming does; a miss keeps the action
                        // armed.
                        if (Action == CurrentAction.Remove)
                        { 
                            Elements.Element closestElement = null;
                            for (int ii = 0; ii < GraphElements.Count; ii++)
                                if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                                { closestElement = GraphElements[ii]; break; }

                            // Remove closest element and any connections attached to it
                            if (closestElement != null)
                            {
                                // Remove connections
                                List<Elements.Connection> conns = new List<Elements.Connection>();
                                // The element's connections are copied to a separate list first,
                                // so any change Disconnect makes to the element's own lists cannot
                                // disturb the loop. Null slots, which integrated circuits can
                                // hold, are skipped.
                                conns.AddRange(closestElement.Inputs);
                                conns.AddRange(closestElement.Outputs);
                                foreach (Elements.Connection con in conns)
                                {
                                    if (con == null) continue;
                                    con.Disconnect();
                                    Connections.Remove(con);
                                }

                                // Remove element, rename (if an input; so names are unique) and end action
                                SelectedElements.Remove(closestElement);
                                // NameInputs only fills empty names, so the remaining inputs keep
                                // their letters; the removed element's letter becomes free for the
                                // next new input.
                                GraphElements.Remove(closestElement);
                                NameInputs();
                                Action = CurrentAction.None;
                            }
                        }
                        #endregion
                        #region Connecting
                        if (Action == CurrentAction.Connecting)
                        {
                            // First click: choose the source. Candidates are elements with a free
                            // output point, or any integrated circuit. The first candidate hit
                            // ends the search with break, whatever the IC dialog returned.
                            if (ActionElement == null)
                            {
                                for (int ii = 0; ii < GraphElements.Count; ii++)
                                    if (GraphElements[ii].Outputs.Count < GraphElements[ii].OutputPoints.Count ||
                                         GraphElements[ii].element == Elements.Element.ElementType.IntegratedCircuit)
                                        if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                                        {
                                            ActionElement = GraphElements[ii];

                                            // If this is an integrated circuit we need to check which output is to be connected from
                                            if (ActionElement.element == Elements.Element.ElementType.IntegratedCircuit)
                                            {
                                                // An IC source needs a free output field chosen in
                                                // the dialog. If there is no free field, the dialog
                                                // is cancelled, or the field is not in OutputFields,
                                                // ActionElement is cleared and the next click starts
                                                // the source pick again.
                                                Elements.IntegratedCircuit ic = (Elements.IntegratedCircuit)ActionElement;

                                                // No IO field to connect from
                                                if (ic.FreeOutputFields().Count == 0)
                                                {
                                                    ActionElement = null;
                                                    break;
                                                }

                                                // Select next IO field
                                                frmICConnect frm = new frmICConnect(ic.FreeOutputFields());
                                                if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                                                {
                                                    ActionElement = null;
                                                    break;
                                                }

                                                // Connection
                                                OutputIndex = ic.OutputFields.IndexOf(frm.SelectedField);
                                                if (OutputIndex == -1)
                                                {
                                                    ActionElement = null;
                                                    break;
                                                }
                                            }

                                            // Normal device
                                            break;
                                        }
                            }
                            // Clicked element would be the input of this connection
                            else
                            {
                                // Second click: choose the target. Any element hit is considered,
                                // and an IC target needs an input field chosen the same way. On
                                // failure closestElement becomes null but ActionElement is kept,
                                // so another target can be clicked.
                                Elements.Element closestElement = null;
                                for (int ii = 0; ii < GraphElements.Count; ii++)
                                    if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                                    {
                                        closestElement = GraphElements[ii];

                                        // If this is an integrated circuit we need to check which input is to be connected to
                                        if (closestElement.element == Elements.Element.ElementType.IntegratedCircuit)
                                        {
                                            Elements.IntegratedCircuit ic = (Elements.IntegratedCircuit)closestElement;

                                            // No IO field to connect from
                                            if (ic.FreeInputFields().Count == 0)
                                            {
                                                closestElement = null;
                                                break;
                                            }

                                            // Select next IO field
                                            frmICConnect frm = new frmICConnect(ic.FreeInputFields());
                                            if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                                            {
                                                closestElement = null;
                                                break;
                                            }

                                            // Connection
                                            InputIndex = ic.InputFields.IndexOf(frm.SelectedField);
                                            if (InputIndex == -1)
                                            {
                                                closestElement = null;
                                                break;
                                            }
                                        }

                                        // Normal device
                                        break;
                                    }

                                // Valid input
                                if (closestElement != null && ActionElement != null &&
                                    (closestElement.Inputs.Count < closestElement.InputPoints.Count || InputIndex != -1) &&
                                     (ActionElement.Outputs.Count < ActionElement.OutputPoints.Count || OutputIndex != -1))
                                {
                                    // A connection is made only when both ends have room: a free
                                    // input point on the target or a chosen IC field, and a free
                                    // output point on the source or a chosen IC field. Otherwise
                                    // Connecting stays armed and the source is kept.
                                    Connections.Add(new Elements.Connection(ActionElement, closestElement, OutputIndex, InputIndex));
                                    Action = CurrentAction.None;
                                    ActionElement = null;
                                    // The indices go back to -1 so the next connection starts
                                    // clean.
                                    InputIndex = OutputIndex = -1;
                                }
                            }
                        }
                        #endregion
                        #region Place an element
                        if (Action == CurrentAction.Placing)
                        {
                            // The element goes to the click position snapped to the grid: a click
                            // at (27,31) with a 20 grid lands at (20,40).
                            ActionElement.point = new Point(SnapTo(e.X, GridSize.X), SnapTo(e.Y, GridSize.Y));
                            GraphElements.Add(ActionElement);
                            // Naming runs after the element is in GraphElements and fills only
                            // blank Input and Output names.
                            NameInputs();
                            NameOutputs();
                            Action = CurrentAction.None;
                            ActionElement = null;
                        }
                        #endregion
                        #region modifying IC
                        // When the click misses, or hits an element that is not an IC, nothing
                        // happens and the action stays armed.
                        if (Action == CurrentAction.ModifyIC)
                        {
                            Elements.Element closestElement = null;
                            for (int ii = 0; ii < GraphElements.Count; ii++)
                                if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                                { closestElement = GraphElements[ii]; break; }

                            // Nothing to modify
                            if (closestElement == null) { }

                            // Wrong type
                            else if (closestElement.element != Elements.Element.ElementType.IntegratedCircuit) { }

                            // Modify
                            else
                            {
                                Elements.IntegratedCircuit ic = (Elements.IntegratedCircuit)closestElement;
                                // If the dialog is cancelled, the IC and the pending action are
                                // left unchanged.
                                frmICDesigner frm = new frmICDesigner(ic);
                                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    // Remove all connections if IO is altered; too complex to maintain links
                                    // The wires leave the far ends and the circuit too, not only the chip.
                                    List<Elements.Connection> dropped = new List<Elements.Connection>();
                                    // Field counts are compared before the new fields are copied
                                    // in below, so this block must stay ahead of those
                                    // assignments. If only field names change and the counts stay
                                    // the same, existing connections are kept.
                                    if (ic.InputFields.Count != frm.InputFields.Count) dropped.AddRange(ic.Inputs);
                                    if (ic.OutputFields.Count != frm.OutputFields.Count) dropped.AddRange(ic.Outputs);
                                    foreach (Elements.Connection con in dropped)
                                        if (con != null) { con.Disconnect(); Connections.Remove(con); }
                                    // The lists are emptied only after each dropped connection has
                                    // been disconnected and removed from Connections.
                                    if (ic.InputFields.Count != frm.InputFields.Count) ic.Inputs.Clear();
                                    if (ic.OutputFields.Count != frm.OutputFields.Count) ic.Outputs.Clear();
                                   
                                    // Copy the rest
                                     ic.InputFields = frm.InputFields;
                                     ic.OutputFields = frm.OutputFields;
                                     ic.TruthTable = frm.Table;
                                     ic.text = frm.Name;
                                     // SetPoints runs after the new fields are assigned, as when
                                     // an IC is added.
                                     ic.SetPoints();
                                     Action = CurrentAction.None;
                                }
                            }
                        }
                        #endregion
                    }
                    else Action = CurrentAction.None;
                    // One redraw and return: a click used by an action never also selects an
                    // element or starts a drag.
                    Redraw();
                    return;
                }
                #endregion

                #region Nothing selected
                // Deselect all elements, so maybe we select a new one
                SelectedElements.Clear();

                // Left button
                if (e.Button == MouseButtons.Left)
                {
                    // Select any elements under click and check if anything was really selected
                    for (int ii = 0; ii < GraphElements.Count; ii++)
                        if (GraphElements[ii].Select(new Point(e.X, e.Y)))
                            SelectedElements.Add(GraphElements[ii]);

                    // Every element whose hit test matches is selected, so overlapping elements
                    // move together. DragPoint anchors the drag that MouseMove performs.
                    if (SelectedElements.Count > 0)
                        DragPoint = new Point(e.X, e.Y);

                    // Not dragging anything, so check selecting a keypoint in a connection
                    else
                    {
                        // With nothing hit, searches the keypoints of every connection for the one
                        // closest to the click, by squared distance.
                        Elements.Connection closestCon = null;
                        int closestKeypoint = -1;
                        float dd = float.MaxValue;
                        foreach (Elements.Connection con in Connections)
                            if (con.Keypoints != null && con.Keypoints.Count > 0)
                            {
                                for (int ii = 0; ii < con.Keypoints.Count; ii++)
                                {
                                    float dist = ((e.X - con.Keypoints[ii].X) * (e.X - con.Keypoints[ii].X)) +
                                                   ((e.Y - con.Keypoints[ii].Y) * (e.Y - con.Keypoints[ii].Y));
                                    if (dist < dd) { closestCon = con; closestKeypoint = ii; dd = dist; }
                                }
                            }

                        // dd is a squared distance, so below 10 means within about 3.2 units of
                        // the keypoint. The handler returns before the final Redraw.
                        if (closestCon != null && closestKeypoint > -1 && dd < 10)
                        {
                            SelectedConnection = closestCon;
                            SelectedConnectionKeypoint = closestKeypoint;
                            Action = CurrentAction.SegmentMove;
                            return;
                        }
                    }
                }
                #endregion
            }
            #endregion
            // Reached for Use-mode clicks and for Build-mode clicks with no pending action. A
            // right click in Build mode also ends here, after the selection was cleared.
            Redraw();
        }
        /// <summary>
        /// Resize redraw
        /// </summary>
        private void ctlCircuitDisplay_Resize(object sender, EventArgs e)
        {
            // Apparently you need to bypass these events before the object is truly initialized
            if (Width < 1 || Height < 1) return;

            // Dispose old image (references) and generate a new one
            if (RenderBmp != null)
            {
                // The picture box lets go of the bitmap before the bitmap and its Graphics are
                // disposed.
                picRender.Image = null;
                RenderBmp_g.Dispose();
                RenderBmp.Dispose();
            }

            // We can't seem to continue without making sure all references to the old removed
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
            // picRender is docked to fill, so its size follows every resize and the bitmap matches
            // it in screen pixels.
            RenderBmp = new Bitmap(picRender.Width, picRender.Height);
            RenderBmp_g = Graphics.FromImage(RenderBmp);
            Redraw();
        }
        // Call when size of circuit changed
        public void UpdateSize()
        {
            // -1 marks a bound not yet found; GetCircuitBounds expects callers to start all four
            // at -1.
            int minx = -1, miny = -1, maxx = -1, maxy = -1;
            GetCircuitBounds(ref minx, ref miny, ref maxx, ref maxy);
            // With no elements and no keypoints all four stay -1, and both scroll bars collapse to
            // a zero range.
            if (minx == -1 || miny == -1 || maxx == -1 || maxy == -1)
            { hscroll.Minimum = hscroll.Maximum = 0; vscroll.Minimum = vscroll.Maximum = 0; return; }

            // Zoom
            maxx = (int)(maxx * MagnificationFactor);
            maxy = (int)(maxy * MagnificationFactor);

            // Reassign as percent of size
            hscroll.Minimum = 0;
            // Scroll values are screen pixels. Windows Forms lets Value reach Maximum -
            // LargeChange + 1, and LargeChange is set to the visible size below. So with maxx 1000
            // at factor 1 and a 562-wide picture, the view can scroll to 1050 - 562 + 1 = 489.
            hscroll.Maximum = (maxx) + 50; // End of circuit + some amount for the "scrolling" past end
            vscroll.Minimum = 0;
            vscroll.Maximum = (maxy) + 50; // End of circuit + some amount for the "scrolling" past end

            // Scroll changes by a grid
            hscroll.SmallChange = GridSize.X * 10;
            // With a 20 grid, one arrow click scrolls 200 pixels.
            vscroll.SmallChange = GridSize.Y * 10;
            // A page step equals the visible picture size.
            hscroll.LargeChange = picRender.Width;
            vscroll.LargeChange = picRender.Height;
        }
        // Get size of circuit
        public void GetCircuitBounds(ref int minx, ref int miny, ref int maxx, ref int maxy)
        {
            // 0,0 -> extents
            foreach (Elements.Element el in GraphElements)
            {
                // Each bound takes the first value seen while it is still -1, then the running
                // minimum or maximum. An element spans point ± extents: point (100,60) with
                // extents (20,10) covers X 80..120 and Y 50..70.
                if (el.point.X - el.extents.X < minx || minx == -1) minx = el.point.X - el.extents.X;
                if (el.point.Y - el.extents.Y < miny || miny == -1) miny = el.point.Y - el.extents.Y;
                if (el.point.X + el.extents.X > maxx || maxx == -1) maxx = el.point.X + el.extents.X;
                if (el.point.Y + el.extents.Y > maxy || maxy == -1) maxy = el.point.Y + el.extents.Y;
            }
            // Connection keypoints count too, so bends that lie outside every element stay within
            // the scroll range.
            foreach (Elements.Connection con in Connections)
                for (int ii = 0; ii < con.Keypoints.Count; ii++)
                {
                    if (con.Keypoints[ii].X < minx || minx == -1) minx = con.Keypoints[ii].X;
                    if (con.Keypoints[ii].Y < miny || miny == -1) miny = con.Keypoints[ii].Y;
                    if (con.Keypoints[ii].X > maxx || maxx == -1) maxx = con.Keypoints[ii].X;
                    if (con.Keypoints[ii].Y > maxy || maxy == -1) maxy = con.Keypoints[ii].Y;
                }
        }
        /// <summary>
        /// Redraw circuit
        /// </summary>
        public void Redraw()
        {
            // Use mode never has a pending action, so any left over is cleared on each draw.
            if (Mode == Modes.Use) Action = CurrentAction.None;
            // The image is detached while drawing and reattached at the end, so the picture box
            // shows the new contents.
            picRender.Image = null;
            RenderBmp_g.Clear(picRender.BackColor);

            // Visible window in screen pixels, from the scroll offset to the offset plus the
            // control size.
            Point ShowRegion_Point = new Point(hscroll.Value, vscroll.Value);
            Point ShowRegion_SizePoint = Point.Add(ShowRegion_Point, new Size(Width, Height));

            // Magnify scene
            Matrix myMatrix = new Matrix(MagnificationFactor, 0, 0, MagnificationFactor, -ShowRegion_Point.X, -ShowRegion_Point.Y);
            // Drawing is done in circuit units: scale by the magnification, then shift by the
            // scroll offset, so screen = circuit × factor − scroll, the reverse of the mouse
            // conversion.
            RenderBmp_g.Transform = myMatrix;
            myMatrix.Dispose();
            RenderBmp_g.SmoothingMode = SmoothingMode.AntiAlias;

            // Draw grid
            Pen gridPen = Pens.LightGray;

            // Grid lines cover the visible window converted back to circuit units and start at a
            // grid multiple. Example: scroll 60 at factor 2 starts at SnapTo(30,20) = 20.
            for (int x = SnapTo((int)(ShowRegion_Point.X / MagnificationFactor), GridSize.X); x < (int)(ShowRegion_SizePoint.X / MagnificationFactor); x += GridSize.X)
                RenderBmp_g.DrawLine(gridPen, x, (int)(ShowRegion_Point.Y/MagnificationFactor), x, (int)(ShowRegion_SizePoint.Y/MagnificationFactor));

            for (int y = SnapTo((int)(ShowRegion_Point.Y / MagnificationFactor), GridSize.Y); y < (int)(ShowRegion_SizePoint.Y / MagnificationFactor); y += GridSize.Y)
                RenderBmp_g.DrawLine(gridPen, (int)(ShowRegion_Point.X / MagnificationFactor), y, (int)(ShowRegion_SizePoint.X / MagnificationFactor), y);

            //Draw picture
            Pen RedPen = Pens.Red, BlackPen = Pens.Black;
            foreach (Elements.Element el in SelectedElements)
            {
                // While dragging, the red box is drawn at the snapped position the element will
                // take on mouse up, not at its raw position.
                Point tmp = el.point;
                if (IsDragging)
                {
                    tmp.X = SnapTo(tmp.X, GridSize.X);
                    tmp.Y = SnapTo(tmp.Y, GridSize.Y);
                }
                // The box is 10 units wider and taller than the element's extents, centred on its
                // point.
                RenderBmp_g.DrawRectangle(RedPen, tmp.X - el.extents.X / 2 - 5, tmp.Y - el.extents.Y / 2 - 5, el.extents.X + 10, el.extents.Y + 10);
            }
            // Selection boxes are drawn first, then the circuit on top of them.
            DrawCircuit(RenderBmp_g, RedPen, BlackPen);

            // What is the current action
            if (Action != CurrentAction.None)
            {
                // Status text for the pending action; SegmentMove shows none.
                string status = "";
                if (Action == CurrentAction.Name) status = "Click to name";
                if (Action == CurrentAction.Connecting) status = ActionElement == null ? "Select output" : "Select input";
                if (Action == CurrentAction.Placing) status = "Click to place";
                if (Action == CurrentAction.ModifyIC) status = "Click on an IC to modify";
                if (Action == CurrentAction.Remove) status = "Click to remove";
                if (Action == CurrentAction.Disconnect) status = "Click on a connection to remove";
                if (Action == CurrentAction.SegmentsClear) status = "Click on a connection to clear its segments";
                if (Action == CurrentAction.SegmentAdd) status = "Click a point on a connection to segment";

                // The text goes at the top-left of the visible window. Its position is the scroll
                // offset divided by the magnification, which the transform maps back to screen
                // (0,0).
                if (status != "") using (Font font = new Font("Arial", 14)) RenderBmp_g.DrawString(status, font, Brushes.Black, (int)(ShowRegion_Point.X / MagnificationFactor), (int)(ShowRegion_Point.Y / MagnificationFactor));
            }

            // Done, represent
            picRender.Image = RenderBmp;
            // Every redraw refreshes the scroll ranges, so changes in circuit size are picked up
            // without a separate call.
            UpdateSize();
        }
        /// <summary>
        /// Draw (used for both redraw and saving)
        /// </summary>
        public void DrawCircuit(Graphics g, Pen Redpen, Pen Blackpen)
        {
            // Takes the target Graphics and the pens as arguments instead of using RenderBmp_g, so
            // the caller chooses the destination and its transform.
            foreach (Elements.Element el in GraphElements)
            {
                bool bSelected = Mode == Modes.Build && SelectedElements.Contains(el);
                // Highlighted when it is on in Use mode, or when it is selected in Build mode.
                el.Render(g, Mode == Modes.Use && el.IsOn ? true : bSelected);
                
                // Small 6×6 squares mark connected input and output points. The points are
                // relative to the element, so el.point is added, and only indices present in both
                // lists are drawn.
                for (int ii = 0; ii < el.InputPoints.Count && ii < el.Inputs.Count; ii++)
                    if (el.Inputs[ii] != null)
                    {
                        Point P = el.InputPoints[ii];
                        g.DrawRectangle((Mode == Modes.Use && el.IsOn) ? Redpen : Blackpen, P.X + el.point.X - 3, P.Y + el.point.Y - 3, 6, 6);
                    }
                for (int ii = 0; ii < el.OutputPoints.Count && ii < el.Outputs.Count; ii++)
                    if (el.Outputs[ii] != null)
                    {
                        Point P = el.OutputPoints[ii];
                        g.DrawRectangle((Mode == Modes.Use && el.IsOn) ? Redpen : Blackpen, P.X + el.point.X - 3, P.Y + el.point.Y - 3, 6, 6);
                    }

                // Names are drawn at the top-left corner given by half the extents; labels are
                // skipped.
                if (el.Name != "" && el.GetType() != typeof(Elements.Label))
                    using (Font font = new Font("Arial", 12)) g.DrawString(el.Name, font, Brushes.Black, el.point.X - el.extents.X / 2, el.point.Y - el.extents.Y / 2);
            }
            foreach (Elements.Connection con in Connections)
            {
                bool bSelected = Mode == Modes.Build && (SelectedElements.Contains(con.A) || SelectedElements.Contains(con.B));
                // && binds tighter than ||, so a connection is highlighted when it is lit in Use
                // mode, when either end element is selected in Build mode, or when it is the
                // connection whose keypoint is being dragged.
                con.Render(g, Mode == Modes.Use && con.IsOn || bSelected || SelectedConnection == con);
            }
        }
        /// <summary>
        /// Reset circuit
        /// </summary>
        public void Reset()
        {
            // Clears the circuit and all edit state, then calls TruthTable.Generate, so TruthTable
            // must be set before calling. Mode is left as it is.
            Connections.Clear();
            SelectedElements.Clear();
            GraphElements.Clear();
            SelectedConnection = null;
            Action = CurrentAction.None;
            ActionElement = null; 
            TruthTable.Generate(null, null);
            Redraw();
        }
        #region Save and restore circuit
        /// <summary>
        /// Auto align all elements and connections to grid; also rename inputs to unique names
        /// </summary>
        public void CleanGraph()
        {
            // Requires TruthTable to be set. SetMode_Build then drops the selection and pending
            // action before anything moves.
            TruthTable.Generate(null, null);
            SetMode_Build();

            // Remove empty name labels
            int minx = -1, miny = -1;
            // RemoveAt(ii--) steps back, so the element that slides into slot ii is checked too.
            for (int ii = 0; ii < GraphElements.Count; ii++)
                if (GraphElements[ii].GetType() == typeof(Elements.Label) && GraphElements[ii].Name.Trim() == "")
                    GraphElements.RemoveAt(ii--);

            // Find smallest x/y at top-left of any item in the circuit
            foreach (Elements.Element el in GraphElements)
            {
                // Same bound rule as GetCircuitBounds, but only the minimum corner is needed.
                if (el.point.X - el.extents.X < minx || minx == -1) minx = el.point.X - el.extents.X;
                if (el.point.Y - el.extents.Y < miny || miny == -1) miny = el.point.Y - el.extents.Y;
            }
            foreach (Elements.Connection con in Connections)
                for (int ii = 0; ii < con.Keypoints.Count; ii++)
                {
                    if (con.Keypoints[ii].X < minx || minx == -1) minx = con.Keypoints[ii].X;
                    if (con.Keypoints[ii].Y < miny || miny == -1) miny = con.Keypoints[ii].Y;
                }

            //
            // Sort all connections with those values
            // This needs to be done like this, because the A element of a connection may not be updated yet
            // but we need its position to make an offset for the keypoints
            //
            foreach (Elements.Connection con in Connections)
                for (int ii = 0; ii < con.Keypoints.Count; ii++)
                {
                    // Apply difference and sort both parts to grid
                    Point GridPoint = new Point(SnapTo(con.A.point.X - minx, GridSize.X) + GridSize.X * 2,
                                                        SnapTo(con.A.point.Y - miny, GridSize.Y) + GridSize.Y * 2);
                    // Offset is how far con.A will move in the element pass below, so each
                    // keypoint shifts with its A end. Example: minx 35, grid 20, A at X 95:
                    // GridPoint.X = SnapTo(60,20) + 40 = 100, offset 5, and a keypoint at 200
                    // moves to 205. Keypoints are shifted but not snapped.
                    Size Offset = new Size(GridPoint.X - con.A.point.X, GridPoint.Y - con.A.point.Y);
                    con.Keypoints[ii] = Point.Add(con.Keypoints[ii], Offset);
                }

            // Apply difference to all other elements
            foreach (Elements.Element el in GraphElements)
            {
                // Moves the whole circuit so its top-left lies about two grid cells from the
                // origin, snapped to the grid. With minx 35 and grid 20, an element at X 95 goes
                // to SnapTo(100,20) = 100.
                el.point.X = SnapTo(el.point.X - minx + GridSize.X * 2, GridSize.X);
                el.point.Y = SnapTo(el.point.Y - miny + GridSize.Y * 2, GridSize.Y);
            }

            // Round all elements to have minimal keypoints
            foreach (Elements.Element el in GraphElements)
            {
                el.OptimizeSelfLayout();
                el.OptimizeConnectionsLayout();
            }

            // Rename inputs
            NameInputs();
            // Fills only blank Input and Output names, after the layout pass.
            NameOutputs();

            // Update scrollbars
            UpdateSize();

            // Redraw
            Redraw();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        /// <summary>
        /// Holds the elements and connections as two plain lists, with no index data linking them.
        /// </summary>
        [Serializable]
        public class SerializableCircuit
        {
            public List<Elements.Element> Elements = new List<Elements.Element>();
            public List<Elements.Connection> Connections = new List<Elements.Connection>();
        }
        /// <summary>
        /// Flattened form of the circuit: the links between elements and connections are stored as
        /// list indices, and Deserialize turns them back into references.
        /// </summary>
        [Serializable]
        public class XmlSerializableCircuit
        {
            public class XmlElement
            {
                public Elements.Element elem;
                /// <summary>
                /// For each element: indices into Connections of its input and output connections,
                /// in slot order. -1 marks a slot whose connection is not found in that list, such
                /// as a null IC slot.
                /// </summary>
                public List<int> In_Indices = new List<int>();
                public List<int> Out_Indices = new List<int>();
            }
            public class XmlConnection
            {
                public Elements.Connection con;
                /// <summary>
                /// Indices of the connection's A and B in the element list; -1 when that end is not
                /// found in GraphElements.
                /// </summary>
                public int A_Index = -1;
                public int B_Index = -1;
            }
            public List<XmlElement> Elements = new List<XmlElement>();
            public List<XmlConnection> Connections = new List<XmlConnection>();
        }
        public XmlSerializableCircuit Serialize()
        {
            XmlSerializableCircuit ret = new XmlSerializableCircuit();
            ret.Elements = new List<XmlSerializableCircuit.XmlElement>();

            // Store each element with the indices of its connections
            for (int ii = 0; ii < GraphElements.Count; ii++)
            {
                XmlSerializableCircuit.XmlElement el = new XmlSerializableCircuit.XmlElement();
                el.elem = GraphElements[ii];
                // Slot order is kept, so Deserialize can refill the lists in the same positions.
                for (int jj = 0; jj < el.elem.Inputs.Count; jj++) el.In_Indices.Add(Connections.IndexOf(el.elem.Inputs[jj]));
                for (int jj = 0; jj < el.elem.Outputs.Count; jj++) el.Out_Indices.Add(Connections.IndexOf(el.elem.Outputs[jj]));
                ret.Elements.Add(el);
            }
            for (int ii = 0; ii < Connections.Count; ii++)
            {
                XmlSerializableCircuit.XmlConnection con = new XmlSerializableCircuit.XmlConnection();
                con.con = Connections[ii];
                con.A_Index = GraphElements.IndexOf(con.con.A);
                con.B_Index = GraphElements.IndexOf(con.con.B);
                ret.Connections.Add(con);
            }

            return ret;
        }
        public void Deserialize(XmlSerializableCircuit s)
        {
            // Reset clears the circuit and edit state and redraws once before the new lists are
            // built. It needs TruthTable set.
            Reset();

            // Assign all items and elements to points
            GraphElements = new List<Elements.Element>();
            Connections = new List<Elements.Connection>();

            // Connections are added first, in saved order, because the element indices point into
            // this list.
            for (int ii = 0; ii < s.Connections.Count; ii++) Connections.Add(s.Connections[ii].con);
            for (int ii = 0; ii < s.Elements.Count; ii++)
            {
                GraphElements.Add(s.Elements[ii].elem);
                // Connection points of each integrated circuit are recomputed with SetPoints after
                // loading.
                if (s.Elements[ii].elem.element == Elements.Element.ElementType.IntegratedCircuit)
                    ((Elements.IntegratedCircuit)s.Elements[ii].elem).SetPoints();
            }

            // Recreate graph connections (the indices are used)
            for (int ii = 0; ii < s.Connections.Count; ii++)
            {
                // An end saved as -1 is not assigned here.
                if (s.Connections[ii].A_Index > -1)
                    Connections[ii].A = GraphElements[s.Connections[ii].A_Index];
                if (s.Connections[ii].B_Index > -1)
                    Connections[ii].B = GraphElements[s.Connections[ii].B_Index];
            }
            for (int ii = 0; ii < s.Elements.Count; ii++)
            {
                // Saved indices become connection objects again, in slot order. A -1 becomes a
                // null slot for an integrated circuit, which keeps its other connections at their
                // field positions; for any other element type it is dropped.
                for (int jj = 0; jj < s.Elements[ii].In_Indices.Count; jj++)
                {
                    if (s.Elements[ii].In_Indices[jj] > -1)
                        GraphElements[ii].Inputs.Add(Connections[s.Elements[ii].In_Indices[jj]]);
                    // Integrated circuit includes null connections
                    else if (GraphElements[ii].element == Elements.Element.ElementType.IntegratedCircuit)
                        GraphElements[ii].Inputs.Add(null);
                }

                for (int jj = 0; jj < s.Elements[ii].Out_Indices.Count; jj++)
                {
                    if (s.Elements[ii].Out_Indices[jj] > -1)
                        GraphElements[ii].Outputs.Add(Connections[s.Elements[ii].Out_Indices[jj]]);
                    // Integrated circuit includes null connections
                    else if (GraphElements[ii].element == Elements.Element.ElementType.IntegratedCircuit)
                        GraphElements[ii].Outputs.Add(null);
                }
            }
            // No RunCircuit call: the loaded circuit is drawn in whatever mode is current.
            Redraw();
        }
        #endregion
    }
}
