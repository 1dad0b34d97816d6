/*
 * Three results: DialogShown, DialogNotShown and OwnerWindowClosed, with DialogShown as zero.
 */
namespace Quaneren.Common.UI.Security
{
        public enum UnlockDialogResult
        {
            DialogShown,
            DialogNotShown,
            OwnerWindowClosed
        }

}
