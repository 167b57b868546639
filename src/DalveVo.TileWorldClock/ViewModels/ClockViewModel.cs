/*
 * Binding wrapper around one ClockClass. Each property reads or writes the wrapped clock, and a
 * setter that changes a value raises PropertyChanged for that property and for ClockImage, since
 * the image is drawn from these settings. NotifyPropertyChanged first saves the entire clock list
 * through App.ViewModel, so every real edit is stored at once. The string properties map the
 * "Enabled"/"Disabled" ListPicker items onto the bool and enum values.
 */
using System;
using System.ComponentModel;
using DalveVo.TimeZoneHelper;
using DalveVo.TileWorldClockHelper;
using System.Windows.Media.Imaging;

namespace DalveVo.TileWorldClock.ViewModels
{
    public class ClockViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The wrapped clock, assigned only in the constructors, so Clock, ID and every property
        /// refer to the same object.
        /// </summary>
        private ClockClass _Clock;

        public ClockType Type
        {
            get
            {
                return _Clock.Type;
            }
            set
            {
                // An unchanged value returns early, with no notifications and no saves.
                if (value != _Clock.Type)
                {
                    _Clock.Type = value;
                    NotifyPropertyChanged("Type");
                    NotifyPropertyChanged("ClockImage");
                    // Width depends on the style, so image bindings resize after a style change;
                    // this setter saves the list three times, once per notification.
                    NotifyPropertyChanged("Width");
                }
            }
        }
        public string Name {
            get
            {
                return _Clock.Name;
            }
            set
            {
                if (value != _Clock.Name)
                {
                    _Clock.Name = value;
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("ClockImage");
                }
            }
        }
        public bool IsNameDisplayed
        {
            get
            {
                return _Clock.IsNameDisplayed;
            }
            set
            {
                if (value != _Clock.IsNameDisplayed)
                {
                    _Clock.IsNameDisplayed = value;
                    NotifyPropertyChanged("IsNameDisplayed");
                    NotifyPropertyChanged("ClockImage");
                }
            }
        }
        /// <summary>
        /// Example: picking "Disabled" in the page's show-name picker calls this setter, which sets
        /// IsNameDisplayed to false; if it was true, the change raises IsNameDisplayed and
        /// ClockImage and saves the list twice.
        /// </summary>
        public string IsNameDisplayedString
        {
            get
            {
                if (IsNameDisplayed)
                {
                    return "Enabled";
                }
                else
                {
                    return "Disabled";
                }
            }
            set
            {
                // Any string other than the two picker items is ignored and leaves the setting as
                // it was.
                if (value == "Enabled")
                {
                    IsNameDisplayed = true;
                }
                else if (value == "Disabled")
                {
                    IsNameDisplayed = false;
                }
            }
        }
        public WindowsZoneClass TimeZone {
            get
            {
                return _Clock.TimeZone;
            }
            set
            {
                // Zones are compared by FriendlyName, so a different object with the same name
                // counts as unchanged and is not stored.
                if (value.FriendlyName != _Clock.TimeZone.FriendlyName)
                {
                    _Clock.TimeZone = value;
                    NotifyPropertyChanged("TimeZone");
                    NotifyPropertyChanged("ClockImage");
                }
            }
        }
        public ClockBackgroundType BackgroundEnabled
        {
            get
            {
                return _Clock.BackgroundEnabled;
            }
            set
            {
                if (value != _Clock.BackgroundEnabled)
                {
                    _Clock.BackgroundEnabled = value;
                    NotifyPropertyChanged("BackgroundEnabled");
                    NotifyPropertyChanged("ClockImage");
                }
            }
        }
        public string BackgroundEnabledString
        {
            get
            {
                if (BackgroundEnabled == ClockBackgroundType.Enabled)
                {
                    return "Enabled";
                }
                else
                {
                    return "Disabled";
                }
            }
            set
            {
                if (value == "Enabled")
                {
                    BackgroundEnabled = ClockBackgroundType.Enabled;
                }
                else if (value == "Disabled")
                {
                    BackgroundEnabled = ClockBackgroundType.Disabled;
                }
            }
        }
        public Guid ID
        {
            get
            {
                return _Clock.ID;
            }
        }
        /// <summary>
        /// Read by StyledClocksViewModel to build style previews and by
        /// ClocksViewModel.ClockSettingList.
        /// </summary>
        public ClockSettingClass ClockSetting
        {
            get
            {
                return _Clock.ClockSetting;
            }
        }
        public bool IsWideClock
        {
            get
            {
                return Clock.IsWideClock;
            }
        }
        public ClockClass Clock
        {
            get
            {
                return _Clock;
            }
        }
        public WriteableBitmap ClockImage
        {
            get
            {
                return _Clock.ClockImage;
            }
        }
        public double Width
        {
            get
            {
                return this.Clock.Width;
            }
        }

        /// <summary>
        /// Wraps an existing clock without copying it, so edits here change that object.
        /// </summary>
        public ClockViewModel(ClockClass Clock)
        {            
            _Clock = Clock;
        }

        /// <summary>
        /// Builds a new ClockClass from settings, as the style previews and the settings-list
        /// constructor do.
        /// </summary>
        public ClockViewModel(ClockSettingClass ClockSetting)
        {
            _Clock = new ClockClass(ClockSetting);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String propertyName)
        {
            // Saving happens before the handlers run, so the data is stored even when no view is
            // bound.
            App.ViewModel.SaveData();
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
