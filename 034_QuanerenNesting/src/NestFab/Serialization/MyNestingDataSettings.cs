using Res = Quaneren.Nesting.Properties.Resources;
#pragma warning disable 1591

namespace Quaneren.Nesting.NestFab.Serialization
{
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.33440")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class MyNestingDataSettings
    {
        
        private string unitsField;
        
        private double initialSpacingField;
        
        private double minSpacingField;
        
        private double edgeSpacingField;
        
        private bool disableMirrorOptionField;
        
        private bool exitAfterBuyField;
        
        private bool startNestingField;
        
        private bool startNestingFieldSpecified;
        
        private bool offerDXFSaveField;
        
        private bool offerDXFSaveFieldSpecified;
        
        private bool suppressImportErrorsField;
        
        private bool suppressImportErrorsFieldSpecified;
        
        private bool saveXMLOnExitField;
        
        private bool saveXMLOnExitFieldSpecified;
        
        private double nestingEfficiencyToReachField;
        
        private bool nestingEfficiencyToReachFieldSpecified;
        
        private int nestingTimeMaxSecondsField;
        
        private bool nestingTimeMaxSecondsFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Units
        {
            get
            {
                return this.unitsField;
            }
            set
            {
                this.unitsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double InitialSpacing
        {
            get
            {
                return this.initialSpacingField;
            }
            set
            {
                this.initialSpacingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double MinSpacing
        {
            get
            {
                return this.minSpacingField;
            }
            set
            {
                this.minSpacingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double EdgeSpacing
        {
            get
            {
                return this.edgeSpacingField;
            }
            set
            {
                this.edgeSpacingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DisableMirrorOption
        {
            get
            {
                return this.disableMirrorOptionField;
            }
            set
            {
                this.disableMirrorOptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ExitAfterBuy
        {
            get
            {
                return this.exitAfterBuyField;
            }
            set
            {
                this.exitAfterBuyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool StartNesting
        {
            get
            {
                return this.startNestingField;
            }
            set
            {
                this.startNestingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartNestingSpecified
        {
            get
            {
                return this.startNestingFieldSpecified;
            }
            set
            {
                this.startNestingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OfferDXFSave
        {
            get
            {
                return this.offerDXFSaveField;
            }
            set
            {
                this.offerDXFSaveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OfferDXFSaveSpecified
        {
            get
            {
                return this.offerDXFSaveFieldSpecified;
            }
            set
            {
                this.offerDXFSaveFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SuppressImportErrors
        {
            get
            {
                return this.suppressImportErrorsField;
            }
            set
            {
                this.suppressImportErrorsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SuppressImportErrorsSpecified {
            get {
                return this.suppressImportErrorsFieldSpecified;
            }
            set {
                this.suppressImportErrorsFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SaveXMLOnExit {
            get {
                return this.saveXMLOnExitField;
            }
            set {
                this.saveXMLOnExitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SaveXMLOnExitSpecified {
            get {
                return this.saveXMLOnExitFieldSpecified;
            }
            set {
                this.saveXMLOnExitFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public double NestingEfficiencyToReach {
            get {
                return this.nestingEfficiencyToReachField;
            }
            set {
                this.nestingEfficiencyToReachField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NestingEfficiencyToReachSpecified {
            get {
                return this.nestingEfficiencyToReachFieldSpecified;
            }
            set {
                this.nestingEfficiencyToReachFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int NestingTimeMaxSeconds {
            get {
                return this.nestingTimeMaxSecondsField;
            }
            set {
                this.nestingTimeMaxSecondsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NestingTimeMaxSecondsSpecified {
            get {
                return this.nestingTimeMaxSecondsFieldSpecified;
            }
            set {
                this.nestingTimeMaxSecondsFieldSpecified = value;
            }
        }

        public void SetQuanerenDefaults()
        {
            Units = Res.MillimetersAbbreviation;

            ExitAfterBuy = true;

            StartNesting = true;
            StartNestingSpecified = true;

            OfferDXFSave = false;
            OfferDXFSaveSpecified = true;

            InitialSpacing = 0;

            DisableMirrorOption = true;

            SuppressImportErrors = true;
            SuppressImportErrorsSpecified = true;

            SaveXMLOnExit = true;
            SaveXMLOnExitSpecified = true;
        }

        public void SetNestingEfficiency(int percent)
        {
            NestingEfficiencyToReach = percent;
            NestingEfficiencyToReachSpecified = true;
        }

        public void SetMaxTime(int seconds)
        {
            NestingTimeMaxSeconds = seconds;
            NestingTimeMaxSecondsSpecified = true;
        }
    }
}
