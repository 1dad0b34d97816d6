namespace Quaneren.Nesting.NestFab.Serialization
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataSheetExternalLine {
        private double x1Field;
        private double y1Field;
        private double x2Field;
        private double y2Field;

        [XmlAttributeAttribute()]
        public double X1 {
            get {
                return this.x1Field;
            }
            set {
                this.x1Field = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double Y1 {
            get {
                return this.y1Field;
            }
            set {
                this.y1Field = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double X2 {
            get {
                return this.x2Field;
            }
            set {
                this.x2Field = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double Y2 {
            get {
                return this.y2Field;
            }
            set {
                this.y2Field = value;
            }
        }

        public MyNestingDataSheetExternalLine()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataSheetExternalLine(double x1, double y1, double x2, double y2)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
        }
    }
}
