/*
 * Holds the permission flags and password data as settings, each backed by a private field, a
 * static default and a static element that maps it to one version-1 XML entry with its reader and
 * builder. Setters go through the inherited Set helper. PermissionSettingsChanged is raised only
 * through InvokePermissionSettingsChanged, so callers change several properties and then signal
 * once. The salt is generated randomly once per process and has no public setter;
 * HasActivePassword combines the password switch with the stored hash.
 */
using System;
using System.Security.Cryptography;
using System.Windows;
using Quaneren.Core.Serialization;
using Quaneren.Presentation.Core.Data;
using Quaneren.Security;

namespace Quaneren.PatternSmith.Permissions
{
	public class PermissionSettings : SettingsBase
	{
		/// <summary>
		/// Each field starts at its static default; static initializers have run before any
		/// instance exists, so these values are already assigned.
		/// </summary>
		private bool _allowProjectSaving = AllowProjectSavingDefault;
		private bool _allowEditingPatterns = AllowEditingPatternsDefault;
		private bool _allowAddingPatterns = AllowAddingPatternsDefault;
		private bool _allowRemovingPatterns = AllowRemovingPatternsDefault;
		private bool _allowChangingPatternLocation = AllowChangingPatternLocationDefault;
		private bool _allowNestingPatterns = AllowNestingPatternsDefault;
		private bool _allowChangingCopyProperties = AllowChangingCopyPropertiesDefault;
		private bool _allowChangingNestProperties = AllowChangingNestPropertiesDefault;
		private bool _allowProActiveSettings = AllowProActiveSettingsDefault;
		private string _passwordHash = PasswordHashDefault;
		private int _passwordSalt = PasswordSaltDefault;

		private bool _usePassword = UsePasswordDefault;

		// ReSharper disable once EmptyConstructor
		public PermissionSettings()
		{
		}

		public event EventHandler PermissionSettingsChanged;

		#region Allow

