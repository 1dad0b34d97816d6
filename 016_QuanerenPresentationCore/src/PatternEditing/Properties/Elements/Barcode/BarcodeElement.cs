/*
 * Presents a barcode entity as an element in the properties panel, exposing an icon name, a
 * localized label, the quoted barcode text and an error visibility for binding.
 */
using System.Reflection;
using System.Windows;
using Quaneren.Core.Entities;
using Quaneren.Presentation.Core.Properties;

namespace Quaneren.Presentation.Core.PatternEditing.Properties.Elements.Barcode
{
    [Obfuscation(Exclude = true)]
    public class BarcodeElement : BaseElement
    {
        private readonly BarcodeEntity _entity;

        public BarcodeElement(IToolHost host, BarcodeEntity entity) : 
            base(host, entity)
        {
            _entity = entity;
        }

        public override string ImageName
        {
            get { return "Barcode"; }
        }

        public string Name
        {
            get { return Resources.Barcode; }
        }

        public string Details
        {
            // Wraps the entity text in double quotes, so a text of ABC displays as "ABC".
            get { return string.Format("\"{0}\"", _entity.Text); }
        }

        public override Visibility ErrorsVisibility
        {
            get
            {
                // Errors show when the barcode text is null, empty or only whitespace, and stay
                // collapsed otherwise.
                return string.IsNullOrWhiteSpace(_entity.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
