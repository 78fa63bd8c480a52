/*
 * Data holders for a logged-in user: account identity and credentials, the plan with its features,
 * and per-line wireless usage counts with their limits. They carry no logic of their own beyond
 * storing values.
 */
using System;
using System.Collections.Generic;

namespace DorroTec
{
    public class UserPlan
    {
        /// <summary>
        /// Both properties are set only through the constructor and are read-only from outside.
        /// </summary>
        public WirelessService.PlanInformation PlanInfo { get; private set; }
        public IEnumerable<WirelessService.FeatureInfo> Features { get; private set; }

        public UserPlan(WirelessService.PlanInformation planinfo, IEnumerable<WirelessService.FeatureInfo> featurelist)
        {
            this.PlanInfo = planinfo;
            this.Features = featurelist;
        }
    }

    /// <summary>
    /// Only Username is set by the constructor; UserList uses it to keep at most one logged-in
    /// entry per name.
    /// </summary>
    public class User
    {
        public User(string user)
        {
            Username = user;
        }

        // stuff we always get
        public string Username { get; set; }
        public string Password { get; set; }

        public string Name { get; set; }
        public int AccountId { get; set; }
        public IEnumerable<string> PhoneNumbers { get; set; }

        // custom info
        public UserPlan Plan { get; set; }
        /// <summary>
        /// UsagePagerAdapter reads Count from this list when it is built, so it must be non-null by
        /// then; more than one entry adds the phone-select page.
        /// </summary>
        public IList<WirelessUsage> WirelessUsages { get; set; }
        public WirelessUsage WirelessUsage { get; set; }

        public DateTime ProcessTime { get; set; }
        public DateTime BillCycleStart { get; set; }
    }

    public class WirelessUsage // stuff we want trimmed somewhat
    {
        public string PhoneNumber { get; set; }

        public int VoiceMinutes { get; set; }
        public int VoicePeakMinutes { get; set; }
        public int VoiceExtraPeakMinutes { get; set; }
        /// <summary>
        /// When a limit is passed as max to Util.UpdateProgressBar, Util.UNLIMITED or Util.UNKNOWN
        /// is shown as text with the bar hidden.
        /// </summary>
        public int VoiceLimit { get; set; }

        public int SMS { get; set; }
        /// <summary>
        /// A positive extra passed to Util.UpdateProgressBar turns the bar red even below the
        /// limit.
        /// </summary>
        public int SMSExtra { get; set; }
        public int SMSLimit { get; set; }

        public int Data { get; set; }
        public int DataExtra { get; set; }
        public int DataLimit { get; set; }

        public string[] PhoneNumbers { get; set; }

        public int LineId { get; set; }
    }
}
