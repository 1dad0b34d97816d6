/*
 * Class attribute carrying a settings Type; instances are equal when they carry the same Type, and
 * the hash follows that Type.
 */
using System;

namespace Quaneren.Core
{
	[System.Reflection.Obfuscation(Exclude = true), AttributeUsage (AttributeTargets.Class)]
	public sealed class SettingsTypeAttribute: Attribute
	{
		Type _settingsType;

		public SettingsTypeAttribute(Type settingsType)
		{
			_settingsType = settingsType;
		}

		public Type SettingsType => _settingsType;

		public override bool Equals(object obj)
		{
			// With no == operator declared here, this compares references.
			if (obj == this)
			{
				return true;
			}

			if (obj == null)
			{
				return false;
			}

			if (obj is SettingsTypeAttribute)
			{
				var settingsTypeAttribute = obj as SettingsTypeAttribute;
				return SettingsType == settingsTypeAttribute.SettingsType;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return _settingsType.GetHashCode();
		}

		/// <summary>
		/// Never reports itself as the default value of the attribute.
		/// </summary>
		public override bool IsDefaultAttribute()
		{
			return false;
		}
	}
}
