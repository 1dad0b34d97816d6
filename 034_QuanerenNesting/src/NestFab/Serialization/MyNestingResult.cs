namespace Quaneren.Nesting.NestFab.Serialization
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    /// <summary>
    /// The result file NestFab writes (NestResult.xml): the nested sheets with their placements and
    /// the parts left unplaced.
    /// </summary>
    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    [XmlRootAttribute(Namespace="", IsNullable=false)]
    public class MyNestingResult {
        private MyNestingResultNestResult nestResultField;

        public MyNestingResultNestResult NestResult {
            get {
                return this.nestResultField;
            }
            set {
                this.nestResultField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingResultNestResultSheet {
        private MyNestingResultNestResultSheetPlacement[] placementField;
        private string nameField;

        [XmlElementAttribute("Placement")]
        public MyNestingResultNestResultSheetPlacement[] Placement {
            get {
                return this.placementField;
            }
            set {
                this.placementField = value;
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
    }

    [GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingResultNestResultUnplaced {
        private string nameField;

        [XmlAttributeAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
}
