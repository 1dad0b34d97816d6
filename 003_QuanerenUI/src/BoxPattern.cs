/*
 * A Windows Forms dialog gathers a box's width, height, name, copy count and optional corner
 * radius, and builds a Core.Pattern from them on demand. Text box and radio handlers parse the
 * input, show message boxes for values out of range, and write into the dimension properties. Each
 * setter that changes a value clears the cached pattern, so the next read of Pattern rebuilds it.
 * Pattern centres the outline on the origin, as either eight line and arc entities or one closed
 * polyline, then sets name and quota and calls MakePerim. The checked radio button decides which
 * text box holds width and which holds height.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Quaneren.Core;
using Quaneren.Mathematics;

namespace Quaneren.UI
{
    public class BoxPattern : Form
    {

        /// <summary>
        /// Width and height in drawing units, both starting at 5. The Pattern getter halves each to
        /// centre the box on the origin.
        /// </summary>
        private double _boxWidth = 5;
        private double _boxHeight = 5;
        /// <summary>
        /// Built on demand by BackgroundBrush and disposed when replaced. Null means the brush is
        /// rebuilt on the next read.
        /// </summary>
        private System.Drawing.Brush _brushBackground;
        /// <summary>
        /// Cached result of the Pattern getter. The property setters and the corner check box
        /// handler set it to null to force a rebuild.
        /// </summary>
        Core.Pattern _pat;
        private string _boxName;
        /// <summary>
        /// Copy count passed into the pattern's Quota. It starts at 1, matching the quota text
        /// box's initial text.
        /// </summary>
        private int _quota = 1;
        /// <summary>
        /// Corner radius, 0 by default. With the test in the Pattern getter, that default gives the
        /// plain rectangle.
        /// </summary>
        private double _radius;

        public BoxPattern()
        {
            InitializeComponent();
            // Double buffering lets the gradient background and controls repaint without visible
            // flicker.
            DoubleBuffered = true;
        }

        public Brush BackgroundBrush
        {
            get
            {
                // The gradient is sized to ClientRectangle as it is when the brush is created, so
                // it must be rebuilt after a resize. An angle of 90 runs it vertically from pale
                // blue to white.
                if (_brushBackground == null)
                {
                    _brushBackground = new
                        System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle,
                        Color.FromArgb(225, 238, 255),
                        Color.White, 90, false);
                }
                return _brushBackground;
            }
            // The old brush is disposed only after the field holds the new one. Assigning the
            // instance already held does nothing, so that brush is not disposed.
            set { if (_brushBackground != value) { Brush oldBrush = _brushBackground; _brushBackground = value; if (oldBrush != null)oldBrush.Dispose(); } }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Assigning null disposes the old brush through the setter. The next paint builds a
            // gradient fitted to the new client size.
            BackgroundBrush = null;
            base.OnSizeChanged(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Only the clip rectangle is filled, but the brush spans the whole client area, so
            // partial repaints stay aligned with the gradient.
            g.FillRectangle(BackgroundBrush, e.ClipRectangle);
           
        }

        public Core.Pattern Pattern
        {
            get
            {
                // Built once and reused until a setter or the corner check box clears _pat.
                if (_pat == null)
                {
                    _pat = new Core.Pattern();
                    // Corners are rounded only when the box is ticked and Radius is above zero and
                    // at most half the smaller side. An
                    // empty radius or a radius of 0 gives the plain rectangle.
                    if( cornersCheckBox.Checked && Radius > 0 && Radius <= Math.Min(BoxWidth, BoxHeight) / 2) // we want to generate a box with Arcs at the corners.
                    {
                        // The lines run counter-clockwise around the box, each shortened by Radius
                        // at both ends where an arc takes over. For example, width 10, height 6
                        // and radius 1 give a bottom line from (-4,-3) to (4,-3).
                        LineEntity bottomLine = new LineEntity( new Line2d(-BoxWidth / 2+Radius, -BoxHeight / 2, BoxWidth / 2 - Radius, -BoxHeight / 2));
                        LineEntity rightLine = new LineEntity(new Line2d(BoxWidth / 2, -BoxHeight / 2 + Radius, BoxWidth / 2, BoxHeight/2-Radius));
                        LineEntity topLine = new LineEntity(new Line2d(BoxWidth / 2-Radius , BoxHeight/2, -BoxWidth / 2 + Radius, BoxHeight/2));
                        LineEntity leftLine = new LineEntity(new Line2d(-BoxWidth / 2, BoxHeight/2 - Radius,  -BoxWidth / 2, -BoxHeight/2+Radius)); 

                        // Each arc is centred Radius in from its corner and sweeps a quarter turn
                        // from its start angle. For the bottom-left arc with width 10, height 6
                        // and radius 1, the centre is (-4,-2). Angle PI gives (-5,-2), where the
                        // left line ends, and angle 1.5 PI gives (-4,-3), where the bottom line
                        // starts.
                        ArcEntity bl= new ArcEntity((Arc2d)(new CenterRadiusStartSweepArc2d( 
                            new Point2d(-BoxWidth / 2 + Radius,
                                -BoxHeight / 2 + Radius), Radius, Math.PI, Math.PI / 2)));

                        ArcEntity br = new ArcEntity((Arc2d)(new CenterRadiusStartSweepArc2d( 
                            new Point2d(BoxWidth / 2 - Radius,
                                -BoxHeight / 2 + Radius), Radius, Math.PI * 1.5, Math.PI / 2)));

                        ArcEntity tr = new ArcEntity((Arc2d)(new CenterRadiusStartSweepArc2d( 
                            new Point2d(BoxWidth / 2 - Radius,
                                 BoxHeight / 2 - Radius), Radius, 0, Math.PI / 2)));
                        
                        ArcEntity tl = new ArcEntity((Arc2d)(new CenterRadiusStartSweepArc2d(
                            new Point2d(-BoxWidth / 2 + Radius,
                                 BoxHeight / 2 - Radius), Radius, Math.PI / 2, Math.PI / 2)));
                        // Every piece is marked Plot, the same PlotType the rectangle branch gives
                        // its polyline.
                        bl.PlotType = Core.PlotType.Plot;
                        bottomLine.PlotType = Core.PlotType.Plot;
                        br.PlotType = Core.PlotType.Plot;
                        rightLine.PlotType = Core.PlotType.Plot;
                        tr.PlotType = Core.PlotType.Plot;
                        topLine.PlotType = Core.PlotType.Plot;
                        tl.PlotType = Core.PlotType.Plot;
                        leftLine.PlotType = Core.PlotType.Plot;
                        // Entities are added in boundary order, each arc followed by the line
                        // leaving it, so the list goes once around the outline counter-clockwise
                        // from the bottom-left corner.
                        _pat.Entities.Add(bl);
                        _pat.Entities.Add(bottomLine);
                        _pat.Entities.Add(br);
                        _pat.Entities.Add(rightLine);
                        _pat.Entities.Add(tr);
                        _pat.Entities.Add(topLine);
                        _pat.Entities.Add(tl);
                        _pat.Entities.Add(leftLine);
                    }
                    else // otherwise generate a "perfect" box
                    {
                        // Five points, the last repeating the first, trace the rectangle
                        // counter-clockwise from the bottom-left corner. IsClosed is set as well.
                        PolyEntity box = new PolyEntity(new Point2d[]{
                         new Point2d(-BoxWidth / 2, -BoxHeight / 2),  new Point2d(BoxWidth / 2, -BoxHeight / 2),
                          new Point2d(BoxWidth / 2, BoxHeight / 2),  new Point2d(-BoxWidth / 2, BoxHeight / 2), 
                          new Point2d(-BoxWidth/2, -BoxHeight/2)} );
                        box.IsClosed = true;
                        box.PlotType = Core.PlotType.Plot;
                        _pat.Entities.Add(box);
                    }
                    // With no name the dimensions form the name. For example, width 10 and height
                    // 6 give "box (10x6)".
                    if (BoxName == null)
                        _pat.Name = string.Format("box ({0}x{1})", BoxWidth, BoxHeight);
                    else _pat.Name = BoxName;
                    _pat.Quota = Quota;
                    
                    // MakePerim runs only when the pattern is rebuilt, after its entities, name
                    // and quota are set, not on every read of Pattern.
                    _pat.MakePerim();
                    
                }
                return _pat;
            }
        }
        /// <summary>
        /// These setters clear the cache only when the value really changes, so re-entering the
        /// same number keeps the built pattern.
        /// </summary>
        public double BoxWidth { get { return _boxWidth; } set { if (_boxWidth != value) { _boxWidth = value; _pat = null; } } }
        public double BoxHeight { get { return _boxHeight; } set { if (_boxHeight != value) { _boxHeight = value; _pat = null; } } }
        /// <summary>
        /// An empty string is stored as null so the getter falls back to the generated name. Length
        /// is read before anything else, so value must not be null; patternNameText_TextChanged
        /// passes only non-null text.
        /// </summary>
        public string BoxName { get { return _boxName; } set { if (_boxName != value) { if (value.Length == 0) _boxName = null; else { _boxName = value; _pat = null; } } } }
        public int Quota { get { return _quota; } set { if (_quota != value) { _quota = value; _pat = null; } } }
        public double Radius { get { return _radius; } set { if (_radius != value) { _radius = value; _pat = null; } } }
        #region event handlers

        /// <summary>
        /// When this radio becomes checked, the labels show Width on the left and Height on the
        /// right and both boxes are read again. Only values strictly between 0 and 999 are taken;
        /// anything else silently resets to 5. If the left box does not parse, it becomes "0.0" and
        /// the right box is not read. Each assignment to Text raises that box's TextChanged
        /// handler, which parses the new text again under the now-checked mode.
        /// </summary>
        private void widthHeightRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (widthHeightRadio.Checked)
            {
                _lbRightProp.Text = "Height";
                _lbLeftProp.Text = "Width";
                double result = 0;
                if (!(Double.TryParse(leftDimTextBox.Text, out result)))
                {
                    leftDimTextBox.Text = "0.0";

                }
                else
                {
                    if (result > 0 && result < 999)
                        BoxWidth = result;
                    else
                    {
                        BoxWidth = 5;
                        leftDimTextBox.Text = "5";
                    }

                    if (!(Double.TryParse(rightDimTextBox.Text, out result)))
                    {
                        rightDimTextBox.Text = "0.0";
                    }
                    else
                    {
                        if (result > 0 && result < 999)
                            BoxHeight = result;
                        else
                        {
                            BoxHeight = 5;
                            rightDimTextBox.Text = "5";
                        }
                    }
                }
            }
            else
            {

            }
        }

        /// <summary>
        /// The mirror of widthHeightRadio_CheckedChanged, with height on the left and width on the
        /// right. Empty boxes are first filled with the current values. Here 0 is accepted,
        /// negatives and values above 999 reset to 5 with a message, and a lone "." skips parsing,
        /// so result stays 0 and the dimension becomes 0.
        /// </summary>
        private void heightWidthRadio_CheckedChanged(object sender, EventArgs e)
        {
            if (heightWidthRadio.Checked)
            {
                _lbRightProp.Text = "Width";
                _lbLeftProp.Text = "Height";

                if (leftDimTextBox.Text.Length == 0)
                {
                    leftDimTextBox.Text = BoxHeight.ToString();
                }
                if (rightDimTextBox.Text.Length == 0)
                {
                    rightDimTextBox.Text = BoxWidth.ToString();
                }




                double result = 0;
                if (leftDimTextBox.Text != "." && !(Double.TryParse(leftDimTextBox.Text, out result)))
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a number only for the height.");
                }
                else
                {
                    if (result < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a positive number for the height.");
                        BoxHeight = 5;
                        leftDimTextBox.Text = "5";
                    }
                    else if (result > 999)
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the height.");
                        BoxHeight = 5;
                        leftDimTextBox.Text = "5";
                    }
                    else
                        BoxHeight = result;
                    // Result still holds the left box's value here. If the right box is ".", that
                    // value is used for the width.
                    if (rightDimTextBox.Text != "." && !(Double.TryParse(rightDimTextBox.Text, out result)))
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a number only for the width.");
                    }
                    else
                    {
                        if (result < 0)
                        {
                            System.Windows.Forms.MessageBox.Show("Please enter a positive number for the width.");
                            BoxWidth = 5;
                            rightDimTextBox.Text = "5";
                        }
                        else if (result > 999)
                        {
                            System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the width.");
                            BoxWidth = 5;
                            rightDimTextBox.Text = "5";
                        }
                        else
                            BoxWidth = result;
                    }

                }
            }
            else
            {

            }
        }

        private void patternNameText_TextChanged(object sender, EventArgs e)
        {
            // The null check keeps BoxName's setter from reading Length on null.
            if (patternNameText.Text != null)
            {
                BoxName = patternNameText.Text;
            }
        }

        /// <summary>
        /// The left box feeds BoxHeight in height-width mode and BoxWidth in width-height mode. If
        /// neither radio is checked, nothing is stored. Empty text counts as 0. Writing "5" back
        /// into the box raises this handler again, which then stores 5. For example, typing 1000 in
        /// width-height mode shows the message, sets BoxWidth to 5, and the re-entry leaves it at
        /// 5.
        /// </summary>
        private void leftDimTextBox_TextChanged(object sender, EventArgs e)
        {
            double result = 0;
            if (heightWidthRadio.Checked)
            {
                result = 0;
                if (leftDimTextBox.Text.Length != 0)
                {
                    // In height-width mode an unparsable entry returns at once, keeping the
                    // previous height.
                    if (!(Double.TryParse(leftDimTextBox.Text, out result)))
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a number only for the height.");
                        return;
                    }

                }

                if (result < 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a positive number for the height.");
                    BoxHeight = 5;
                    leftDimTextBox.Text = "5";
                }
                else if (result > 999)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the height.");
                    BoxHeight = 5;
                    leftDimTextBox.Text = "5";
                }
                else
                    BoxHeight = result;
            }

            if (widthHeightRadio.Checked)
            {
                result = 0;
                // In width-height mode an unparsable entry only shows the message, keeping the
                // previous width.
                if (leftDimTextBox.Text.Length != 0 && !(Double.TryParse(leftDimTextBox.Text, out result)))
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a number only for the width.");
                }
                else
                {
                    if (result < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a positive number for the width.");
                        BoxWidth = 5;
                        leftDimTextBox.Text = "5";
                    }
                    else if (result > 999)
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the width.");
                        BoxWidth = 5;
                        leftDimTextBox.Text = "5";
                    }
                    else BoxWidth = result;
                }
            }
        }

        /// <summary>
        /// The right box feeds BoxWidth in height-width mode and BoxHeight in width-height mode,
        /// with the same range rules, reset to 5 and re-entry as leftDimTextBox_TextChanged.
        /// </summary>
        private void rightDimTextBox_TextChanged(object sender, EventArgs e)
        {
            double result = 0;
            if (heightWidthRadio.Checked)
            {
                
                result = 0;
                if (rightDimTextBox.Text.Length!=0)
                {
                    if (!(Double.TryParse(rightDimTextBox.Text, out result)))
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a number only for the width.");
                        return;
                    }
                }

                if (result < 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a positive number for the width.");
                    BoxWidth = 5;
                    rightDimTextBox.Text = "5";
                }
                else if (result > 999)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the width.");
                    BoxWidth = 5;
                    rightDimTextBox.Text = "5";
                }
                else
                    BoxWidth = result;
            }

            if (widthHeightRadio.Checked)
            {
                
                result = 0;
                if (rightDimTextBox.Text.Length != 0 && !(Double.TryParse(rightDimTextBox.Text, out result)))
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a number only for the height.");
                }
                else
                {
                    if (result < 0)
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a positive number for the height.");
                        BoxHeight = 5;
                        rightDimTextBox.Text = "5";
                    }
                    else if (result > 999)
                    {
                        System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the height.");
                        BoxHeight = 5;
                        rightDimTextBox.Text = "5";
                    }
                    else
                        BoxHeight = result;
                }
            }
        }

        #endregion

        /// <summary>
        /// Empty text sets Quota to 0. Text that is not an integer shows a message and resets to 1.
        /// Any parsed integer, including a negative one, is stored as it is. Writing "1" back
        /// raises this handler again, which parses it and stores 1.
        /// </summary>
        private void textBoxQuota_TextChanged_1(object sender, EventArgs e)
        {
            int result = 0;
            if (textBoxQuota.Text.Length != 0 && !(Int32.TryParse(textBoxQuota.Text, out result)))
            {
                System.Windows.Forms.MessageBox.Show("Please enter an integer for the quota.");
                Quota = 1;
                textBoxQuota.Text = "1";
            }
            else Quota = result;
        }

        /// <summary>
        /// Enables the radius box and clears the cached pattern. The Pattern getter reads the check box itself when deciding
        /// whether to round the corners.
        /// </summary>
        private void cornersCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The check box state is not one of the properties whose setters clear the cache, so
            // the cache is cleared here. Otherwise Pattern would return a shape built for the old
            // setting.
            _pat = null;
            if (cornersCheckBox.Checked)
            {
                radiusTextBox.Enabled = true;
            }
            else
            {
                radiusTextBox.Enabled = false;
            }
        }

        /// <summary>
        /// Empty text or a lone "." gives a radius of 0, which produces the plain rectangle. Values
        /// from 0 to 999 are stored. Negatives and values above 999 show a message and reset to 5.
        /// A radius above half the smaller side is stored but ignored by the Pattern getter.
        /// </summary>
        private void radiusTextBox_TextChanged(object sender, EventArgs e)
        {
            double result = 0;
            if (radiusTextBox.Text.Length != 0 && radiusTextBox.Text != "." && !(Double.TryParse(radiusTextBox.Text, out result)))
                System.Windows.Forms.MessageBox.Show("Please enter a number only for the radius.");
            else 
            {
                if (result < 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a positive number for the radius.");
                    Radius = 5;
                    radiusTextBox.Text = "5";
                }
                else if (result > 999)
                {
                    System.Windows.Forms.MessageBox.Show("Please enter a smaller number for the radius.");
                    Radius = 5;
                    radiusTextBox.Text = "5";
                }
                else
                    Radius = result;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on a form shown modally closes it with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// cancelButton's DialogResult is Cancel and it is the form's CancelButton, so clicking it
        /// or pressing Escape closes a modal dialog without code here.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {

        }

        private void BoxPattern_Load(object sender, EventArgs e)
        {

        }

        private void testBox_Load(object sender, EventArgs e)
        {

        }

      #region Windows Form Designer generated code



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
            // Only designer components are disposed here. The background brush is released only
            // through the BackgroundBrush setter.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.heightWidthRadio = new System.Windows.Forms.RadioButton();
            this.widthHeightRadio = new System.Windows.Forms.RadioButton();
            this.leftDimTextBox = new System.Windows.Forms.TextBox();
            this.rightDimTextBox = new System.Windows.Forms.TextBox();
            this.propertiesGroupBox = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxQuota = new System.Windows.Forms.TextBox();
            this._lbQuota = new System.Windows.Forms.Label();
            this.patternNameText = new System.Windows.Forms.TextBox();
            this._lbPatternName = new System.Windows.Forms.Label();
            this._lbRightProp = new System.Windows.Forms.Label();
            this._lbLeftProp = new System.Windows.Forms.Label();
            this._lbPatternSize = new System.Windows.Forms.Label();
            this.cornersGroupBox = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.radiusTextBox = new System.Windows.Forms.TextBox();
            this._lbRadius = new System.Windows.Forms.Label();
            this.cornersCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.propertiesGroupBox.SuspendLayout();
            this.cornersGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // heightWidthRadio
            // 
            this.heightWidthRadio.AutoSize = true;
            this.heightWidthRadio.Location = new System.Drawing.Point(119, 19);
            this.heightWidthRadio.Name = "heightWidthRadio";
            this.heightWidthRadio.Size = new System.Drawing.Size(90, 17);
            this.heightWidthRadio.TabIndex = 0;
            this.heightWidthRadio.TabStop = true;
            this.heightWidthRadio.Text = "Height, Width";
            this.heightWidthRadio.UseVisualStyleBackColor = true;
            this.heightWidthRadio.CheckedChanged += new System.EventHandler(this.heightWidthRadio_CheckedChanged);
            // 
            // widthHeightRadio
            // 
            this.widthHeightRadio.AutoSize = true;
            this.widthHeightRadio.Location = new System.Drawing.Point(16, 19);
            this.widthHeightRadio.Name = "widthHeightRadio";
            this.widthHeightRadio.Size = new System.Drawing.Size(90, 17);
            this.widthHeightRadio.TabIndex = 1;
            this.widthHeightRadio.TabStop = true;
            this.widthHeightRadio.Text = "Width, Height";
            this.widthHeightRadio.UseVisualStyleBackColor = true;
            this.widthHeightRadio.CheckedChanged += new System.EventHandler(this.widthHeightRadio_CheckedChanged);
            // 
            // leftDimTextBox
            // 
            this.leftDimTextBox.Location = new System.Drawing.Point(84, 56);
            this.leftDimTextBox.Name = "leftDimTextBox";
            this.leftDimTextBox.Size = new System.Drawing.Size(62, 20);
            this.leftDimTextBox.TabIndex = 2;
            this.leftDimTextBox.Text = "5.000";
            this.leftDimTextBox.TextChanged += new System.EventHandler(this.leftDimTextBox_TextChanged);
            // 
            // rightDimTextBox
            // 
            this.rightDimTextBox.Location = new System.Drawing.Point(170, 56);
            this.rightDimTextBox.Name = "rightDimTextBox";
            this.rightDimTextBox.Size = new System.Drawing.Size(63, 20);
            this.rightDimTextBox.TabIndex = 3;
            this.rightDimTextBox.Text = "5.000";
            this.rightDimTextBox.TextChanged += new System.EventHandler(this.rightDimTextBox_TextChanged);
            // 
            // propertiesGroupBox
            // 
            this.propertiesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.propertiesGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.propertiesGroupBox.Controls.Add(this.label1);
            this.propertiesGroupBox.Controls.Add(this.label4);
            this.propertiesGroupBox.Controls.Add(this.label3);
            this.propertiesGroupBox.Controls.Add(this.textBoxQuota);
            this.propertiesGroupBox.Controls.Add(this._lbQuota);
            this.propertiesGroupBox.Controls.Add(this.patternNameText);
            this.propertiesGroupBox.Controls.Add(this._lbPatternName);
            this.propertiesGroupBox.Controls.Add(this._lbRightProp);
            this.propertiesGroupBox.Controls.Add(this._lbLeftProp);
            this.propertiesGroupBox.Controls.Add(this._lbPatternSize);
            this.propertiesGroupBox.Controls.Add(this.widthHeightRadio);
            this.propertiesGroupBox.Controls.Add(this.rightDimTextBox);
            this.propertiesGroupBox.Controls.Add(this.heightWidthRadio);
            this.propertiesGroupBox.Controls.Add(this.leftDimTextBox);
            this.propertiesGroupBox.Location = new System.Drawing.Point(12, 12);
            this.propertiesGroupBox.Name = "propertiesGroupBox";
            this.propertiesGroupBox.Size = new System.Drawing.Size(265, 182);
            this.propertiesGroupBox.TabIndex = 6;
            this.propertiesGroupBox.TabStop = false;
            this.propertiesGroupBox.Text = "Properties";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(239, 59);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(15, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "in";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(152, 59);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "x";
            // 
            // textBoxQuota
            // 
            this.textBoxQuota.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxQuota.Location = new System.Drawing.Point(84, 108);
            this.textBoxQuota.Name = "textBoxQuota";
            this.textBoxQuota.Size = new System.Drawing.Size(62, 20);
            this.textBoxQuota.TabIndex = 12;
            this.textBoxQuota.Text = "1";
            this.textBoxQuota.TextChanged += new System.EventHandler(this.textBoxQuota_TextChanged_1);
            // 
            // _lbQuota
            // 
            this._lbQuota.AutoSize = true;
            this._lbQuota.Location = new System.Drawing.Point(36, 111);
            this._lbQuota.Name = "_lbQuota";
            this._lbQuota.Size = new System.Drawing.Size(42, 13);
            this._lbQuota.TabIndex = 10;
            this._lbQuota.Text = "Copies:";
            this._lbQuota.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // patternNameText
            // 
            this.patternNameText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.patternNameText.Location = new System.Drawing.Point(84, 82);
            this.patternNameText.Name = "patternNameText";
            this.patternNameText.Size = new System.Drawing.Size(100, 20);
            this.patternNameText.TabIndex = 8;
            this.patternNameText.TextChanged += new System.EventHandler(this.patternNameText_TextChanged);
            // 
            // _lbPatternName
            // 
            this._lbPatternName.AutoSize = true;
            this._lbPatternName.Location = new System.Drawing.Point(3, 85);
            this._lbPatternName.Name = "_lbPatternName";
            this._lbPatternName.Size = new System.Drawing.Size(75, 13);
            this._lbPatternName.TabIndex = 7;
            this._lbPatternName.Text = "Pattern Name:";
            this._lbPatternName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _lbRightProp
            // 
            this._lbRightProp.AutoSize = true;
            this._lbRightProp.Location = new System.Drawing.Point(184, 40);
            this._lbRightProp.Name = "_lbRightProp";
            this._lbRightProp.Size = new System.Drawing.Size(35, 13);
            this._lbRightProp.TabIndex = 6;
            this._lbRightProp.Text = "label3";
            this._lbRightProp.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // _lbLeftProp
            // 
            this._lbLeftProp.AutoSize = true;
            this._lbLeftProp.Location = new System.Drawing.Point(98, 40);
            this._lbLeftProp.Name = "_lbLeftProp";
            this._lbLeftProp.Size = new System.Drawing.Size(35, 13);
            this._lbLeftProp.TabIndex = 5;
            this._lbLeftProp.Text = "label2";
            this._lbLeftProp.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // _lbPatternSize
            // 
            this._lbPatternSize.AutoSize = true;
            this._lbPatternSize.Location = new System.Drawing.Point(11, 59);
            this._lbPatternSize.Name = "_lbPatternSize";
            this._lbPatternSize.Size = new System.Drawing.Size(67, 13);
            this._lbPatternSize.TabIndex = 4;
            this._lbPatternSize.Text = "Pattern Size:";
            this._lbPatternSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cornersGroupBox
            // 
            this.cornersGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cornersGroupBox.BackColor = System.Drawing.Color.Transparent;
            this.cornersGroupBox.Controls.Add(this.label2);
            this.cornersGroupBox.Controls.Add(this.radiusTextBox);
            this.cornersGroupBox.Controls.Add(this._lbRadius);
            this.cornersGroupBox.Controls.Add(this.cornersCheckBox);
            this.cornersGroupBox.Location = new System.Drawing.Point(12, 200);
            this.cornersGroupBox.Name = "cornersGroupBox";
            this.cornersGroupBox.Size = new System.Drawing.Size(265, 74);
            this.cornersGroupBox.TabIndex = 7;
            this.cornersGroupBox.TabStop = false;
            this.cornersGroupBox.Text = "Corners:";
            // 
            // label2
            // 
            this.label2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(190, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "in";
            // 
            // radiusTextBox
            // 
            this.radiusTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.radiusTextBox.Enabled = false;
            this.radiusTextBox.Location = new System.Drawing.Point(84, 43);
            this.radiusTextBox.Name = "radiusTextBox";
            this.radiusTextBox.Size = new System.Drawing.Size(100, 20);
            this.radiusTextBox.TabIndex = 2;
            this.radiusTextBox.TextChanged += new System.EventHandler(this.radiusTextBox_TextChanged);
            // 
            // _lbRadius
            // 
            this._lbRadius.AutoSize = true;
            this._lbRadius.Location = new System.Drawing.Point(35, 46);
            this._lbRadius.Name = "_lbRadius";
            this._lbRadius.Size = new System.Drawing.Size(43, 13);
            this._lbRadius.TabIndex = 1;
            this._lbRadius.Text = "Radius:";
            // 
            // cornersCheckBox
            // 
            this.cornersCheckBox.AutoSize = true;
            this.cornersCheckBox.Location = new System.Drawing.Point(16, 20);
            this.cornersCheckBox.Name = "cornersCheckBox";
            this.cornersCheckBox.Size = new System.Drawing.Size(135, 17);
            this.cornersCheckBox.TabIndex = 0;
            this.cornersCheckBox.Text = "Use Radius on Corners";
            this.cornersCheckBox.UseVisualStyleBackColor = true;
            this.cornersCheckBox.CheckedChanged += new System.EventHandler(this.cornersCheckBox_CheckedChanged);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(121, 280);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(202, 280);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(11, 138);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(243, 41);
            this.label1.TabIndex = 16;
            this.label1.Text = "*Note* if you insert more than 1 in the Copies Box, press F3 to Quick Nest the pa" +
                "tterns for cutting.";
            // 
            // BoxPattern
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(289, 310);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cornersGroupBox);
            this.Controls.Add(this.propertiesGroupBox);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(400, 344);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(297, 344);
            this.Name = "BoxPattern";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Create Box Pattern";
            this.Load += new System.EventHandler(this.BoxPattern_Load);
            this.propertiesGroupBox.ResumeLayout(false);
            this.propertiesGroupBox.PerformLayout();
            this.cornersGroupBox.ResumeLayout(false);
            this.cornersGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.RadioButton heightWidthRadio;
        private System.Windows.Forms.RadioButton widthHeightRadio;
        /// <summary>
        /// What these two boxes mean depends on the checked radio button: the left box is height in
        /// height-width mode and width in width-height mode.
        /// </summary>
        private System.Windows.Forms.TextBox leftDimTextBox;
        private System.Windows.Forms.TextBox rightDimTextBox;
        private System.Windows.Forms.GroupBox propertiesGroupBox;
        /// <summary>
        /// The radio handlers rewrite these labels to Width or Height to match the text boxes below
        /// them.
        /// </summary>
        private System.Windows.Forms.Label _lbRightProp;
        private System.Windows.Forms.Label _lbLeftProp;
        private System.Windows.Forms.Label _lbPatternSize;
        private System.Windows.Forms.TextBox patternNameText;
        private System.Windows.Forms.Label _lbPatternName;
        private System.Windows.Forms.Label _lbQuota;
        private System.Windows.Forms.TextBox textBoxQuota;
        private System.Windows.Forms.GroupBox cornersGroupBox;
        /// <summary>
        /// The Pattern getter reads Checked directly when deciding whether to round the corners.
        /// </summary>
        private System.Windows.Forms.CheckBox cornersCheckBox;
        private System.Windows.Forms.TextBox radiusTextBox;
        private System.Windows.Forms.Label _lbRadius;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;

      #endregion
    }
}
