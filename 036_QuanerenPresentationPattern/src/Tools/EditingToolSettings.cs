/*
 * Holds the base settings that every editor tool shares: preview, original and auto-close flags,
 * each stored through Set with a property expression. The static constructor gives each flag a
 * default and an AtomicElement that ties the backing field to a version-1 serialized entry read as
 * a boolean, and the field initializers start each flag at that default. Subclasses name their
 * tool type and may expose child settings, which GetChildSettings searches for an instance of one
 * exact type.
 */
using System;
using System.Linq;
using System.Reflection; //For obfuscation purposes. Please leave alone.
using System.Collections.Generic;

using Quaneren.Core.Serialization;
using Quaneren.Core.Entities.Notches;
using Quaneren.Presentation.Core;
using Quaneren.Presentation.Core.Data;

namespace Quaneren.Presentation.Pattern.Tools
{
    //ReSharper disable once ArrangeTypeMemberModifiers
    [Obfuscation(Exclude = true)] //For obfuscation purposes. Please leave alone.
    public abstract class EditingToolSettings : SettingsBase, IEditorToolSettings
    {
        //---------- Constructors ----------
        protected EditingToolSettings()
        {
        }

        //---------- Public Properties ----------
        public abstract Type ToolType { get; }

        public bool IsShowingPreview
        {
            get { return _isShowingPreview; }
            set { Set(() => IsShowingPreview, ref _isShowingPreview, value); }
        }

        public bool IsShowingOriginal
        {
            get { return _isShowingOriginal; }
            set { Set(() => IsShowingOriginal, ref _isShowingOriginal, value); }
        }

        public bool IsAutomaticallyClosing
        {
            get { return _isAutomaticallyClosing; }
            set { Set(() => IsAutomaticallyClosing, ref _isAutomaticallyClosing, value); }
        }

        /// <summary>
        /// Empty unless a subclass overrides it, in which case GetChildSettings returns null. The
        /// search first checks direct children for an exact type match, so a subclass of T is
        /// skipped. It then walks each child's subtree in order and stops at the first hit: with
        /// children A and B, all of A's descendants are searched before any of B's.
        /// </summary>
        public virtual IEnumerable<IEditorToolSettings> ChildSettingsCollection
        {
            get { yield break; }
        }

        //---------- Public Methods ----------
        public T GetChildSettings<T>() where T : class
        {
            //Search the child collection for a settings instance of exactly the specified type.
            if (ChildSettingsCollection.FirstOrDefault(s => s.GetType() == typeof(T)) is T settings)
            {
                //Return it if found.
                return settings;
            }

            //Recursively search all children for a settings instance of the specified type if we didn't find one above
            return ChildSettingsCollection.Select(s => s.GetChildSettings<T>()).FirstOrDefault(s => s != null);
        }

        /// <summary>
        /// A fixed list in this order, and these two values are the ones
        /// DistanceUnitsItemTemplateSelector has templates for.
        /// </summary>
        public IEnumerable<DistanceUnits> SupportedDistanceUnits
        {
            get
            {
                yield return DistanceUnits.Native;
                yield return DistanceUnits.Percentage;
            }
        }

        //---------- Fields ----------
        private bool _isShowingPreview = IsShowingPreviewDefault;
        /// <summary>
        /// The static constructor runs before any instance exists, so these initializers read the
        /// defaults it assigned rather than false.
        /// </summary>
        private bool _isShowingOriginal = IsShowingOriginalDefault;
        private bool _isAutomaticallyClosing = IsAutomaticallyClosingDefault;

        //---------- Static Methods ----------
        static EditingToolSettings()
        {
            // A bare object compares only by reference, so this key cannot equal any other key.
            EditorToolValidationKey = new object();

            IsShowingPreviewDefault = true;
            // nameof ties the element to the backing field's name, so renaming the field also
            // renames the element. Version 1 reads the value under the key "IsShowingPreview" with
            // AtomicReader.ReadAsBoolean and builds it with AtomicBuilder.BuildAsIs.
            IsShowingPreviewElement = new AtomicElement<bool>(nameof(_isShowingPreview), IsShowingPreviewDefault,
                                                              new AtomicVersion<bool>(1, "IsShowingPreview", AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

            IsShowingOriginalDefault = true;
            IsShowingOriginalElement = new AtomicElement<bool>(nameof(_isShowingOriginal), IsShowingOriginalDefault,
                                                               new AtomicVersion<bool>(1, "IsShowingOriginal", AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));

            // Unlike the two display flags, which default to true, auto-closing starts off.
            IsAutomaticallyClosingDefault = false;
            IsAutomaticallyClosingElement = new AtomicElement<bool>(nameof(_isAutomaticallyClosing), IsAutomaticallyClosingDefault,
                                                                    new AtomicVersion<bool>(1, "IsAutomaticallyClosing", AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs));
        }

        //All tools support these values.
        //ReSharper disable MemberCanBePrivate.Global
        public static readonly object EditorToolValidationKey;

        public static readonly bool IsShowingPreviewDefault;
        public static readonly AtomicElement<bool> IsShowingPreviewElement;

        public static readonly bool IsShowingOriginalDefault;
        public static readonly AtomicElement<bool> IsShowingOriginalElement;

        public static readonly bool IsAutomaticallyClosingDefault;
        public static readonly AtomicElement<bool> IsAutomaticallyClosingElement;
        //ReSharper restore MemberCanBePrivate.Global
    }
}
