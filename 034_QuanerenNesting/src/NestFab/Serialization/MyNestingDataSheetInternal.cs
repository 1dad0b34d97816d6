namespace Quaneren.Nesting.NestFab.Serialization
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Collections.ObjectModel;
    using System.Linq;

    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true)]
    public class MyNestingDataSheetInternal : IFinalizeNestingJob
    {
        private MyNestingDataSheetInternalArc[] arcField;

        private MyNestingDataSheetInternalLine[] lineField;

        [XmlIgnore]
        private Collection<MyNestingDataSheetInternalArc> arcCollection;

        [XmlIgnore]
        private Collection<MyNestingDataSheetInternalLine> lineCollection;

        [XmlElement("Arc")]
        public MyNestingDataSheetInternalArc[] Arc
        {
            get
            {
                return this.arcField;
            }
            set
            {
                this.arcField = value;
            }
        }
        
        [XmlElement("Line")]
        public MyNestingDataSheetInternalLine[] Line
        {
            get
            {
                return this.lineField;
            }
            set
            {
                this.lineField = value;
            }
        }

        public MyNestingDataSheetInternal()
        {
            this.arcCollection = new Collection<MyNestingDataSheetInternalArc>();
            this.lineCollection = new Collection<MyNestingDataSheetInternalLine>();
        }

        public void AddLine(double x1, double y1, double x2, double y2)
        {
            MyNestingDataSheetInternalLine nestLine = new MyNestingDataSheetInternalLine(x1, y1, x2, y2);
            this.lineCollection.Add(nestLine);
        }

        public void AddArc(double x1, double y1, double cX, double cY, double offset)
        {
            MyNestingDataSheetInternalArc nestArc = new MyNestingDataSheetInternalArc(x1, y1, cX, cY, offset);
            this.arcCollection.Add(nestArc);
        }

        public void FinalizeJob()
        {
            this.arcField = this.arcCollection.ToArray();
            this.lineField = this.lineCollection.ToArray();
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataSheetInternalArc {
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

        public MyNestingDataSheetInternalArc()
        {
        }

        /// <summary>
        /// Constructor to set values of the object at creation
        /// </summary>
        public MyNestingDataSheetInternalArc(double x1, double y1, double cX, double cY, double offset)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.CX = cX;
            this.CY = cY;
            this.Offset = offset;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataSheetInternalLine {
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

        public MyNestingDataSheetInternalLine()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataSheetInternalLine(double x1, double y1, double x2, double y2)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
        }
    }
}
