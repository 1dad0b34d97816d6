/*
 * PartTemplateItem wraps an immutable PartTemplate so the library table can edit it. The
 * constructor copies each template value into a backing field. Each editable setter then does
 * three things in order: it updates that field, raises change notification through Set, and calls
 * BuildNewPartTemplate. That method derives a new template with With(...) and swaps it into the
 * library group that holds the old one, so _template always points at the copy currently stored in
 * the library. The class also writes a template as one tab-separated clipboard row and rebuilds
 * items from such rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Windows;
using Quaneren.Core;
using Quaneren.Core.Entities.Parts;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.ExtensionMethods;
using GalaSoft.MvvmLight.CommandWpf;

namespace Quaneren.PartLibrary.LibraryManagement
{
    public class PartTemplateItem : ObservableObject
    {
        private readonly LibraryWindowContext _library;
        private readonly PartGroup _group;
        private PartTemplate _template;
        private string _uniqueId;
        /// <summary>
        /// Number of tab-separated fields in one clipboard row. GetClipboardText writes exactly
        /// this many, and BuildFromClipboard stops at the first row with any other count.
        /// </summary>
        public const int PropertyCount = 11;

        public PartTemplateItem(LibraryWindowContext library, PartGroup group, PartTemplate template)
        {
            _library = library;
            _group = group;
            _template = template;

            // The backing fields start as copies of the template's values; each setter keeps its
            // field and the rebuilt template in step.
            _uniqueId = template.UniqueId;
            _description = template.Description;
            _cost = template.Cost;
            _vendor = template.Vendor;
            _vendorStockNumber = template.VendorStockNumber;
            _unitOfMeasure = template.UnitOfMeasure;
            _lengthUnits = template.LengthUnits;
            // Each key/value pair of the template's measurement dictionary becomes one
            // PartMeasurementItem, in the dictionary's enumeration order.
            _measurements = new ObservableCollection<PartMeasurementItem>(template.Measurements.Select(p => new PartMeasurementItem(p.Key, p.Value)));
            _measurements.CollectionChanged += Measurements_CollectionChanged;
            _selectedElementTypeConstraint = template.ElementTypeConstraint;
            _isSeamEnabled = template.IsSeamEnabled;
            _seamWidth = template.SeamWidth;
        }

        /// <summary>
        /// Detaches the handler attached in the constructor, so the collection no longer references
        /// this item.
        /// </summary>
        public override void Cleanup()
        {
            _measurements.CollectionChanged -= Measurements_CollectionChanged;
        }

        private void Measurements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

        }

        public LibraryWindowContext Library => _library;

        public PartGroup Group => _group;

        public PartTemplate Template => _template;

        /// <summary>
        /// Searches every member of the default library, not just _group, for the one whose
        /// template References _template. It throws DataException if none is found. It then applies
        /// the function to get a new template and replaces the old one in that member's group. The
        /// old template is removed before the new one is added, and _template is updated last so
        /// later edits find the new copy.
        /// </summary>
        private void BuildNewPartTemplate(Func<PartTemplate, PartTemplate> function)
        {
            var part = Quaneren.Core.Entities.Parts.LibraryManager.Default.Library.Root.GetAllGroupMembers().FirstOrDefault(p => p.Template.References(_template));
            if (part == null)
            {
                throw new DataException("Missing part template but library contains unqiue id.");
            }

            var newTemplate = function(_template);
            part.Group.RemovePart(_template, true);
            part.Group.AddPart(newTemplate, true);
            _template = newTemplate;
        }

        public string UniqueId
        {
            get { return _uniqueId; }
            set
            {
                // A value already present anywhere in the library is rejected with a message.
                // Setting the item's own current id again also takes this branch, because its own
                // template is in the library.
                if (Quaneren.Core.Entities.Parts.LibraryManager.Default.Library.Root.UniqueIds.Contains(value))
                {
                    var part = Quaneren.Core.Entities.Parts.LibraryManager.Default.Library.Root.GetAllGroupMembers().FirstOrDefault(p => p.Template.UniqueId == value);
                    if (part == null)
                    {
                        throw new DataException("Missing part template but library contains unqiue id.");
                    }

                    UniformMessageBox.ShowError(string.Format("The part number \"{0}\" is already in use by \"{1}\" in the \"{2}\" group", value, part.Template.Description, part.Group.Name));
                    // The field is left unchanged, and raising the notification makes a bound
                    // editor show the stored id again instead of the rejected text.
                    RaisePropertyChanged(() => UniqueId);
                    return;
                }

                // Field and notification come first; the template swap follows with the accepted
                // value.
                Set(() => UniqueId, ref _uniqueId, value);
                BuildNewPartTemplate(t => t.With(uniqueId: value));
            }
        }

        /// <summary>
        /// Joins the measurements as Name:Value pairs separated by commas, using invariant culture.
        /// For example, Width 2.5 and Height 4 give "Width:2.5,Height:4", and no measurements give
        /// an empty string.
        /// </summary>
        private string BuildMeasurementsString()
        {
            var sb = new StringBuilder();
            foreach (var measurement in Measurements)
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0}:{1},", measurement.Name, measurement.Value);
            }

            return sb.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Retrieves the text of this template that is used to copy into the clipboard
        /// </summary>
        public string GetClipboardText()
        {
            // Field order here matches the token indices read back in BuildFromClipboard, and
            // there are PropertyCount fields.
            return string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}", _uniqueId, _description, _cost, _vendor, _vendorStockNumber,
                _unitOfMeasure, _lengthUnits, BuildMeasurementsString(), _selectedElementTypeConstraint, _isSeamEnabled, _seamWidth);
        }

        /// <summary>
        /// Reverses BuildMeasurementsString. Blank text gives an empty dictionary, and entries
        /// without exactly one colon are skipped. A value that does not parse becomes 0, so
        /// "Width:2.5,Bad,Depth:x" gives Width=2.5 and Depth=0. A repeated name makes
        /// Dictionary.Add throw.
        /// </summary>
        private static ReadOnlyDictionary<string, double> ParseMeasurements(string text)
        {
            var measurements = new Dictionary<string, double>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return new ReadOnlyDictionary<string, double>(measurements);
            }

            foreach (var measurement in text.Split(','))
            {
                var parts = measurement.Split(':');
                if (parts.Length == 2)
                {
                    double value;
                    measurements.Add(parts[0], double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0);
                }
            }

            return new ReadOnlyDictionary<string, double>(measurements);
        }

        /// <summary>
        /// Retrieves a record from the clipboard
        /// </summary>
        public static IEnumerable<PartTemplateItem> BuildFromClipboard(LibraryWindowContext library, PartGroup group, string text)
        {
            // Rows are split on \n and blank lines are dropped. A trailing \r is trimmed from each
            // line later, so both LF and CRLF text work.
            var lines = text.Split('\n').Where(l => !string.IsNullOrWhiteSpace(l)).ToList();
            if (lines.Count == 0)
            {
                yield break;
            }

            if (string.IsNullOrWhiteSpace(lines[0]))
            {
                yield break;
            }
            // The first non-blank line must equal the collection's header exactly, or nothing is
            // produced.
            if (!PartTemplateItemCollection.ClipboardDataHeader.Equals(lines[0].TrimEnd('\r')))
            {
                yield break;
            }

            // The method is an iterator, so no line is parsed until the caller enumerates the
            // result.
            foreach (var line in lines.Skip(1))
            {
                var tokens = line.TrimEnd('\r').Split('\t');
                // A malformed row ends the whole sequence, while items already yielded stay with
                // the caller.
                if (tokens.Length != PropertyCount)
                {
                    yield break;
                }

                var template = new PartTemplate(
                        tokens[0],                          // Unique Id
                        tokens[1],                          // Description
                        tokens[2].AsDouble(0),              // Cost
                        tokens[3],                          // Vendor
                        tokens[4],                          // Vendor Stock Number
                        tokens[5].AsEnum(PartUnitOfMeasure.Each), // Stocking Unit of Measure
                        tokens[6].AsEnum(LengthUnits.Inches), // Measurement Units
                        ParseMeasurements(tokens[7]),       // Measurements
                        tokens[8].AsEnum(PartElementTypeConstraint.All), // Select Element Type(s)
                        tokens[9].AsBool(false),            // Use Seams
                        tokens[10].AsDouble(0)              // Seam Width
                    );
                // The new template is only wrapped with the given group here; it is not added to
                // the library.
                yield return new PartTemplateItem(library, group, template);
            }
        }

        private string _description;

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                Set(() => Description, ref _description, value);
                BuildNewPartTemplate(t => t.With(description: value));
            }
        }

        private double _cost;

        public double Cost
        {
            get
            {
                return _cost;
            }
            set
            {
                Set(() => Cost, ref _cost, value);
                BuildNewPartTemplate(t => t.With(cost: value));
            }
        }

        private string _vendor;

        public string Vendor
        {
            get
            {
                return _vendor;
            }
            set
            {
                Set(() => Vendor, ref _vendor, value);
                BuildNewPartTemplate(t => t.With(vendor: value));

                // The vendor history only grows: a blank name or a name already present leaves it
                // and its view untouched.
                if (_library.VendorHistory.Contains(value) || String.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                // Add the vendor names to the list so we can populate all of the menus
                _library.VendorHistory.Add(value);
                _library.VendorHistoryView.Refresh();
            }
        }

        private string _vendorStockNumber;

        public string VendorStockNumber
        {
            get
            {
                return _vendorStockNumber;
            }
            set
            {
                Set(() => VendorStockNumber, ref _vendorStockNumber, value);
                BuildNewPartTemplate(t => t.With(vendorStockNumber: value));
            }
        }

        private PartUnitOfMeasure _unitOfMeasure;

        public PartUnitOfMeasure UnitOfMeasure
        {
            get
            {
                return _unitOfMeasure;
            }
            set
            {
                Set(() => UnitOfMeasure, ref _unitOfMeasure, value);
                BuildNewPartTemplate(t => t.With(unitOfMeasure: value));
            }
        }

        private LengthUnits _lengthUnits;

        public LengthUnits LengthUnits
        {
            get
            {
                return _lengthUnits;
            }
            set
            {
                Set(() => LengthUnits, ref _lengthUnits, value);
                BuildNewPartTemplate(t => t.With(lengthUnits: value));
            }
        }

        private bool _isShowingDetails;

        public bool IsShowingDetails
        {
            get
            {
                return _isShowingDetails;
            }
            set
            {
                // Purely view state: no template is rebuilt.
                Set(() => IsShowingDetails, ref _isShowingDetails, value);
            }
        }

        private readonly ObservableCollection<PartMeasurementItem> _measurements;

        public ObservableCollection<PartMeasurementItem> Measurements
        {
            get { return _measurements; }
        }

        private PartElementTypeConstraint _selectedElementTypeConstraint;

        public PartElementTypeConstraint SelectedElementTypeConstraint
        {
            get { return _selectedElementTypeConstraint; }
            set
            {
                Set(() => SelectedElementTypeConstraint, ref _selectedElementTypeConstraint, value);
                BuildNewPartTemplate(t => t.With(elementTypeConstraint: value));
            }
        }

        private bool _isSeamEnabled;

        public bool IsSeamEnabled
        {
            get
            {
                return _isSeamEnabled;
            }
            set
            {
                Set(() => IsSeamEnabled, ref _isSeamEnabled, value);
                BuildNewPartTemplate(t => t.With(isSeamEnabled: value));
            }
        }

        private double _seamWidth;

        public double SeamWidth
        {
            get
            {
                return _seamWidth;
            }
            set
            {
                Set(() => SeamWidth, ref _seamWidth, value);
                BuildNewPartTemplate(t => t.With(seamWidth: value));
            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // The library is told after every assignment so it can raise its own
                // selection-related notifications.
                Set(() => IsSelected, ref _isSelected, value);
                _library.RaiseEventsForSelectedPartChange();
            }
        }

        private bool _isClipboardCutting;

        public bool IsClipboardCutting
        {
            get
            {
                return _isClipboardCutting;
            }
            set
            {
                // View state only; the template is not rebuilt.
                Set(() => IsClipboardCutting, ref _isClipboardCutting, value);
            }
        }

        /// <summary>
        /// Appends a new, default PartMeasurementItem to the observable collection.
        /// </summary>
        private void AddMeasurement()
        {
            var template = new PartMeasurementItem();
            _measurements.Add(template);
        }

        private bool CanAddMeasurement()
        {
            // The add command is enabled only while the library's table is editable.
            return Library.IsTableEditable;
        }

        private RelayCommand _addMeasurementCommand;

        public RelayCommand AddMeasurementCommand
        {
            // The command is created on first access and then reused.
            get { return _addMeasurementCommand ?? (_addMeasurementCommand = new RelayCommand(AddMeasurement, CanAddMeasurement)); }
        }
    }
}
