using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Quaneren.Core
{
    /// <summary>
    /// Only SetUserData and RemoveUserData change the contents; the IDictionary members that would
    /// change them throw, so IsReadOnly reports true.
    /// </summary>
    public class UserData : IDictionary<string, string>
    {
        private Dictionary<string, string> _mapUserData = new Dictionary<string, string>();

        public UserData()
        {
        }

        public UserData(UserData data)
        {
            // Copies the entries into a new dictionary so changes to the clone do not affect the
            // source.
            _mapUserData = new Dictionary<string, string>(data._mapUserData);
        }

        public UserData Clone()
        {
            return new UserData(this);
        }

        /// <summary>
        ///     Store user data by key.
        /// </summary>
        public void SetUserData(string key, string value)
        {
            _mapUserData[key] = value;
        }

        /// <summary>
        ///     Remove a user data by key.
        /// </summary>
        public void RemoveUserData(string key)
        {
            _mapUserData.Remove(key);
        }

        /// <summary>
        ///     Rename the user data to use an invalid key. This is used as an indicator that failed and cannot be processed.
        /// </summary>
        public void MarkUserDataAsFailed(string key)
        {
            if (_mapUserData.ContainsKey(key))
            {
                // The "*" prefix moves the value to a key callers do not ask for, so it is not
                // processed again but is still kept; any entry already under the prefixed key is
                // overwritten.
                SetUserData("*" + key, GetUserData(key));
                RemoveUserData(key);
            }
        }

        /// <summary>
        ///     Return the user data by key. If it does not exist empty is returned.
        /// </summary>
        public string GetUserData(string key)
        {
            // A missing key gives an empty string rather than an exception.
            return _mapUserData.TryGetValue(key, out var output) ? output : "";
        }

        /// <summary>
        ///     Process user data using an action. If it fails the user data is removed and not attempted again.
        /// </summary>
        public void ProcessUserData(string key, bool removeAfterProcessing, Action<string> processor)
        {
            var value = GetUserData(key);
            // An empty or missing value skips the processor, yet the key is still removed when
            // removeAfterProcessing is set.
            if (value != null && value.Length > 0)
            {
                try
                {
                    processor(value);
                }
                catch (Exception)
                {
                    // On any exception the value is kept under the failed-marker key, and the
                    // removeAfterProcessing flag is not applied.
                    MarkUserDataAsFailed(key);
                    return; //No need to check for removeAfterProcessing, just exit.
                }
            }

            if (removeAfterProcessing)
            {
                RemoveUserData(key);
            }
        }

        public void Add(string key, string value)
        {
            Debugger.Break();
            throw new InvalidOperationException("User Data is read-only.");
        }

        public bool ContainsKey(string key)
        {
            return _mapUserData.ContainsKey(key);
        }

        public ICollection<string> Keys => _mapUserData.Keys;

        public bool Remove(string key)
        {
            Debugger.Break();
            throw new InvalidOperationException("User Data is read-only.");
        }

        public bool TryGetValue(string key, out string value)
        {
            return _mapUserData.TryGetValue(key, out value);
        }

        public ICollection<string> Values => _mapUserData.Values;

        public string this[string key]
        {
            // Unlike GetUserData, this throws for a missing key.
            get => _mapUserData[key];
            set
            {
                Debugger.Break();
                throw new InvalidOperationException("User Data is read-only.");
            }
        }

        public void Add(KeyValuePair<string, string> item)
        {
            Debugger.Break();
            throw new InvalidOperationException("User Data is read-only.");
        }

        public void Clear()
        {
            Debugger.Break();
            throw new InvalidOperationException("User Data is read-only.");
        }

        public bool Contains(KeyValuePair<string, string> item)
        {
            return _mapUserData.Contains(item);
        }

        public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<string, string>>) _mapUserData).CopyTo(array, arrayIndex);
        }

        public int Count => _mapUserData.Count;

        public bool IsReadOnly => true;

        public bool Remove(KeyValuePair<string, string> item)
        {
            Debugger.Break();
            throw new InvalidOperationException("User Data is read-only.");
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return _mapUserData.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _mapUserData.GetEnumerator();
        }
    }
}
