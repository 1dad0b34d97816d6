/*
 * Shows a DrawerOptions object in a property grid and passes every change on to a set of drawer
 * hosts. Each DrawerOptionChanged event from the options calls UpdateSettings on every non-null
 * host. Save writes the options to an XML file. Open reads them back from one, swaps in the loaded
 * object and refreshes the hosts. A timer fades the window to full opacity when it is activated,
 * and to half opacity when it loses focus while lying clear of its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Quaneren.UI
{
    public class DisplaySettings : Form
    {
        private IDrawerHost[] _hosts;
        private DrawerOptions _opts;
        private PropertyGrid propertyGrid1;
        private Timer timer1;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbSave;
        private ToolStripButton tsbOpen;
        /// <summary>
        /// Starts at 0, so the window stays invisible until its first activation fades it in.
        /// </summary>
        private double _dTargetOpacity = 0.0;
        /// <summary>
        /// Opacity change applied on each timer tick; TargetOpacity recomputes it.
        /// </summary>
        private double _dDeltaO = 0.0;
        private IContainer components = null;

        public DisplaySettings(DrawerOptions opts, params IDrawerHost[] hosts)
        {
            _hosts = hosts;
            _opts = opts;
            _opts.DrawerOptionChanged += DrawerOptionChanged;
            InitializeComponent();
            this.propertyGrid1.SelectedObject = _opts;
            this.Opacity = _dTargetOpacity;

            // Hooked after InitializeComponent because that is where timer1 is created.
            this.timer1.Tick += (new EventHandler(this.timer1_Tick));
        }

        private void DrawerOptionChanged(object sender, EventArgs e)
        {
            foreach (IDrawerHost host in _hosts)
            {
                if (host != null)
                    host.UpdateSettings(_opts);
            }
        }

        public double TargetOpacity
        {
            get { return _dTargetOpacity; }
            set 
            {
                _dTargetOpacity = value;
                if (this.Opacity != _dTargetOpacity)
                {
                    this.timer1.Interval = 10;
                    // The fade always takes 50 steps of 10 ms. For example, going from 0.5 to 1.0
                    // gives a step of 0.01 and takes about half a second.
                    _dDeltaO = (_dTargetOpacity - this.Opacity) / 50;
                    this.timer1.Enabled = true;
                    this.timer1.Start();
                }
            }
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            this.Opacity += _dDeltaO;

            // Stops once within 0.01 of the target rather than testing for exact equality.
            if (Math.Abs(this.Opacity - _dTargetOpacity) < 0.01)
            {
                timer1.Stop();
                timer1.Enabled = false;
            }
        }

        private void DisplaySettingsActive(object sender, EventArgs e)
        {
            TargetOpacity = 1.0;
        }

        private void DisplaySettingsInactive(object sender, EventArgs e)
        {
            // With no owner the window never dims.
            if (this.Owner != null)
            {
                // Dims only when none of the four corners lies inside the owner's bounds. A window
                // overlapping its owner stays opaque.
                if (!this.Owner.Bounds.Contains(Bounds.Left, Bounds.Bottom) &&
                    !this.Owner.Bounds.Contains(Bounds.Left, Bounds.Top) &&
                    !this.Owner.Bounds.Contains(Bounds.Right, Bounds.Bottom) &&
                    !this.Owner.Bounds.Contains(Bounds.Right, Bounds.Top))
                    TargetOpacity = 0.5;
            }
        }

        private void tsbSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog ofd = new SaveFileDialog();
            ofd.Filter = "Display Settings (*.xml)|*.xml";
            ofd.Title = "Save Display Settings";
            
            if( ofd.ShowDialog(this) == DialogResult.OK )
            {
                using (Stream openDlgStream = ofd.OpenFile())
                {
                    using (XmlTextWriter xReader = new XmlTextWriter(openDlgStream, Encoding.UTF8))
                    {
                        DrawerOptions.SaveSettings(xReader, _opts);
                    }
                }
            }
        }

        private void tsbOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Display Settings (*.xml)|*.xml";
            ofd.Title = "Open Display Settings";

            if (ofd.ShowDialog(this) == DialogResult.OK)
            {
                using (Stream openDlgStream = ofd.OpenFile())
                {
                    using (XmlTextReader xReader = new XmlTextReader(openDlgStream))
                    {
                        // A null resolver keeps the reader from resolving external resources.
                        xReader.XmlResolver = null;
                        DrawerOptions opts = DrawerOptions.LoadSettings(xReader);
                        if (opts != null)
                        {
                            // The old options are unhooked before the swap so their events no
                            // longer reach the hosts.
                            _opts.DrawerOptionChanged -= DrawerOptionChanged;
                            _opts = opts;
                            _opts.DrawerOptionChanged += DrawerOptionChanged;
                            this.propertyGrid1.SelectedObject = _opts;
                            // Raised by hand so the hosts get the loaded values at once.
                            DrawerOptionChanged(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Activated and Deactivate handlers wired here drive the fade.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DisplaySettings));
            this.propertyGrid1 = new PropertyGrid();
            this.timer1 = new Timer(this.components);
            this.toolStrip1 = new ToolStrip();
            this.tsbSave = new ToolStripButton();
            this.tsbOpen = new ToolStripButton();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            this.propertyGrid1.Dock = DockStyle.Fill;
            this.propertyGrid1.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.propertyGrid1.Location = new Point(0, 25);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new Size(270, 347);
            this.propertyGrid1.TabIndex = 0;
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
                this.tsbSave,
                this.tsbOpen});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(270, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            this.tsbSave.Image = ((Image)(resources.GetObject("tsbSave.Image")));
            this.tsbSave.ImageTransparentColor = Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new Size(51, 22);
            this.tsbSave.Text = "Save";
            this.tsbSave.ToolTipText = "Save Settings";
            this.tsbSave.Click += new EventHandler(this.tsbSave_Click);
            this.tsbOpen.Image = ((Image)(resources.GetObject("tsbOpen.Image")));
            this.tsbOpen.ImageTransparentColor = Color.Magenta;
            this.tsbOpen.Name = "tsbOpen";
            this.tsbOpen.Size = new Size(53, 22);
            this.tsbOpen.Text = "Open";
            this.tsbOpen.ToolTipText = "Open Settings";
            this.tsbOpen.Click += new EventHandler(this.tsbOpen_Click);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(270, 372);
            this.Controls.Add(this.propertyGrid1);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DisplaySettings";
            this.ShowInTaskbar = false;
            this.Text = "Display Settings";
            this.Deactivate += new EventHandler(this.DisplaySettingsInactive);
            this.Activated += new EventHandler(this.DisplaySettingsActive);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
