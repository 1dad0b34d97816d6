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
    public class MyNestingResultNestResult {
        private MyNestingResultNestResultSheet[] nestedSheetsField;
        private MyNestingResultNestResultUnplaced[] unplacedPartsField;
        private int sheetsNestedField;
        private int partsNestedField;
        private int partsUnplacedField;
        private double utilField;
    
        [XmlArrayItemAttribute("Sheet", IsNullable=false)]
        public MyNestingResultNestResultSheet[] NestedSheets {
            get {
                return this.nestedSheetsField;
            }
            set {
                this.nestedSheetsField = value;
            }
        }
        
        [XmlArrayItemAttribute("Unplaced", IsNullable=false)]
        public MyNestingResultNestResultUnplaced[] UnplacedParts {
            get {
                return this.unplacedPartsField;
            }
            set {
                this.unplacedPartsField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int SheetsNested {
            get {
                return this.sheetsNestedField;
            }
            set {
                this.sheetsNestedField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int PartsNested {
            get {
                return this.partsNestedField;
            }
            set {
                this.partsNestedField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public int PartsUnplaced {
            get {
                return this.partsUnplacedField;
            }
            set {
                this.partsUnplacedField = value;
            }
        }
        
        [XmlAttributeAttribute()]
        public double Util {
            get {
                return this.utilField;
            }
            set {
                this.utilField = value;
            }
        }
    }
}
