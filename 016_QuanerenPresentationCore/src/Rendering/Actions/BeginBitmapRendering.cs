/*
 * Carries a required bitmap rendering configuration as an action; a null configuration throws
 * ArgumentNullException, and the value is fixed afterwards.
 */
using System;

namespace Quaneren.Presentation.Core.Rendering.Actions
{
    public class BeginBitmapRendering : PrecedingAction
    {
        #region Construcotrs
        public BeginBitmapRendering(BitmapRenderingConfiguration configuration)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }
        #endregion

        #region Properties
        public BitmapRenderingConfiguration Configuration { get; }
        #endregion
    }
}
