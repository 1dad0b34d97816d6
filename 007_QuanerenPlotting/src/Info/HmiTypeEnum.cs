
/*
 * Lists HMI types; Unknown is zero, so it is the default.
 */
namespace Quaneren.Plotting.Info
{
    public enum HmiTypeEnum
    {
        Unknown,
        Glcd,
        Reach,
        MagicButton,
        KDM12,
        SMRT,
        Pendant,
    }
}
