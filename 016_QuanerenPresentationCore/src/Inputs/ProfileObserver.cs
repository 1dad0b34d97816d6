/*
 * Exposes one profile's live state for binding: the group it was placed in, the time of its last
 * invocation and whether it is locked. The constructor subscribes to four manager events. Each
 * handler ignores events for other profiles and raises a property change for the value it updates.
 * Cleanup removes the same four handlers, and until it runs the manager's events keep a reference
 * to the observer.
 */
using System;
using Quaneren.Core;

namespace Quaneren.Presentation.Core.Inputs
{
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public class ProfileObserver : ObservableObject
    {
        public ProfileObserver(Profile profile, ProfileManager manager)
        {
            Profile = profile;
            Manager = manager;

            Manager.ProfileGrouped += ManagerProfileGrouped;
            Manager.ProfileInvoked += ManagerProfileInvoked;
            Manager.Locked += Manager_Locked;
            Manager.Unlocked += Manager_Unlocked;
        }

        private void ManagerProfileGrouped(object sender, ProfileManagerGroupEvent e)
        {
            if (Profile != e.Profile)
                return;

            Group = e.Group;
            RaisePropertyChanged(() => Group);
        }

        private void ManagerProfileInvoked(object sender, ProfileManagerEvent e)
        {
            if (Profile != e.Profile)
                return;

            var date = DateTime.Now;
            // Only the minutes, seconds and milliseconds of local time are kept, so 14:07:03.045
            // shows as 07.03.045.
            Activity = $"{date.Minute:D2}.{date.Second:D2}.{date.Millisecond:D3}";
            RaisePropertyChanged(() => Activity);
        }

        private void Manager_Locked(object sender, ProfileManagerEvent e)
        {
            if (Profile != e.Profile)
                return;

            IsLocked = true;
            RaisePropertyChanged(() => IsLocked);
        }

        private void Manager_Unlocked(object sender, ProfileManagerEvent e)
        {
            if (Profile != e.Profile)
                return;

            IsLocked = false;
            RaisePropertyChanged(() => IsLocked);
        }

        public override void Cleanup()
        {
            Manager.ProfileGrouped -= ManagerProfileGrouped;
            Manager.ProfileInvoked -= ManagerProfileInvoked;
            Manager.Locked -= Manager_Locked;
            Manager.Unlocked -= Manager_Unlocked;
        }

        public Profile Profile { get; private set; }

        /// <summary>
        /// This is null when there is no profile, which makes ShortTypeName return an empty string.
        /// </summary>
        public Type Type => Profile?.GetType();

        public string ShortTypeName
        {
            get
            {
                if (Type == null)
                    return "";
                // Keeps the text after the last dot of the full type name, so A.B.KeyProfile gives
                // KeyProfile. A nested type keeps its Outer+Inner form.
                var lastPeriod = Type.FullName.LastIndexOf('.') + 1;
                return Type.FullName.Substring(lastPeriod, Type.FullName.Length - lastPeriod);
            }
        }

        public ProfileManager Manager { get; private set; }

        public string Group { get; private set; }

        public bool IsLocked { get; private set; }

        public string Activity { get; private set; }
    }
}
