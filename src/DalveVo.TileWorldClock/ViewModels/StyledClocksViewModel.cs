/*
 * Builds the previews for the style picker. For each of nine fixed styles it takes the original
 * clock's settings, sets Type to that style and wraps them in a new ClockViewModel, so every
 * preview carries the clock's other settings.
 */
using System.Collections.Generic;
using DalveVo.TileWorldClockHelper;

namespace DalveVo.TileWorldClock.ViewModels
{
    public class StyledClocksViewModel {
        public StyledClocksViewModel(ClockViewModel OriginalClock)
        {
            // The array order is the order in which the previews appear in the list.
            var ClockTypes = new ClockType[] { 
                ClockType.AnalogRound1, 
                ClockType.AnalogRound2, 
                ClockType.AnalogRound3, 
                ClockType.AnalogRound4, 
                ClockType.AnalogRound5, 
                ClockType.AnalogSquare1, 
                ClockType.Digital1, 
                ClockType.Digital2,
                ClockType.DigitalWide
            };
            Clocks = new List<ClockViewModel>();
            foreach (var TypeOfClock in ClockTypes)
            {
                var ClockSetting = OriginalClock.ClockSetting;
                ClockSetting.Type = TypeOfClock;
                var Clock = new ClockViewModel(ClockSetting);
                Clocks.Add(Clock);
            }
        }
        public List<ClockViewModel> Clocks { get; private set; }
    }
}
