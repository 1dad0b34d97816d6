using System.CodeDom.Compiler;
using System.Windows;

namespace Plugin.Revolver.Help
{
	[GeneratedCode("Quaneren Developer Lab", "1.0")]
	public static class Tips
	{
		public static ResourceKey Cancel
		{
			get { return _cancel ?? (_cancel = new ComponentResourceKey(typeof(Tips), "Cancel")); }
		}
		public static ResourceKey Done
		{
			get { return _done ?? (_done = new ComponentResourceKey(typeof(Tips), "Done")); }
		}
		public static ResourceKey ResetLayout
		{
			get { return _resetLayout ?? (_resetLayout = new ComponentResourceKey(typeof(Tips), "ResetLayout")); }
		}

		private static ComponentResourceKey _cancel;
		private static ComponentResourceKey _done;
		private static ComponentResourceKey _resetLayout;
	}
}
