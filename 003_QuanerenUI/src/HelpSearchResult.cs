/*
 * Holds one help search hit: relevance, a category label, title, description, HTML and the source
 * item. FromIHelpItem builds a hit from an IHelpItem, and CompareTo orders hits so that higher
 * relevance comes first.
 */
using System;

namespace Quaneren.UI
{
    public class HelpSearchResult : IComparable<HelpSearchResult>
    {
        private int _nRelivance;
        private string _strClass;
        private string _strTitle;
        private string _strDescription;
        private String _html;
        private IHelpItem _item;

        /// <summary>
        /// No range is enforced on the value; CompareTo uses it only to order hits.
        /// </summary>
        public int Relevance
        {
            get { return _nRelivance; }
            set { _nRelivance = value; }
        }

        public string Class
        {
            get { return _strClass; }
            set { _strClass = value; }
        }

        public string Title
        {
            get { return _strTitle; }
            set { _strTitle = value; }
        }

        public string Description
        {
            get { return _strDescription; }
            set { _strDescription = value; }
        }

        public string InnerHtml
        {
            get { return _html; }
            set { _html = value; }
        }

        public IHelpItem Item
        {
            get { return _item; }
            set { _item = value; }
        }

        /// <summary>
        /// Reads item.Title and item.Html directly, so item must not be null.
        /// </summary>
        public static HelpSearchResult FromIHelpItem(IHelpItem item)
        {
            HelpSearchResult sr = new HelpSearchResult();
            sr.Title = item.Title;
            sr.InnerHtml = item.Html;
            sr.Description = "Here would be a short description of the article or help entry.";
            sr.Item = item;
	        // Type checks run in this order, so an item matching more than one type gets the first
	        // matching label; any other type gets "Other".
	        if (item is HelpStory)
        		sr.Class = "Story";
	        else if (item is HelpFeature)
        		sr.Class = "Feature";
	        else if (item is HelpDefinition)
        		sr.Class = "Definition";
            else
                sr.Class = "Other";

            return sr;
        }

        #region IComparable<HelpSearchResult> Members

        /// <summary>
        /// Returns the reverse of numeric order, so a sort puts higher Relevance first. For
        /// example, this=5 and other=3 returns -1, placing this ahead; equal values return 0.
        /// </summary>
        public int CompareTo(HelpSearchResult other)
        {
            if (other.Relevance == this.Relevance)
                return 0;
            else if (other.Relevance < this.Relevance)
                return -1;
            else
                return 1;
        }

        #endregion
    }
}
