// Stand-in for the Actipro string resources (ActiproSoftware.Products.*.SR), which no registry
// serves: each product keeps the texts its stand-in controls show, and SetCustomString replaces one
// of them by name (015 ActiproCustomStrings feeds the application's translations in here).
using System;
using System.Collections.Generic;

namespace ActiproSoftware.Products
{
    internal sealed class StringTable<TName> where TName : struct
    {
        private readonly Dictionary<string, string> _defaults;
        private readonly Dictionary<string, string> _custom = new Dictionary<string, string>();

        public StringTable(Dictionary<string, string> defaults)
        {
            _defaults = defaults;
        }

        public void SetCustomString(string name, string value)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (!Enum.IsDefined(typeof(TName), name))
            {
                throw new ArgumentException("Unknown string name: " + name, nameof(name));
            }

            if (value == null)
            {
                _custom.Remove(name);
            }
            else
            {
                _custom[name] = value;
            }
        }

        public string GetString(TName name)
        {
            var key = name.ToString();
            return _custom.TryGetValue(key, out var value) ? value : _defaults[key];
        }
    }
}

namespace ActiproSoftware.Products.Shared
{
    /// <summary>
    /// Names of the shared texts the stand-in controls show.
    /// </summary>
    public enum SRName
    {
        UIAdvancedTabItemCloseButtonToolTip,
    }

    public static class SR
    {
        private static readonly StringTable<SRName> Strings = new StringTable<SRName>(new Dictionary<string, string>
        {
            { nameof(SRName.UIAdvancedTabItemCloseButtonToolTip), "Close" },
        });

        public static void SetCustomString(string name, string value) => Strings.SetCustomString(name, value);

        public static string GetString(SRName name) => Strings.GetString(name);
    }
}

namespace ActiproSoftware.Products.Docking
{
    /// <summary>
    /// Names of the docking texts the stand-in dock site shows.
    /// </summary>
    public enum SRName
    {
        UIToolWindowContainerCloseButtonToolTip,
        UIToolWindowContainerToggleAutoHideButtonToolTip,
    }

    public static class SR
    {
        private static readonly StringTable<SRName> Strings = new StringTable<SRName>(new Dictionary<string, string>
        {
            { nameof(SRName.UIToolWindowContainerCloseButtonToolTip), "Close" },
            { nameof(SRName.UIToolWindowContainerToggleAutoHideButtonToolTip), "Auto Hide" },
        });

        public static void SetCustomString(string name, string value) => Strings.SetCustomString(name, value);

        public static string GetString(SRName name) => Strings.GetString(name);
    }
}

namespace ActiproSoftware.Products.Ribbon
{
    /// <summary>
    /// Names of the ribbon texts the stand-in ribbon controls show: none, as the stand-in ribbon
    /// shows only the labels the application gives it.
    /// </summary>
    public enum SRName
    {
    }

    public static class SR
    {
        private static readonly StringTable<SRName> Strings = new StringTable<SRName>(new Dictionary<string, string>());

        public static void SetCustomString(string name, string value) => Strings.SetCustomString(name, value);

        public static string GetString(SRName name) => Strings.GetString(name);
    }
}
