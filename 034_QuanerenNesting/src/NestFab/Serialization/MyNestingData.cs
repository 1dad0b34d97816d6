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
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class MyNestingData : IFinalizeNestingJob
    {
        private MyNestingDataSettings settingsField;

        private string metadataField;

        private MyNestingDataSheet[] sheetsField;

        private MyNestingDataCluster[] partsField;

        private string versionField;

        private string idField;

        [System.Xml.Serialization.XmlIgnore]
        private Collection<MyNestingDataCluster> _partsCollection;

        [System.Xml.Serialization.XmlIgnore]
        private Collection<MyNestingDataSheet> _sheetsCollection;
        
        /// <remarks/>
        public MyNestingDataSettings Settings
        {
            get
            {
                return this.settingsField;
            }
            set
            {
                this.settingsField = value;
            }
        }

        /// <remarks/>
        public string Metadata
        {
            get
            {
                return this.metadataField;
            }
            set
            {
                this.metadataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Sheet", IsNullable=false)]
        public MyNestingDataSheet[] Sheets
        {
            get
            {
                return this.sheetsField;
            }
            set
            {
                this.sheetsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Cluster", IsNullable=false)]
        public MyNestingDataCluster[] Parts
        {
            get
            {
                return this.partsField;
            }
            set
            {
                this.partsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Version
        {
            get
            {
                return this.versionField;
            }
            set
            {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ID
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public MyNestingData()
        {
            this.metadataField = "";
            this.settingsField = new MyNestingDataSettings();
            _sheetsCollection = new Collection<MyNestingDataSheet>();
            _partsCollection = new Collection<MyNestingDataCluster>();
            
            
            settingsField.SetQuanerenDefaults();
        }

        public MyNestingDataCluster NewCluster(string name, string patternId, int quantity, double x, double y, double angle, bool canMirror = false)
        {
            var item = new MyNestingDataCluster(name, patternId, quantity, x, y, angle, canMirror);
            _partsCollection.Add(item);
            return item;
        }

        public MyNestingDataSheet NewSheet(string name, double x, double y, int priority, int quantity = 1)
        {
            var item = new MyNestingDataSheet(name, priority, quantity, x, y);
            _sheetsCollection.Add(item);
            return item;
        }

        public void FinalizeJob()
        {
            partsField = _partsCollection.ToArray();
            foreach (var part in partsField)
            {
                part.FinalizeJob();
            }
            sheetsField = _sheetsCollection.ToArray();
            foreach (var sheet in sheetsField)
            {
                sheet.FinalizeJob();
            }
        }
    }
}
