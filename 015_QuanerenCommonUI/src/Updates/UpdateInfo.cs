/*
 * Persisted update-check state, read and written as XML by UpdateManager.
 */
using System.Xml.Serialization;
using System;
using System.Runtime.Serialization;

namespace Quaneren.Common.UI.Updates
{
	[Serializable()]
	[XmlRoot("UpdateInfo")]
	public class UpdateInfo
	{
		public DateTime LastCheck;

		public int NotificationDays;

		public const int NotifyNextTime = 0;

		[DataMember(Name = "UpdateAvaliable")]
		public bool UpdateAvailable;
		public DateTime LastNotification = DateTime.MinValue;

		public bool NotificationsPending
		{
			get
			{
				if (!this.UpdateAvailable)
				{
					return false;
				}

				// Due once NotificationDays have passed since LastNotification; after
				// ResetNotifications sets it to MinValue, it is due at once.
				return ((this.LastNotification + TimeSpan.FromDays(this.NotificationDays)) <= DateTime.Now);
			}
		}

		public bool NeedToQueryUpdate(UpdateQueryFrequency frequency)
		{
			var days = (int)frequency;
			// One day less than the frequency, but at least one: a frequency value of 7 rechecks
			// after 6 days, and values up to 2 recheck after 1 day.
			days = Math.Max(1, days - 1);
			return ((this.LastCheck + TimeSpan.FromDays(days)) <= DateTime.Now);
		}

		internal void ResetNotifications()
		{
			this.LastNotification = DateTime.MinValue;
		}
	}
}
