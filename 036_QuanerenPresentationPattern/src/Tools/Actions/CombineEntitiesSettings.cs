/*
 * Holds the persisted settings for the combine-entities action, which is a single flag for whether
 * a results dialog is shown. The static element describes how that flag is named, defaulted and
 * read or written for serialization. The property raises changes through the base settings class.
 */
using System;
using System.Reflection;
using Quaneren.Core.Serialization;

namespace Quaneren.Presentation.Pattern.Tools.Actions
{
    [Obfuscation(Exclude = true)]
    public class CombineEntitiesSettings : EditingToolSettings
    {
        public static readonly bool ShowResultsDialogDefault = true;


        /// <summary>
        /// Serialization descriptor for the flag. It uses the property name as the key and the
        /// shared default, and defines one format version (1) that reads the value as a boolean and
        /// writes it unchanged.
        /// </summary>
        public static readonly AtomicElement<bool> ShowResultsDialogElement =
            new AtomicElement<bool>(
                nameof(ShowResultsDialog),
                ShowResultsDialogDefault,
                new[]
                {
                    new AtomicVersion<bool>(
                        1,
                        CombineEntitiesSettingsXml.Constants.V0001.ShowResultsDialog,
                        AtomicReader.ReadAsBoolean,
                        AtomicBuilder.BuildAsIs<bool>)
                });


        /// <summary>
        /// Null, because no tool type is linked to these settings.
        /// </summary>
        public override Type? ToolType => null;


        public bool ShowResultsDialog
        {
            get => _showResultsDialog;
            // Goes through the base class's Set helper, which receives the property expression and
            // the backing field by reference.
            set => Set(() => ShowResultsDialog, ref _showResultsDialog, value);
        }

        /// <summary>
        /// Starts at the same default the serialization element uses, so a new instance matches an
        /// unread setting.
        /// </summary>
        private bool _showResultsDialog = ShowResultsDialogDefault;
    }
}
