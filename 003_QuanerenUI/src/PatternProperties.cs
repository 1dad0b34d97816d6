/*
 * Shows a form whose tabs each hold a PropertyGrid over the same PatternValues copies of the given
 * patterns, with each grid filtered to the category named by its tab. Edits change only those
 * copies. When the form closes with OK and some copy has changed, an AnonymousTask is added to the
 * document. It holds the patterns' values as they were and the edited values, and each delegate
 * applies one set, then invalidates the project's patterns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>
    /// The properties of one or more patterns, one tab per page (name and group, rotation, fill
    /// colours, quotas), opened on the page asked for. Changes are made on OK as one undo step.
    /// </summary>
    public class PatternProperties : Form
    {
        private readonly Document _doc;
        private readonly List<PatternValues> _values;
        private readonly TabControl _tabs = new TabControl();

        public PatternProperties(Document doc, PatternPropertyPage startPage, IEnumerable<Pattern> patterns)
        {
            _doc = doc;
            // There is one PatternValues per pattern. All the grids share these objects, so an
            // edit on any page lands in the same copy.
            _values = patterns.Select(p => new PatternValues(p)).ToList();

            // The pattern name appears in the title only when exactly one pattern is being edited.
            Text = _values.Count == 1 ? "Pattern Properties - " + _values[0].Pattern.Name : "Pattern Properties";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 380);

            AddPage(PatternPropertyPage.General, "General");
            AddPage(PatternPropertyPage.Rotation, "Rotation");
            AddPage(PatternPropertyPage.FillColors, "Fill Colors");
            AddPage(PatternPropertyPage.Quotas, "Quotas");
            _tabs.Dock = DockStyle.Fill;
            // The start page is found by the PatternPropertyPage stored in each tab's Tag. If none
            // matches, the first page stays selected.
            TabPage start = _tabs.TabPages.Cast<TabPage>().FirstOrDefault(t => (PatternPropertyPage)t.Tag == startPage);
            if (start != null)
                _tabs.SelectedTab = start;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(_tabs);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void AddPage(PatternPropertyPage page, string title)
        {
            TabPage tab = new TabPage(title) { Tag = page };
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, HelpVisible = false };
            // The grid shows only properties whose Category equals title, so each tab title must
            // match the Category strings on PatternValues exactly, as "Fill Colors" does.
            grid.BrowsableAttributes = new AttributeCollection(new CategoryAttribute(title));
            // With several objects selected, the grid shows the values they share and writes an
            // edit to all of them.
            grid.SelectedObjects = _values.ToArray();
            tab.Controls.Add(grid);
            _tabs.TabPages.Add(tab);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Nothing is recorded on Cancel or when no copy has changed.
            if (DialogResult == DialogResult.OK && _values.Any(v => v.IsChanged))
            {
                // New PatternValues read the patterns as they stand now, which are the values from
                // before the dialog's edits, because the edits so far have touched only the
                // copies.
                List<PatternValues> before = _values.Select(v => new PatternValues(v.Pattern)).ToList();
                // Every copy goes in, changed or not. Applying an unchanged copy writes back the
                // same values it read.
                List<PatternValues> after = _values;
                _doc.AddTask(new AnonymousTask("Pattern Properties",
                    delegate { foreach (var v in before) v.Apply(); _doc.Project.Patterns.InvalidatePatterns(); },
                    delegate { foreach (var v in after) v.Apply(); _doc.Project.Patterns.InvalidatePatterns(); },
                    false));
            }
            base.OnFormClosed(e);
        }

        /// <summary>The values of one pattern the pages edit, made on the pattern by Apply.</summary>
        private class PatternValues
        {
            private readonly Pattern _pattern;
            /// <summary>
            /// A copy of the pattern's constraints, or defaults when the pattern has none, so edits
            /// do not reach the pattern until Apply.
            /// </summary>
            private readonly NestingConstraints _constraints;
            private string _name;
            private int _group;
            private double _rotation;
            private bool _flipped;
            /// <summary>
            /// Set by every setter, even one given the value already held.
            /// </summary>
            private bool _changed;

            public PatternValues(Pattern pattern)
            {
                _pattern = pattern;
                _name = pattern.Name;
                _group = pattern.Group;
                _rotation = pattern.Rotation;
                _flipped = pattern.Flipped;
                _constraints = pattern.NestingConstraints == null ? new NestingConstraints() : new NestingConstraints(pattern.NestingConstraints);
            }

            [Browsable(false)]
            public Pattern Pattern { get { return _pattern; } }

            [Browsable(false)]
            public bool IsChanged { get { return _changed; } }

            [Category("General")]
            public string Name { get { return _name; } set { _name = value; _changed = true; } }

            [Category("General")]
            public int Group { get { return _group; } set { _group = value; _changed = true; } }

            [Category("Rotation"), Description("Rotation in radians.")]
            public double Rotation { get { return _rotation; } set { _rotation = value; _changed = true; } }

            [Category("Rotation")]
            public bool Flipped { get { return _flipped; } set { _flipped = value; _changed = true; } }

            [Category("Rotation")]
            public Constraint Constraint { get { return _constraints.Constraint; } set { _constraints.Constraint = value; _changed = true; } }

            [Category("Rotation")]
            public bool InitialAngleFromPattern { get { return _constraints.InitialAngleFromPattern; } set { _constraints.InitialAngleFromPattern = value; _changed = true; } }

            [Category("Rotation"), Description("Tilt in radians allowed round a constrained angle.")]
            public double Tilt { get { return _constraints.Tilt; } set { _constraints.Tilt = value; _changed = true; } }

            [Category("Fill Colors")]
            public FillStyle PatternFillStyle { get { return _constraints.PatternFillStyle; } set { _constraints.PatternFillStyle = value; _changed = true; } }

            [Category("Fill Colors")]
            public System.Drawing.Color PatternFillColor
            {
                get { return ToColor(_constraints.PatternFillColor); }
                // Only red, green and blue are kept, so the colour read back is always opaque.
                set { _constraints.PatternFillColor = new CallabexColor(value.R, value.G, value.B); _changed = true; }
            }

            [Category("Fill Colors")]
            public FillStyle CopyFillStyle { get { return _constraints.CopyFillStyle; } set { _constraints.CopyFillStyle = value; _changed = true; } }

            [Category("Fill Colors")]
            public System.Drawing.Color CopyFillColor
            {
                get { return ToColor(_constraints.CopyFillColor); }
                set { _constraints.CopyFillColor = new CallabexColor(value.R, value.G, value.B); _changed = true; }
            }

            [Category("Quotas")]
            public int Quota { get { return _constraints.Quota; } set { _constraints.Quota = value; _changed = true; } }

            [Category("Quotas")]
            public int QuotaMultiplier { get { return _constraints.QuotaMultiplier; } set { _constraints.QuotaMultiplier = value; _changed = true; } }

            [Category("Quotas")]
            public bool EnforceLimits { get { return _constraints.EnforceLimits; } set { _constraints.EnforceLimits = value; _changed = true; } }

            public void Apply()
            {
                _pattern.Name = _name;
                _pattern.Group = _group;
                _pattern.Rotation = _rotation;
                _pattern.Flipped = _flipped;
                // Apply hands the pattern a fresh copy of the constraints. The same PatternValues
                // can then be applied again on each undo or redo without sharing constraints with
                // the pattern.
                _pattern.NestingConstraints = new NestingConstraints(_constraints);
            }

            private static System.Drawing.Color ToColor(CallabexColor c)
            {
                return System.Drawing.Color.FromArgb(c.R, c.G, c.B);
            }
        }
    }
}
