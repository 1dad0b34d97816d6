/*
 * Edits the nesting spacing, group nesting and table length, which live as static values on
 * Material and Table, through a private Values object shown in a property grid. Values copies the
 * current statics when the form is built, and the grid edits only that copy. OnFormClosed writes
 * all four back when the result is OK, so Cancel leaves the statics untouched. The short form
 * hides every property outside the Spacing category.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Quaneren.Core;

namespace Quaneren.UI
{
    /// <summary>
    /// The nesting settings: the spacing kept round copies and, in the extended form (also the
    /// HideShot one), whether a selection nests as one block and how long a table is. They are
    /// the same for every material and are set on OK.
    /// </summary>
    public class NestSettings : Form
    {
        public enum Product
        {
            Standard,
            HideShot
        }

        private readonly Values _values = new Values();

        public NestSettings()
            : this(false)
        {
        }

        /// <summary>
        /// HideShot opens the extended form and Standard opens the short one.
        /// </summary>
        public NestSettings(Product product)
            : this(product == Product.HideShot)
        {
        }

        public NestSettings(bool extended)
        {
            Text = "Nest Settings";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(340, extended ? 260 : 200);

            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            // The grid lists only properties whose attributes match this filter, so the short form
            // shows just the two Spacing values. The Nesting values are still written back on OK,
            // unchanged from their snapshot.
            if (!extended)
                grid.BrowsableAttributes = new AttributeCollection(new CategoryAttribute("Spacing"));
            grid.SelectedObject = _values;

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(grid);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                Material.InterCopySpacing = _values.InterCopySpacing;
                Material.MaterialEdgeSpacing = _values.MaterialEdgeSpacing;
                Material.NestAsGroup = _values.NestAsGroup;
                Table.TotalLength = _values.TableLength;
            }
            base.OnFormClosed(e);
        }

        private class Values
        {
            public Values()
            {
                // The snapshot is taken at construction, so OK stores these values even if the
                // statics changed while the dialog was open.
                InterCopySpacing = Material.InterCopySpacing;
                MaterialEdgeSpacing = Material.MaterialEdgeSpacing;
                NestAsGroup = Material.NestAsGroup;
                TableLength = Table.TotalLength;
            }

            [Category("Spacing"), Description("The gap kept between two copies.")]
            public double InterCopySpacing { get; set; }

            [Category("Spacing"), Description("The gap kept between copies and the edges of the material.")]
            public double MaterialEdgeSpacing { get; set; }

            [Category("Nesting"), Description("True to nest the selected copies as one block.")]
            public bool NestAsGroup { get; set; }

            [Category("Nesting"), Description("The length of a table.")]
            public double TableLength { get; set; }
        }
    }
}
