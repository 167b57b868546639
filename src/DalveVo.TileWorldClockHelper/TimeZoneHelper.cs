/*
 * Models time zones by Windows display name and id, and lists every zone from an embedded resource
 * loaded on first use. A WindowsZoneClass gets the zone's local time two ways: Now converts from
 * the system zone on each read, while QuickNow adds the UTC offset stored by Update. NeedUpdate is
 * true once the system offset differs from the stored one, e.g. across a daylight saving change,
 * and stays true until Update runs. FriendlyName, Id and Offset are the serialized data contract
 * members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace DalveVo.TimeZoneHelper
{
    /// <summary>
    /// A time zone known by its Windows display name; two zones with the same name are equal.
    /// </summary>
    [DataContract(Name = "TimeZoneClass")]
    public class TimeZoneClass
    {
        [DataMember(Name = "FriendlyName")]
        public string FriendlyName { get; set; }

        public TimeZoneClass(string FriendlyName)
        {
            this.FriendlyName = FriendlyName;
        }

        public override bool Equals(object obj)
        {
            var Other = obj as TimeZoneClass;
            // Equality looks at FriendlyName only, so zones with a different Id but the same name
            // are equal.
            return Other != null && Other.FriendlyName == FriendlyName;
        }

        public override int GetHashCode()
        {
            return FriendlyName == null ? 0 : FriendlyName.GetHashCode();
        }

        public override string ToString()
        {
            return FriendlyName;
        }
    }

    /// <summary>
    /// A Windows time zone. Now asks the system's time zone data; QuickNow only adds the UTC offset
    /// kept since the last Update, which is stored with the clock.
    /// </summary>
    [DataContract(Name = "WindowsZoneClass")]
    public class WindowsZoneClass : TimeZoneClass
    {
        [DataMember(Name = "Id")]
        public string Id { get; set; }

        /// <summary>
        /// Serialized with the clock; DataContractSerializer does not run constructors, so a loaded
        /// zone keeps this stored offset until Update is called.
        /// </summary>
        [DataMember(Name = "Offset")]
        private TimeSpan Offset;

        public WindowsZoneClass(string Id, string FriendlyName) : base(FriendlyName)
        {
            this.Id = Id;
            Update();
        }

        private TimeSpan CurrentOffset
        {
            get
            {
                return TimeZoneInfo.FindSystemTimeZoneById(Id).GetUtcOffset(DateTime.UtcNow);
            }
        }

        public DateTime Now
        {
            get
            {
                return TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, Id);
            }
        }

        public DateTime QuickNow
        {
            get
            {
                // With Offset +08:00 at 23:30 UTC this gives 07:30 the next day, with Unspecified
                // kind.
                return DateTime.SpecifyKind(DateTime.UtcNow + Offset, DateTimeKind.Unspecified);
            }
        }

        public bool NeedUpdate
        {
            get
            {
                return Offset != CurrentOffset;
            }
        }

        public void Update()
        {
            Offset = CurrentOffset;
        }
    }

    /// <summary>
    /// Every Windows time zone, read once from WindowsZones.txt (id, tab, display name).
    /// </summary>
    public static class tzDatabase
    {
        private static List<WindowsZoneClass> _WindowsZones;

        public static List<WindowsZoneClass> WindowsZones
        {
            get
            {
                if (_WindowsZones == null)
                {
                    _WindowsZones = new List<WindowsZoneClass>();
                    // The resource must exist and each line needs a tab between id and name; each
                    // new zone's Update looks its id up, so an id unknown to the system makes
                    // loading throw.
                    using (var Reader = new StreamReader(typeof(tzDatabase).Assembly.GetManifestResourceStream("WindowsZones.txt")))
                    {
                        string Line;
                        while ((Line = Reader.ReadLine()) != null)
                        {
                            var Parts = Line.Split('\t');
                            _WindowsZones.Add(new WindowsZoneClass(Parts[0], Parts[1]));
                        }
                    }
                }
                return _WindowsZones;
            }
        }

        public static IEnumerable<TimeZoneClass> TimeZones
        {
            get
            {
                return WindowsZones;
            }
        }
    }
}
