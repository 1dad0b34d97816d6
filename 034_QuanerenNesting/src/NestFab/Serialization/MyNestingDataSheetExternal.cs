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
    public class MyNestingDataSheetExternal : IFinalizeNestingJob
    {
        private object[] itemsField;
        
        [System.Xml.Serialization.XmlIgnore]
        private Collection<object> itemCollection;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Arc", typeof(MyNestingDataSheetExternalArc))]
        [System.Xml.Serialization.XmlElementAttribute("Line", typeof(MyNestingDataSheetExternalLine))]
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

        public MyNestingDataSheetExternal()
        {
            this.itemCollection = new Collection<object>();
        }
        
        public void AddLine(double x1, double y1, double x2, double y2)
        {
            var line = new MyNestingDataSheetExternalLine(x1,y1,x2,y2);
            itemCollection.Add(line);
        }

        public void AddArc(double x1, double y1, double cX, double cY, double offset)
        {
            var arc = new MyNestingDataSheetExternalArc(x1,y1,cX,cY,offset);
            itemCollection.Add(arc);
        }

        public void FinalizeJob()
        {
            Items = itemCollection.ToArray();
        }
    }
}
