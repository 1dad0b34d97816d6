// Stand-in for the CallabexUBind3 COM licence binder (the dongle/registration binder that the old
// PskRights verifies its .psk through). No binder or dongle exists here, so this stand-in always
// refuses: it binds nothing and returns no count, and no .psk ever verifies.
namespace CallabexUBind3
{
    public class CallabexUBinder
    {
        /// <summary>
        /// The binder answers a challenge with the number of bindings it holds for it, as text.
        /// With no binder present there are none to report: the answer is empty, never a count.
        /// </summary>
        public string GetBindings(string challenge, int count)
        {
            return "";
        }
    }
}
