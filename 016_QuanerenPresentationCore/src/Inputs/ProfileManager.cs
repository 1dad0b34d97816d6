using Quaneren.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Quaneren.Presentation.Core.ExtensionMethods;

namespace Quaneren.Presentation.Core.Inputs
{
    /// <summary>
    /// Provides data for profile manager events.
    /// </summary>
    public class ProfileManagerEvent : EventArgs
    {
        /// <summary>
        /// Creates a new instance for the specified profile.
        /// </summary>
        /// <param name="profile"></param>
        public ProfileManagerEvent(Profile profile)
        {
            Profile = profile;
        }

        /// <summary>
        /// Gets the profile the event relates to.
        /// </summary>
        public Profile Profile { get; }
    }

    /// <summary>
    /// Provides data for the event raised when a profile is added to a group.
    /// </summary>
    public class ProfileManagerGroupEvent : ProfileManagerEvent
    {
        /// <summary>
        /// Creates a new instance for the specified profile and group.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="group"></param>
        public ProfileManagerGroupEvent(Profile profile, string group) : base(profile)
        {
            Group = group;
        }

        /// <summary>
        /// Gets the group the profile was added to.
        /// </summary>
        public string Group { get; }
    }

    /// <summary>
    ///     Encapsulates an object that can be compared and executed against
    ///     in different manners.
    /// </summary>
    /// <remarks>
    ///     At the heart of a <see cref="Profile" /> object is the unique ID used to
    ///     identify this type when compared and executed against user input.
    /// </remarks>
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class Profile
    {
        /// <summary>
        ///     Gets the unique ID of this <see cref="Profile" />.
        /// </summary>
        public string ID { get; }

        /// <summary>
        /// Implements the <see cref="CanExecute"/> method.
        /// </summary>
        /// <returns></returns>
        public abstract bool CanExecute();

        /// <summary>
        /// Changes the identifier on the profile
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public abstract Profile WithId(string id);

        /// <summary>
        ///     Creates a new instance of the <see cref="Profile" /> type using the
        ///     specified values.
        /// </summary>
        /// <param name="id">The unique ID of this <see cref="Profile" />.</param>
        protected Profile(string id)
        {
            ID = id;
        }
    }

    /// <summary>
    ///     Manages profiles and the actions invoked when they match user input.
    /// </summary>
    public class ProfileManager
    {
        public bool OutputActionsToDebug { get; set; }

        /// <summary>
        /// Lookups use the profile's Equals and GetHashCode, so two equal profiles cannot both be
        /// added. The second Add throws.
        /// </summary>
        private readonly Dictionary<Profile, Action<ProfileData>> _profileActions = new Dictionary<Profile, Action<ProfileData>>();
        /// <summary>
        /// The group cache maps a group key to the profiles that matched the first time that group
        /// was executed. Later executions reuse this cached list.
        /// </summary>
        private readonly Dictionary<string, OrderedSet<Profile>> _groupedProfiles = new Dictionary<string, OrderedSet<Profile>>();
        /// <summary>
        /// Registration order is kept here, and that order decides which profile is invoked first
        /// when several match.
        /// </summary>
        private readonly OrderedSet<Profile> _profiles = new OrderedSet<Profile>();
        /// <summary>
        /// IDs of profiles that may not run until ClearLocks is called.
        /// </summary>
        private readonly HashSet<string> _lockedIds = new HashSet<string>();

        #region Events

        /// <summary>
        /// Occurs when a profile has passed
        /// </summary>
        public event EventHandler<ProfileManagerEvent> ProfileInvoked;

        /// <summary>
        /// Occurs when a profile has been group and added
        /// </summary>
        public event EventHandler<ProfileManagerGroupEvent> ProfileGrouped;
        #endregion

        #region Members
        /// <summary>
        /// Gets all the profiles in the profile manager
        /// </summary>
        public IEnumerable<Profile> Profiles => _profiles;

