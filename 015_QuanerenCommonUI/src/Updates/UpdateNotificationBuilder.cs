/*
 * Gathers the inputs for one update check and notification run: the owner window, rights, query
 * frequency, server host options, the product and version pairs sent to the server, and an
 * optional product-to-icon-name map.
 */
using Quaneren.Common.UI.Security;
using System.Collections.Generic;
using System.Windows;

namespace Quaneren.Common.UI.Updates
{
	public class UpdateNotificationBuilder
	{
		public readonly Window Owner;
		public readonly RightsManagementUIBase Rights;
		internal Dictionary<string, string> ProductIdToIconName;
		public bool QueryStagingHost;
		public string CustomStagingHostUrl;
		public readonly List<string> ProductVersionList = new List<string>();

		public UpdateNotificationBuilder(Window owner, RightsManagementUIBase rights, UpdateQueryFrequency frequency)
		{
			this.Owner = owner;
			this.Rights = rights;
			this.QueryFrequency = frequency;
		}

		public UpdateQueryFrequency QueryFrequency { get; }

		public void AddProductIdToIconName(string productId, string iconName)
		{
			if (this.ProductIdToIconName == null)
			{
				this.ProductIdToIconName = new Dictionary<string, string>();
			}

			// Dictionary.Add throws ArgumentException when the same productId is added twice.
			this.ProductIdToIconName.Add(productId, iconName);
		}

		public void AddProductIdAndVersion(string productId, string version)
		{
			this.ProductVersionList.Add(productId);
			this.ProductVersionList.Add(version);
		}

		public void AddProductIdVersionAndIcon(string productId, string version, string iconName)
		{
			AddProductIdAndVersion(productId, version);
			AddProductIdToIconName(productId, iconName);
		}
	}
}
