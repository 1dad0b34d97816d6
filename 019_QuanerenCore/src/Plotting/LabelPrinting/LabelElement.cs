/*
 * Serves as the base for label elements: the constructor fixes the header, left and top, and they
 * are read-only after that, while the text source can still change. Each stored value has a static
 * AtomicElement that pairs its field name and default with a version-1 entry holding the
 * LabelTextXml tag, a reader and a builder. Subclasses add their own fields and must implement
 * Clone.
 */
using Quaneren.Core.Serialization;

namespace Quaneren.Core.Plotting.LabelPrinting
{
    public abstract class LabelElement : ObservableObject
    {
        public static readonly ValueSource TextSourceDefault = ValueSource.None;

        public static readonly AtomicElement<ValueSource> TextSourceElement = new AtomicElement<ValueSource>("_textSource", TextSourceDefault,
            new AtomicVersion<ValueSource>(1,
                LabelTextXml.Constants.V0001.TextSource,
                AtomicReader.ReadAsEnum<ValueSource>,
                AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<int> LeftElement = new AtomicElement<int>("_left", 0,
            new AtomicVersion<int>(1,
                LabelTextXml.Constants.V0001.Left,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<int> TopElement = new AtomicElement<int>("_top", 0,
            new AtomicVersion<int>(1,
                LabelTextXml.Constants.V0001.Top,
                AtomicReader.ReadAsInteger,
                AtomicBuilder.BuildAsIs));

        public static readonly AtomicElement<string> HeaderElement = new AtomicElement<string>("_header", string.Empty,
            new AtomicVersion<string>(1,
                LabelTextXml.Constants.V0001.Header,
                AtomicReader.ReadAsString,
                AtomicBuilder.BuildAsIs));

        /// <summary>
        /// Implementations build a new element from Header, Left and Top and then copy TextSource,
        /// as LabelBarcode does.
        /// </summary>
        public abstract LabelElement Clone();

        /// <summary>
        /// The only field that isn't readonly; it starts at TextSourceDefault.
        /// </summary>
        private ValueSource _textSource = TextSourceDefault;
        private readonly int _left;
        private readonly int _top;
        private readonly string _header;

        protected LabelElement(string header, int left, int top)
        {
            _header = header;
            _left = left;
            _top = top;
        }

        public ValueSource TextSource
        {
            get => _textSource;
            // Writes go through the inherited Set with a property expression instead of assigning
            // the field directly.
            set => Set(() => TextSource, ref _textSource, value);
        }

        public int Left => _left;

        public int Top => _top;

        public string Header => _header;
    }
}