        /// <summary>
        /// Adds a profile
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="action"></param>
        public void AddProfile(Profile profile, Action<ProfileData> action)
        {
            // The profile is added to the set first. If the dictionary Add then throws on a
            // duplicate, the set and the dictionary are left out of step.
            _profiles.Add(profile);
            _profileActions.Add(profile, action);
        }

        /// <summary>
        /// Adds a set of profiles based on a single shared action
        /// </summary>
        /// <param name="profiles"></param>
        /// <param name="action"></param>
        public void AddProfiles(IEnumerable<Profile> profiles, Action<ProfileData> action)
        {
            profiles.ForEach(p => AddProfile(p, action));
        }

        /// <summary>
        /// Clears the profile manager
        /// </summary>
        public void Clear()
        {
            _profiles.Clear();
            _profileActions.Clear();
            _groupedProfiles.Clear();
        }

        /// <summary>
        /// Removes the profile object.
        /// </summary>
        /// <param name="profile"></param>
        public void RemoveProfile(Profile profile)
        {
            // When no equal profile exists, the fallback removes only the first profile that has
            // the same ID.
            if (!_profiles.Remove(profile))
            {
                Profile p = _profiles.FirstOrDefault(vp => vp.ID == profile.ID);
                if (p != null)
                {
                    _profiles.Remove(p);
                }
            }

            // The same fallback by ID is applied to the action dictionary. If nothing matches, the
            // default KeyValuePair has a null Key, and that case is skipped.
            if (!_profileActions.Remove(profile))
            {
                Profile p = _profileActions.FirstOrDefault(vp => vp.Key.ID == profile.ID).Key;
                if (p != null)
                {
                    _profileActions.Remove(p);
                }
            }

            foreach (var group in _groupedProfiles)
            {
                group.Value.Remove(profile);

                // In each group, every profile with the same ID is removed as well as the equal
                // one.
                var toRemove = group.Value.Where(p => p.ID == profile.ID).ToList();
                foreach (var p in toRemove)
                {
                    group.Value.Remove(p);
                }
            }

            // Clean up keys without values
            var removedKeys = _groupedProfiles.Where(i => i.Value.Count == 0).ToList();
            // Groups that have become empty are removed, so the next Execute for that group
            // matches profiles again instead of finding an empty cached list.
            foreach (var kvp in removedKeys)
            {
                _groupedProfiles.Remove(kvp.Key);
            }
        }

        /// <summary>
        ///     Removes each of the specified profile objects.
        /// </summary>
        /// <param name="profiles"></param>
        public void RemoveProfiles(params Profile[] profiles)
        {
            profiles.ForEach(RemoveProfile);
        }

        /// <summary>
        ///     Removes each of the specified profile objects.
        /// </summary>
        /// <param name="profiles"></param>
        public void RemoveProfiles(IEnumerable<Profile> profiles)
        {
            profiles.ForEach(RemoveProfile);
        }

        /// <summary>
        /// Stops the profiles with these IDs from running until ClearLocks is called.
        /// </summary>
        public void Lock(params string[] ids)
        {
            ids.ForEach(id => _lockedIds.Add(id));
        }

        /// <summary>
        /// Lets every locked profile run again.
        /// </summary>
        public void ClearLocks()
        {
            _lockedIds.Clear();
        }
        #endregion

        #region Execution

        /// <summary>
        /// Returns the text after the last '.' of target.ToString(). For example, "A.B.Tool" gives
        /// "Tool", and text with no dot is returned whole.
        /// </summary>
        private string GetTargetClassName(object target)
        {
            string fullName = target.ToString();
            int lastIndexOf = fullName.LastIndexOf('.');
            if (lastIndexOf == -1)
            {
                return fullName;
            }

            return fullName.Substring(lastIndexOf + 1, fullName.Length - lastIndexOf - 1);
        }

