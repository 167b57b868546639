/*
 * Holds the app's clocks as an ObservableCollection of ClockViewModel and moves them to and from
 * storage through Helper. LoadData appends every stored clock and marks the list loaded; SaveData
 * writes the whole collection back; both then call Helper.UpdatePeriodicAgent. FindbyGUID is how
 * pages turn a Guid from a query string into the shared clock object.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using DalveVo.TileWorldClockHelper;
using System;

namespace DalveVo.TileWorldClock.ViewModels
{
    public class ClocksViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// True once the collection has been filled, by LoadData or by the settings-list
        /// constructor; the parameterless constructor leaves it false.
        /// </summary>
        public bool IsDataLoaded {get; private set;}

        public ClocksViewModel(ClockSettingListClass SettingList)
        {
            Clocks = new ObservableCollection<ClockViewModel>();
            foreach (ClockSettingClass Clock in SettingList.ClockSettings)
            {
                Clocks.Add(new ClockViewModel(Clock));
            }
            IsDataLoaded = true;
        }
        public ClocksViewModel()
        {
            Clocks = new ObservableCollection<ClockViewModel>();
        }

        public void LoadData()
        {
            var ClockList = Helper.LoadSettings();
            // Appends without clearing, so a second call would add every clock again.
            foreach (var Clock in ClockList.Clocks)
            {
                Clocks.Add(new ClockViewModel(Clock));                
            }
            IsDataLoaded = true;    
            Helper.UpdatePeriodicAgent();
        }
        public void SaveData()
        {
            // Rebuilt from scratch on each save, so the stored list mirrors the collection, order
            // included.
            var ClockList = new ClockListClass();
            foreach (var Clock in Clocks)
            {
                ClockList.Clocks.Add(Clock.Clock);
            }
            Helper.SaveSettings(ClockList);
            Helper.UpdatePeriodicAgent();
        }
        public ObservableCollection<ClockViewModel> Clocks { get; private set; }
        public ClockSettingListClass ClockSettingList
        {
            get
            {
                // A new list is built on every read from each clock's ClockSetting.
                var ClockSettingList = new ClockSettingListClass();
                foreach (var Clock in Clocks) {
                    ClockSettingList.ClockSettings.Add(Clock.ClockSetting);
                }
                return ClockSettingList;
            }
        }
        public ClockViewModel FindbyGUID(Guid ID)
        {
            // Linear search: the first match wins, and null is returned when no clock has the ID,
            // for example after it was deleted.
            foreach (ClockViewModel Clock in this.Clocks)
            {
                if (Clock.ID == ID)
                {
                    return Clock;
                }
            }
            return null;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
