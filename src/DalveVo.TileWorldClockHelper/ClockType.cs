/*
 * Lists the clock styles as an enum of analog and digital variants.
 */
namespace DalveVo.TileWorldClockHelper
{
    public enum ClockType
    {
        /// <summary>
        /// Values are implicit: AnalogRound1 is 0, each next member one higher, so reordering
        /// renumbers them.
        /// </summary>
        AnalogRound1,
        AnalogRound2,
        AnalogRound3,
        AnalogRound4,
        AnalogRound5,
        AnalogSquare1,
        Digital1,
        Digital2,
        NewClock,
        DigitalWide 
    }
}
