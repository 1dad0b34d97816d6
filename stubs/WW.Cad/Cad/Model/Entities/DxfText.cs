// Stand-in for WW.Cad (no registry serves it): the TEXT and MTEXT entities.
using System.Linq;
using WW.Cad.IO;
using WW.Cad.Util;
using WW.Math;

namespace WW.Cad.Model.Entities
{
    /// <summary>
    /// A single line of text in its object coordinate system (TEXT).
    /// </summary>
    public class DxfText : DxfEntity
    {
        internal DxfText()
        {
            Text = string.Empty;
        }

        public DxfText(string text, Point3D alignmentPoint1, double height)
        {
            Text = text ?? string.Empty;
            AlignmentPoint1 = alignmentPoint1;
            Height = height;
        }

        /// <summary>
        /// The text as stored, with its %% control codes.
        /// </summary>
        internal string Text { get; private set; }

        /// <summary>
        /// The text with its control codes turned into the characters they stand for.
        /// </summary>
        public string SimplifiedText
        {
            get { return DxfTextCodes.SimplifyText(Text); }
        }

        /// <summary>
        /// The first alignment point, the start of the text's base line (group 10).
        /// </summary>
        public Point3D AlignmentPoint1 { get; private set; }

        public double Height { get; private set; }

        /// <summary>
        /// The rotation in radians, counterclockwise from the X axis.
        /// </summary>
        public double Rotation { get; set; }

        public double Thickness { get; set; }

        internal override bool HasObjectCoordinates
        {
            get { return true; }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 1:
                    Text = group.Text;
                    return true;
                case 10:
                case 20:
                case 30:
                    AlignmentPoint1 = With(AlignmentPoint1, group);
                    return true;
                case 39:
                    Thickness = group.Double;
                    return true;
                case 40:
                    Height = group.Double;
                    return true;
                case 50:
                    Rotation = ToRadians(group.Double);
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }

        internal override void Write(DxfGroupWriter writer)
        {
            writer.BeginEntity("TEXT", this);
            writer.Write(100, "AcDbText");
            if (Thickness != 0)
            {
                writer.Write(39, Thickness);
            }

            writer.Write(10, AlignmentPoint1);
            writer.Write(40, Height);
            writer.Write(1, Text);
            if (Rotation != 0)
            {
                writer.Write(50, ToDegrees(Rotation));
            }

            writer.Write(7, "Standard");
            writer.Write(100, "AcDbText");
        }
    }

    /// <summary>
    /// A paragraph of formatted text (MTEXT).
    /// </summary>
    public class DxfMText : DxfEntity
    {
        private string _text = string.Empty;
        private bool _hasXAxis;
        private double _referenceWidth;
        private double _actualWidth;
        private double _actualHeight;
        private double _lineSpacingFactor = 1;
        private int _attachmentPoint = 1;

        internal DxfMText()
        {
            XAxis = new Vector3D(1, 0, 0);
        }

        /// <summary>
        /// The text without its format codes; paragraphs are separated by line breaks.
        /// </summary>
        public string SimplifiedText
        {
            get { return DxfTextCodes.SimplifyMText(_text); }
        }

        /// <summary>
        /// The attachment point of the text (group 10).
        /// </summary>
        public Point3D InsertionPoint { get; private set; }

        /// <summary>
        /// The direction of the text's lines (group 11, or the rotation of group 50).
        /// </summary>
        public Vector3D XAxis { get; private set; }

        /// <summary>
        /// The nominal character height (group 40).
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// The box the text takes, in the text's own axes with the insertion point as origin: placed by
        /// the attachment point and sized by the extents the file gives (groups 42 and 43) or else
        /// worked out from the lines, the character height and the line spacing.
        /// </summary>
        public Bounds2D TextBounds
        {
            get
            {
                string[] lines = SimplifiedText.Split('\n');
                double width = _actualWidth;
                if (width <= 0)
                {
                    width = lines.Max(line => line.Length) * Height * 0.6;
                    if (_referenceWidth > 0 && width > _referenceWidth)
                    {
                        width = _referenceWidth;
                    }
                }

                double height = _actualHeight;
                if (height <= 0)
                {
                    height = Height + (lines.Length - 1) * Height * 5.0 / 3.0 * _lineSpacingFactor;
                }

                int column = (_attachmentPoint - 1) % 3;
                int row = (_attachmentPoint - 1) / 3;
                double minX = -column * width / 2;
                double maxY = row == 0 ? 0 : row == 1 ? height / 2 : height;
                return new Bounds2D(new Point2D(minX, maxY - height), new Point2D(minX + width, maxY));
            }
        }

        internal override bool ApplyGroup(DxfGroup group)
        {
            switch (group.Code)
            {
                case 1:
                case 3:
                    // Long texts come in pieces of 250 characters (group 3) ended by group 1.
                    _text += group.Text;
                    return true;
                case 10:
                case 20:
                case 30:
                    InsertionPoint = With(InsertionPoint, group);
                    return true;
                case 11:
                case 21:
                case 31:
                    XAxis = With(_hasXAxis ? XAxis : new Vector3D(0, 0, 0), group);
                    _hasXAxis = true;
                    return true;
                case 40:
                    Height = group.Double;
                    return true;
                case 41:
                    _referenceWidth = group.Double;
                    return true;
                case 42:
                    _actualWidth = group.Double;
                    return true;
                case 43:
                    _actualHeight = group.Double;
                    return true;
                case 44:
                    _lineSpacingFactor = group.Double;
                    return true;
                case 50:
                    // The rotation is stored in degrees, as AutoCAD writes it.
                    if (!_hasXAxis)
                    {
                        double angle = ToRadians(group.Double);
                        XAxis = new Vector3D(System.Math.Cos(angle), System.Math.Sin(angle), 0);
                    }

                    return true;
                case 71:
                    int attachment = group.Int;
                    _attachmentPoint = attachment >= 1 && attachment <= 9 ? attachment : 1;
                    return true;
                default:
                    return base.ApplyGroup(group);
            }
        }
    }
}
