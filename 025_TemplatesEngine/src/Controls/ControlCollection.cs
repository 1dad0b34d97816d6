/*
 * Stores a pattern's controls in five separately serialized groups and gives combined views over
 * them. GetAllControls chains the groups lazily in a fixed order, and the variable lookups are
 * built on that view. The lists are handed out directly, so callers edit them in place. Clone
 * gives new lists that still share the immutable control objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Templates.Engine.Controls.Adjusters;
using Templates.Engine.Controls.Enhancers;
using Templates.Engine.Controls.Expanders;
using Templates.Engine.Controls.Modifiers;

namespace Templates.Engine.Controls
{
    /// <summary>
    /// All controls of a template pattern, kept by kind.
    /// </summary>
    [Serializable]
    [DataContract]
    [Obfuscation(Exclude = true)]
    public class ControlCollection
    {
        /// <summary>
        /// These names are the keys in saved data; a renamed key reads as missing, and
        /// OnDeserialized then leaves that group empty.
        /// </summary>
        [DataMember(Name = "TwoPointControls")]
        private TwoPointControlCollection _twoPointControls;

        [DataMember(Name = "Adjusters")]
        private List<Adjuster> _adjusters;

        [DataMember(Name = "Expanders")]
        private List<Expander> _expanders;

        [DataMember(Name = "Enhancers")]
        private List<Enhancer> _enhancers;

        [DataMember(Name = "Modifiers")]
        private List<Modifier> _modifiers;

        public ControlCollection()
            : this(new TwoPointControlCollection(), new List<Adjuster>(), new List<Expander>(), new List<Enhancer>(), new List<Modifier>())
        { }

        /// <summary>
        /// The lists are stored as given, not copied, so the caller and this collection share them.
        /// </summary>
        public ControlCollection(TwoPointControlCollection twoPointControls, List<Adjuster> adjusters, List<Expander> expanders,
                                 List<Enhancer> enhancers, List<Modifier> modifiers)
        {
            _twoPointControls = twoPointControls;
            _adjusters = adjusters;
            _expanders = expanders;
            _enhancers = enhancers;
            _modifiers = modifiers;
        }

        /// <summary>
        /// A template saved before a kind of control existed has no entry for it.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext ctx)
        {
            // The data contract serializer does not run constructors, so without these checks a
            // group absent from saved data would stay null and break ControlCount and
            // GetAllControls.
            if (_twoPointControls == null) _twoPointControls = new TwoPointControlCollection();
            if (_adjusters == null) _adjusters = new List<Adjuster>();
            if (_expanders == null) _expanders = new List<Expander>();
            if (_enhancers == null) _enhancers = new List<Enhancer>();
            if (_modifiers == null) _modifiers = new List<Modifier>();
        }

        public TwoPointControlCollection TwoPointControls => _twoPointControls;

        public List<Adjuster> Adjusters => _adjusters;

        public List<Expander> Expanders => _expanders;

        public List<Enhancer> Enhancers => _enhancers;

        public List<Modifier> Modifiers => _modifiers;

        public int ControlCount => _twoPointControls.Count + _adjusters.Count + _expanders.Count + _enhancers.Count + _modifiers.Count;

        public bool AnyControls => ControlCount > 0;

        public IEnumerable<Control> GetAllControls()
        {
            // The Cast turns the two-point list into the shared Control type, and the chain is
            // only walked when enumerated.
            return _twoPointControls.Cast<Control>().Concat(_adjusters).Concat(_expanders).Concat(_enhancers).Concat(_modifiers);
        }

        public IEnumerable<Control> ControlsThatUseVariable(string variableName)
        {
            // Each control's own UsesVariableName decides the match, so a subclass override can
            // change it.
            return GetAllControls().Where(c => c.UsesVariableName(variableName));
        }

        public bool AnyControlsUseVariable(string variableName)
        {
            return ControlsThatUseVariable(variableName).Any();
        }

        /// <summary>
        /// Controls are immutable, so new lists holding the same controls are a full copy.
        /// </summary>
        public ControlCollection Clone()
        {
            // Copying through the TwoPointControlCollection constructor keeps its type, so its
            // point lookups still work on the clone.
            return new ControlCollection(new TwoPointControlCollection(_twoPointControls), new List<Adjuster>(_adjusters),
                                         new List<Expander>(_expanders), new List<Enhancer>(_enhancers), new List<Modifier>(_modifiers));
        }
    }
}