		/// <summary>
		/// Defaults are static readonly fields, not constants, and static initializers run in
		/// textual order, so each default must stay above the element that takes its value; moved
		/// below it, that element would capture false, null or zero instead.
		/// </summary>
		public static readonly bool AllowProjectSavingDefault = true;
		/// <summary>
		/// Ties the field name and its default to a single version entry numbered 1 that reads the
		/// XML value as a boolean and builds it unchanged; the other elements below follow the same
		/// shape.
		/// </summary>
		public static readonly AtomicElement<bool> AllowProjectSavingElement = new AtomicElement<bool>(
			"_allowProjectSaving", AllowProjectSavingDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowProjectSaving, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowProjectSaving
		{
			get => _allowProjectSaving;
			// Stores the value through the inherited Set helper; it does not raise
			// PermissionSettingsChanged, which only InvokePermissionSettingsChanged does.
			set => Set(() => AllowProjectSaving, ref _allowProjectSaving, value);
		}

		public static readonly bool AllowEditingPatternsDefault = true;
		public static readonly AtomicElement<bool> AllowEditingPatternsElement = new AtomicElement<bool>(
			"_allowEditingPatterns", AllowEditingPatternsDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowEditingPatterns, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowEditingPatterns
		{
			get => _allowEditingPatterns;
			set => Set(() => AllowEditingPatterns, ref _allowEditingPatterns, value);
		}

		public static readonly bool AllowAddingPatternsDefault = true;
		public static readonly AtomicElement<bool> AllowAddingPatternsElement = new AtomicElement<bool>(
			"_allowAddingPatterns", AllowAddingPatternsDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowAddingPatterns, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowAddingPatterns
		{
			get => _allowAddingPatterns;
			set => Set(() => AllowAddingPatterns, ref _allowAddingPatterns, value);
		}

		public static readonly bool AllowRemovingPatternsDefault = true;
		public static readonly AtomicElement<bool> AllowRemovingPatternsElement = new AtomicElement<bool>(
			"_allowRemovingPatterns", AllowRemovingPatternsDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowRemovingPatterns, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowRemovingPatterns
		{
			get => _allowRemovingPatterns;
			set => Set(() => AllowRemovingPatterns, ref _allowRemovingPatterns, value);
		}

		public static readonly bool AllowChangingPatternLocationDefault = true;
		public static readonly AtomicElement<bool> AllowChangingPatternLocationElement = new AtomicElement<bool>(
			"_allowChangingPatternLocation", AllowChangingPatternLocationDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowChangingPatternLocation, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowChangingPatternLocation
		{
			get => _allowChangingPatternLocation;
			set => Set(() => AllowChangingPatternLocation, ref _allowChangingPatternLocation, value);
		}

		public static readonly bool AllowNestingPatternsDefault = true;
		public static readonly AtomicElement<bool> AllowNestingPatternsElement = new AtomicElement<bool>(
			"_allowNestingPatterns", AllowNestingPatternsDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowNestingPatterns, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowNestingPatterns
		{
			get => _allowNestingPatterns;
			set => Set(() => AllowNestingPatterns, ref _allowNestingPatterns, value);
		}

		public static readonly bool AllowChangingCopyPropertiesDefault = true;
		public static readonly AtomicElement<bool> AllowChangingCopyPropertiesElement = new AtomicElement<bool>(
			"_allowChangingCopyProperties", AllowChangingCopyPropertiesDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowChangingCopyProperties, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowChangingCopyProperties
		{
			get => _allowChangingCopyProperties;
			set => Set(() => AllowChangingCopyProperties, ref _allowChangingCopyProperties, value);
		}

		public static readonly bool AllowChangingNestPropertiesDefault = true;
		public static readonly AtomicElement<bool> AllowChangingNestPropertiesElement = new AtomicElement<bool>(
			"_allowChangingNestProperties", AllowChangingNestPropertiesDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowChangingNestProperties, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowChangingNestProperties
		{
			get => _allowChangingNestProperties;
			set => Set(() => AllowChangingNestProperties, ref _allowChangingNestProperties, value);
		}

		public static readonly bool AllowProActiveSettingsDefault = true;
		public static readonly AtomicElement<bool> AllowProActiveSettingsElement = new AtomicElement<bool>(
			"_allowProActiveSettings", AllowProActiveSettingsDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.AllowProActiveSettings, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool AllowProActiveSettings
		{
			get => _allowProActiveSettings;
			set => Set(() => AllowProActiveSettings, ref _allowProActiveSettings, value);
		}
		/// <summary>
		/// The hash starts empty, so HasActivePassword is false until a hash is stored, even though
		/// UsePassword defaults to true.
		/// </summary>
		public static readonly string PasswordHashDefault = "";
		public static readonly AtomicElement<string> PasswordHashElement = new AtomicElement<string>(
			"_passwordHash", PasswordHashDefault,
			new[] { new AtomicVersion<string>(1, PermissionSettingsXml.Constants.V0001.PasswordHash, AtomicReader.ReadAsString, AtomicBuilder.BuildAsIs<string>) });

		public string PasswordHash
		{
			get => _passwordHash;
			set => Set(() => PasswordHash, ref _passwordHash, value);
		}

		/// <summary>
		/// Fills four bytes from the cryptographic generator, reads them as an Int32 and masks off
		/// the sign bit, giving 0 to int.MaxValue; for example, bytes that read as -5 (0xFFFFFFFB)
		/// become 0x7FFFFFFB, which is 2147483643.
		/// </summary>
		private static int GetSalt()
		{
			byte[] bytes = new byte[4];
			using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
			{
				generator.GetBytes(bytes);
			}

			return BitConverter.ToInt32(bytes, 0) & int.MaxValue;
		}

		/// <summary>
		/// This is computed once when the type is initialised, so every instance created in the
		/// same process starts with the same salt.
		/// </summary>
		public static readonly int PasswordSaltDefault = GetSalt();
		/// <summary>
		/// Unlike the other elements, this one receives its default through a delegate that returns
		/// the static salt, not through a fixed value.
		/// </summary>
		public static readonly AtomicElement<int> PasswordSaltElement = new AtomicElement<int>(
			"_passwordSalt", () => PasswordSaltDefault,
			new[] { new AtomicVersion<int>(1, PermissionSettingsXml.Constants.V0001.PasswordSalt, AtomicReader.ReadAsInteger, AtomicBuilder.BuildAsIs<int>) });

		/// <summary>
		/// Read-only here; in this class the field is assigned only by its initializer, and
		/// PermissionSettingsDialog.ShowDialog reads it to hash a new password.
		/// </summary>
		public int PasswordSalt => _passwordSalt;

		public static readonly bool UsePasswordDefault = true;
		public static readonly AtomicElement<bool> UsePasswordElement = new AtomicElement<bool>(
			"_usePassword", UsePasswordDefault,
			new[] { new AtomicVersion<bool>(1, PermissionSettingsXml.Constants.V0001.UsePassword, AtomicReader.ReadAsBoolean, AtomicBuilder.BuildAsIs<bool>) });

		public bool UsePassword
		{
			get => _usePassword;
			set => Set(() => UsePassword, ref _usePassword, value);
		}

		/// <summary>
		/// True only when the switch is on and a non-empty hash is stored; a stored hash with
		/// UsePassword false also gives false.
		/// </summary>
		public bool HasActivePassword
		{
			get { return _usePassword && !string.IsNullOrEmpty(_passwordHash); }
		}

		#endregion

		/// <summary>
		/// Raises PermissionSettingsChanged with empty arguments and does nothing when no handler
		/// is attached. Call it after a batch of changes, as the dialog does after copying every
		/// accepted value.
		/// </summary>
		public void InvokePermissionSettingsChanged()
		{
			PermissionSettingsChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
