using Quaneren.Common.UI;
using Quaneren.Core;
using Quaneren.Presentation.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaneren.MaterialLibrary.Editor
{
    public static class CommandLineProcessor
    {
        public static bool IsVerboseStartup { get; private set; }

        private static readonly Dictionary<string, Action<string>> ArgumentActions
            = new Dictionary<string, Action<string>>() {
                { "-t", ProcessTheme },
                { "-c", ProcessCulture },
                { "-u", ProcessUnits },
                { "-d", ProcessDigits },
                { "-s", ProcessServerName },
                { "-v", ProcessVerboseStartup },
                { "-r", ProcessToolTipDelay },
            };

        private static void ProcessTheme(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
                return;

            var theme = UniformThemeManager.Themes.FirstOrDefault(t => t.Name.Equals(parameter, StringComparison.OrdinalIgnoreCase));
            if (theme == null)
                return;

            var themeIndex = UniformThemeManager.Themes.IndexOf(theme);
            if (themeIndex >= 0)
            {
                AppSettings.Default.SelectedThemeIndex = themeIndex;
            }
        }

        private static void ProcessCulture(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
                return;

            AppSettings.Default.UiCulture = parameter;
        }

        private static void ProcessUnits(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
                return;

            if (Enum.TryParse(parameter, out LengthUnits result))
            {
                AppSettings.Default.LengthUnits = result;
            }
        }

        private static void ProcessDigits(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
                return;

            // expect comma separated set of key/value pairs

            var values = parameter.Split(',');
            foreach (var value in values) {
                var kv = value.Split(':');
                if (kv.Length == 2) {
                    var key = kv[0];
                    var val = kv[1];
                    if (Enum.TryParse(key, out LengthUnits keyResult)) {
                        if (ushort.TryParse(val, out var valResult)) {
                            AppSettings
                                .Default
                                .LengthUnitsDigitCount[keyResult] = valResult;
                        }
                    }
                }
            }
        }

        private static void ProcessServerName(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
                return;

            if (!AppSettings.Default.ServerNames.Any(i => i.ServerName.Equals(parameter)))
            {
                AppSettings.Default.ServerNames.Add(new NamedPipeServerNameItem(parameter, parameter, false));
            }

            AppSettings.Default.ServerName = parameter;
        }

        private static void ProcessVerboseStartup(string parameter)
        {
            IsVerboseStartup = true;
        }

        private static void ProcessToolTipDelay(string parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter))
                return;

            if (!int.TryParse(parameter, out var result))
                return;

            AppSettings.Default.ToolTipInitialShowDelay = result;
        }

        public static void Process(string[] arguments)
        {
            for (var ii = 0; ii < arguments.Length; ii++)
            {
                var argument = arguments[ii];

                if (!ArgumentActions.ContainsKey(argument))
                    continue;

                var index = ii + 1;
                var parameter = index < arguments.Length && !ArgumentActions.ContainsKey(arguments[index]) ? arguments[index] : null;

                ArgumentActions[argument].Invoke(parameter);
            }
        }
    }
}
