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
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataCluster : IFinalizeNestingJob {
        private MyNestingDataClusterPart partField;
        private string nameField;
        private int xField;
        private int yField;
        private double angleField;
        private string angleSettingField;
        private bool canMirrorField;
        private int quantityField;

        public MyNestingDataClusterPart Part {
            get {
                return this.partField;
            }
            set {
                this.partField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int X {
            get {
                return this.xField;
            }
            set {
                this.xField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int Y {
            get {
                return this.yField;
            }
            set {
                this.yField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double Angle {
            get {
                return this.angleField;
            }
            set {
                this.angleField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string AngleSetting {
            get {
                return this.angleSettingField;
            }
            set {
                this.angleSettingField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public bool CanMirror {
            get {
                return this.canMirrorField;
            }
            set {
                this.canMirrorField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }

        public MyNestingDataCluster()
        {
        }

        public MyNestingDataCluster(string name, string patternId, int quantity, double x, double y, double angle, bool canMirror = false)
        {
            this.Name = name;
            this.Quantity = quantity;
            this.X = (int) x;
            this.Y = (int) y;
            this.Angle = angle;
            this.AngleSetting = "Incremental";
            this.CanMirror = canMirror;
            this.partField = new MyNestingDataClusterPart(patternId);
        }

        public void FinalizeJob()
        {
            this.partField.FinalizeJob();
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataClusterPart : IFinalizeNestingJob
    {
        private MyNestingDataClusterPartExternal externalField;

        private MyNestingDataClusterPartInternal[] internalField;

        private string nameField;
        
        [XmlIgnore]
        private Collection<MyNestingDataClusterPartInternal> _internalCollection;

        public MyNestingDataClusterPartExternal External
        {
            get
            {
                return this.externalField;
            }
            set
            {
                this.externalField = value;
            }
        }
        
        [XmlElement("Internal")]
        public MyNestingDataClusterPartInternal[] Internal
        {
            get
            {
                return this.internalField;
            }
            set
            {
                this.internalField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        public MyNestingDataClusterPart()
        {
        }

        public MyNestingDataClusterPart(string name)
        {
            this.Name = name;
            this._internalCollection = new Collection<MyNestingDataClusterPartInternal>();
            this.externalField = new MyNestingDataClusterPartExternal();
        }

        public MyNestingDataClusterPartInternal AddInternalCluster()
        {
            MyNestingDataClusterPartInternal newInteriorCluster = new MyNestingDataClusterPartInternal();
            this._internalCollection.Add(newInteriorCluster);
            return newInteriorCluster;
        }

        public void FinalizeJob()
        {
            this.externalField.FinalizeJob();
            this.internalField = this._internalCollection.ToArray();
            foreach (MyNestingDataClusterPartInternal clusterPartInternal in this._internalCollection)
            {
                clusterPartInternal.FinalizeJob();
            }
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataClusterPartExternal : IFinalizeNestingJob
    {
        private object[] itemsField;

        [XmlIgnore]
        private Collection<object> itemCollection;
        
        [XmlElement("Arc", typeof(MyNestingDataClusterPartExternalArc))]
        [XmlElement("Line", typeof(MyNestingDataClusterPartExternalLine))]
        public object[] Items
        {
            get
            {
                return this.itemsField;
            }
            set
            {
                this.itemsField = value;
            }
        }

        public MyNestingDataClusterPartExternal()
        {
            this.itemCollection = new Collection<object>();
        }

        public void AddLine(double x1, double y1, double x2, double y2)
        {
            MyNestingDataClusterPartExternalLine nestLine = new MyNestingDataClusterPartExternalLine(x1, y1, x2, y2);
            this.itemCollection.Add(nestLine);
        }

        public void AddArc(double x1, double y1, double cX, double cY, double offset)
        {
            MyNestingDataClusterPartExternalArc nestArc = new MyNestingDataClusterPartExternalArc(x1, y1, cX, cY, offset);
            this.itemCollection.Add(nestArc);
        }

        public void FinalizeJob()
        {
            this.itemsField = this.itemCollection.ToArray();
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataClusterPartExternalArc {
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

        private MyNestingDataClusterPartExternalArc()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataClusterPartExternalArc(double x1, double y1, double cX, double cY, double offset)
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
    public class MyNestingDataClusterPartInternal : IFinalizeNestingJob
    {
        private MyNestingDataClusterPartInternalArc[] arcField;

        private MyNestingDataClusterPartInternalLine[] lineField;
        
        [XmlIgnore]
        private Collection<MyNestingDataClusterPartInternalArc> _arcCollection;

        [XmlIgnore]
        private Collection<MyNestingDataClusterPartInternalLine> _lineCollection;

        [XmlElement("Arc")]
        public MyNestingDataClusterPartInternalArc[] Arc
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
        public MyNestingDataClusterPartInternalLine[] Line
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

        public MyNestingDataClusterPartInternal()
        {
            this._arcCollection = new Collection<MyNestingDataClusterPartInternalArc>();
            this._lineCollection = new Collection<MyNestingDataClusterPartInternalLine>();
        }

        public void AddLine(double x1, double y1, double x2, double y2)
        {
            MyNestingDataClusterPartInternalLine nestLine = new MyNestingDataClusterPartInternalLine(x1, y1, x2, y2);
            this._lineCollection.Add(nestLine);
        }

        public void AddArc(double x1, double y1, double cX, double cY, double offset)
        {
            MyNestingDataClusterPartInternalArc nestArc = new MyNestingDataClusterPartInternalArc(x1, y1, cX, cY, offset);
            this._arcCollection.Add(nestArc);
        }

        public void FinalizeJob()
        {
            this.arcField = this._arcCollection.ToArray();
            this.lineField = this._lineCollection.ToArray();
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataClusterPartInternalArc {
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

        private MyNestingDataClusterPartInternalArc()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataClusterPartInternalArc(double x1, double y1, double cX, double cY, double offset)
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
    public class MyNestingDataClusterPartExternalLine {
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

        public MyNestingDataClusterPartExternalLine()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataClusterPartExternalLine(double x1, double y1, double x2, double y2)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
        }
    }
    
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataClusterPartInternalLine {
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

        public MyNestingDataClusterPartInternalLine()
        {
        }

        /// <summary>
        /// Constructor to set values of the object immediately
        /// </summary>
        public MyNestingDataClusterPartInternalLine(double x1, double y1, double x2, double y2)
        {
            this.X1 = x1;
            this.Y1 = y1;
            this.X2 = x2;
            this.Y2 = y2;
        }
    }
}
