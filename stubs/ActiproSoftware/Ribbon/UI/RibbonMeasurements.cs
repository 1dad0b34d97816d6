// Stand-in for the Actipro RibbonMeasurements, which no registry serves: the width of the tabs of a
// ribbon backstage (set per culture by 015 ActiproBackstage).
namespace ActiproSoftware.Windows.Controls.Ribbon.UI
{
    public static class RibbonMeasurements
    {
        public static double BackstageTabWidth { get; set; } = 132;
    }
}
