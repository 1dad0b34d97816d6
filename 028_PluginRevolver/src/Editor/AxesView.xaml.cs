/*
 * Code-behind for a 3D axes view that keeps its three axis labels turning with the camera. Setting
 * Transform applies the group to the camera, stores it, and then rebuilds each label's transform.
 * A Transform3DGroup applies its children in order, so each label is scaled first, then turned by
 * the stored camera transform, and last moved 8.5 along its own world axis.
 */
namespace Plugin.Revolver.Editor
{
    using System.Windows.Media.Media3D;

    /// <summary>
    /// Interaction logic for AxesView.xaml
    /// </summary>
    public partial class AxesView
    {
        public AxesView()
        {
            InitializeComponent();
        }

        public Transform3DGroup Transform
        {
            set
            {
                Camera.Transform = value;
                // _transform has to be stored before the three label lines below, because the
                // getters read it when they build each new group.
                _transform = value;

                XAxisText.Transform = XTextTransform;
                YAxisText.Transform = YTextTransform;
                ZAxisText.Transform = ZTextTransform;
            }
        }

        /// <summary>
        /// A zero Z scale flattens the label before the camera transform turns it.
        /// </summary>
        private Transform3DGroup XTextTransform =>
            new Transform3DGroup
            {
                Children =
                {
                    new ScaleTransform3D(0.8, 0.9, 0),
                    _transform,
                    new TranslateTransform3D(8.5, 0, 0)
                }
            };

        private Transform3DGroup YTextTransform =>
            new Transform3DGroup
            {
                Children =
                {
                    new ScaleTransform3D(0.8, 0.9, 0),
                    _transform,
                    new TranslateTransform3D(0, 8.5, 0)
                }
            };

        private Transform3DGroup ZTextTransform =>
            new Transform3DGroup
            {
                Children =
                {
                    new ScaleTransform3D(0.7, 1.1, 0),
                    _transform,
                    new TranslateTransform3D(0, 0, 8.5)
                }
            };

        private Transform3DGroup _transform;
    }
}