        /// <summary>
        /// Returns null when the profile cannot execute right now or is locked. The caller treats null as "not
        /// handled" and goes on to the next profile.
        /// </summary>
        private ProfileData InvokeProfile(Profile profile, InputEventArgs eventArgs)
        {
            if(!profile.CanExecute() || _lockedIds.Contains(profile.ID))
            {
                return null;
            }

            // This throws if the profile has no action. That can happen when a grouped profile is
            // no longer in _profileActions.
            Action<ProfileData> action = _profileActions[profile];
            var data = new ProfileData(profile, eventArgs);

            if (OutputActionsToDebug)
            {
                Debug.WriteLine($"Profile Manager - Invoking Action - {profile}");
            }

            action(data);
            ProfileInvoked?.Invoke(this, new ProfileManagerEvent(profile));
            return data;
        }

        /// <summary>
        /// Returns true when the group already exists, even if no profile in it ran. Execute then
        /// skips matching new profiles.
        /// </summary>
        private bool TryInvokingProfilesInGroup(string group, InputEventArgs eventArgs)
        {
            if (!_groupedProfiles.ContainsKey(group))
            {
                return false;
            }

            foreach (Profile p in _groupedProfiles[group].ToList())
            {
                if (!_profileActions.ContainsKey(p))
                {
                    continue;
                }

                ProfileData data = InvokeProfile(p, eventArgs);
                if (data != null && data.IsHandled)
                {
                    // IsHandled is reset on the data object that is about to be discarded. It only
                    // stops the loop.
                    data.IsHandled = false;
                    break;
                }
            }

            return true;
        }

        private void AddProfileToGroup(Profile profile, string group)
        {
            if(!_groupedProfiles.ContainsKey(group))
            {
                // A group is created the first time a matching profile is added to it.
                _groupedProfiles.Add(group, new OrderedSet<Profile>());
            }

            _groupedProfiles[group].Add(profile);
            ProfileGrouped?.Invoke(this, new ProfileManagerGroupEvent(profile, group));
        }

        /// <summary>
        /// Every matching profile is added to the group, including those after a handled one. Only
        /// invocation stops after the first handled profile, so cached groups keep the full match
        /// list.
        /// </summary>
        private void AddProfileToGroupAndInvoke<T>(string group, InputEventArgs eventArgs, Func<T, bool> comparison) where T : Profile
        {
            // The profiles are copied first, so actions that add or remove profiles do not change
            // the collection during the loop.
            var profiles = new OrderedSet<T>(_profiles.OfType<T>());
            bool runLogic = true;
            foreach (var p in profiles)
            {
                if (comparison(p))
                {
                    AddProfileToGroup(p, group);

                    if (runLogic)
                    {
                        ProfileData data = InvokeProfile(p, eventArgs);
                        if (data != null && data.IsHandled)
                        {
                            runLogic = false;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Executes profiles, grouping them within the specified group key.  This provides the ability for profiles to be 
        /// executed only once per the group based on the profile manager. 
        /// </summary>
        /// <param name="eventArgs"></param>
        /// <param name="group"></param>
        /// <param name="comparison"></param>
        public void Execute<T>(InputEventArgs eventArgs, string group, Func<T, bool> comparison) where T : Profile
        {
            // The group key must not be blank, because it is a dictionary key for the cache. A
            // blank group is reported as ArgumentNullException.
            if (eventArgs == null)
            {
                throw new ArgumentNullException(nameof(eventArgs));
            }
            if (string.IsNullOrWhiteSpace(group))
            {
                throw new ArgumentNullException(nameof(group));
            }
            if (comparison == null)
            {
                throw new ArgumentNullException(nameof(comparison));
            }

            // Once a group is cached, comparison is no longer called. Profiles registered later
            // are not seen under that group until it is removed or Clear is called.
            if (TryInvokingProfilesInGroup(group, eventArgs))
            {
                return;
            }

            AddProfileToGroupAndInvoke(group, eventArgs, comparison);
        }
        #endregion
    }
}
