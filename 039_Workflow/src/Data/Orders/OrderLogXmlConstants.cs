/*
 * Names the OrderLog root element, its Version attribute and the two version 1 children, with
 * format version 1 as current.
 */
using System.Xml.Linq;
using Quaneren.Core.Serialization;

namespace Workflow.Data.Orders
{
	public static class OrderLogXmlConstants
	{

		#region Public Data

		public static readonly int CurrentVersion = 1;

		public static readonly XName Root = XName.Get( "OrderLog" );

		public static readonly XName Version = XName.Get( "Version" );


		/// <summary>
		/// Element names for the version 1 log layout.
		/// </summary>
		public static class V0001
		{
			public static readonly XName OrderFiles = XName.Get( "OrderFiles" );
			public static readonly XName FilesCreated = XName.Get( "FilesCreated" );
		}

		#endregion
	}
}
