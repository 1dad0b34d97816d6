using System.Collections.ObjectModel;
using System.Linq;
#pragma warning disable 1591

namespace Quaneren.Nesting.NestFab.Serialization
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataSheet : IFinalizeNestingJob
    {
        private MyNestingDataSheetExternal externalField;

        private MyNestingDataSheetInternal[] internalField;

        private string nameField;

        private byte priorityField;

        private byte quantityField;

        private double xField;

        private double yField;

        [System.Xml.Serialization.XmlIgnore]
        private Collection<MyNestingDataSheetInternal> internalsCollection;

        /// <remarks/>
        public MyNestingDataSheetExternal External {
            get {
                return this.externalField;
            }
            set {
                this.externalField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Internal")]
        public MyNestingDataSheetInternal[] Internal {
            get {
                return this.internalField;
            }
            set {
                this.internalField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Priority {
            get {
                return this.priorityField;
            }
            set {
                this.priorityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double X {
            get {
                return this.xField;
            }
            set {
                this.xField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double Y {
            get {
                return this.yField;
            }
            set {
                this.yField = value;
            }
        }

        public MyNestingDataSheet()
        {
            externalField = new MyNestingDataSheetExternal();
            internalsCollection = new Collection<MyNestingDataSheetInternal>();
        }

        public MyNestingDataSheet(string name, int priority, int quantity, double x, double y)
        {
            if (internalsCollection == null)
            {
                internalsCollection = new Collection<MyNestingDataSheetInternal>();
            }
            if (externalField == null)
            {
                externalField = new MyNestingDataSheetExternal();
            }

            Name = name;
            Priority = (byte)priority;
            Quantity = (byte)quantity;
            X = x;
            Y = y;
        }

        public MyNestingDataSheetInternal NewObstruction()
        {
            var obst = new MyNestingDataSheetInternal();
            internalsCollection.Add(obst);
            return obst;
        }

        public void FinalizeJob()
        {
            internalField = internalsCollection.ToArray();
            foreach (var obst in internalField)
            {
                obst.FinalizeJob();
            }

            externalField.FinalizeJob();
        }
    }
}
