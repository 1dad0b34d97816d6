using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;

namespace Quaneren.Common.UI.Actipro
{
	/// <summary>
	/// Represents a ribbon window that matches the uniform application appearance, especially title bar text centering.
	/// </summary>
	[TemplatePart( Name = "PART_TitleBarText", Type = typeof( RibbonWindowTitleBarText ) ), TemplatePart( Name = "PART_TitleBarTextShadow", Type = typeof( RibbonWindowTitleBarText ) )]
	public class UniformRibbonWindow : RibbonWindow
	{
		private T GetTemplatePart<T>( string partName ) where T : class
		{
			// Both title parts are required; a template that lacks either one fails when it is
			// applied instead of leaving the title uncentered.
			if ( !( GetTemplateChild( partName ) is T templatePart ) )
			{
				throw new System.NotImplementedException( "Required template part not implemented." );
			}

			return templatePart;
		}

		/// <summary>
		/// Centers the title bar text and its shadow.
		/// </summary>
		private void CenterTitle()
		{
			RibbonWindowTitleBarText titleBarText = GetTemplatePart<RibbonWindowTitleBarText>( "PART_TitleBarText" );
			RibbonWindowTitleBarText titleBarTextShadow = GetTemplatePart<RibbonWindowTitleBarText>( "PART_TitleBarTextShadow" );
			// The shadow is centered along with the text so the two stay aligned.
			titleBarText.HorizontalContentAlignment = HorizontalAlignment.Center;
			titleBarTextShadow.HorizontalContentAlignment = HorizontalAlignment.Center;
		}

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
		/// </summary>
		public override void OnApplyTemplate()
		{
			// The base must apply the template first, because the template parts only exist
			// afterwards.
			base.OnApplyTemplate();
			CenterTitle();
		}

		protected override void OnLostKeyboardFocus( KeyboardFocusChangedEventArgs e )
		{
			// The alignment is applied again whenever keyboard focus leaves the window, so the
			// title is re-centered each time.
			base.OnLostKeyboardFocus( e );
			CenterTitle();
		}
	}
}
