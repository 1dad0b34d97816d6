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
    public class MyNestingDataSheetExternalArc {
        private double x1Field;
        private double y1Field;
        private double cxField;
        private double cyField;
        private double offsetField;
    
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
        public double CX {
            get {
                return this.cxField;
            }
            set {
                this.cxField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double CY {
            get {
                return this.cyField;
            }
            set {
                this.cyField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double Offset {
            get {
                return this.offsetField;
            }
            set {
                this.offsetField = value;
            }
        }

        public MyNestingDataSheetExternalArc()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataSheetExternalArc(double x1, double y1, double cX, double cY, double offset)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.CX = cX;
            this.CY = cY;
            this.Offset = offset;
        }
    }
}
