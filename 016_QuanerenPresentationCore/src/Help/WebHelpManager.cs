/*
 * Holds process-wide help state. Initialize stores a base URL and the help type name that ToolTip
 * uses to find its URL constants. A list of feature help URLs acts as a stack, newest at index 0.
 * Opening help uses the newest feature URL, or the base URL when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Quaneren.Presentation.Core.Help
{
    public static class WebHelpManager
    {
        private static readonly List<string> CurrentFeatures = new List<string>(3);
	    private static string _baseUrl = null;

	    internal static string HelpTypeName
		{
			get;
			private set;
		}

	    public static void Initialize(string baseUrl, string helpTypeName)
	    {
		    _baseUrl = baseUrl;
			HelpTypeName = helpTypeName;
	    }

        public static void SetCurrentFeatureUrl(string feature)
        {
	        // The newest feature goes to the front, blank values are ignored and duplicates are
	        // kept. Setting "a" then "b" gives [b, a].
	        if (!string.IsNullOrWhiteSpace(feature))
				CurrentFeatures.Insert(0, feature);
        }

        public static void RemoveCurrentFeatureUrl(string feature)
        {
			// List.Remove drops only the first match, so removing "b" from [b, a, b] leaves [a,
			// b].
			if (CurrentFeatures.Any () && !string.IsNullOrWhiteSpace(feature))
				CurrentFeatures.Remove(feature);
        }

        public static void ClearCurrentFeatures()
        {
			CurrentFeatures.Clear();
        }

        public static void OpenWebAddress(string address)
        {
            try
            {
                Process.Start(address);
            }
            catch (Exception)
            {
                // do nothing since this is not required...
            }
        }

        public static void OpenCurrentFeatureHelpAddress()
        {
            var address = GetCurrentHelpUrl();

            if (string.IsNullOrWhiteSpace(address))
				return;

			OpenWebAddress(address);
        }

        /// <summary>
        /// Falls back to _baseUrl, which is null until Initialize runs. In that case
        /// OpenCurrentFeatureHelpAddress opens nothing.
        /// </summary>
        private static string GetCurrentHelpUrl()
        {
            if (CurrentFeatures.Any())
            {
				if(!string.IsNullOrWhiteSpace(CurrentFeatures [0]))
					return CurrentFeatures [0];
			}
						
	        return _baseUrl;
        }
    }
}
