/*
 * Two-value switch telling a clock whether its background is enabled.
 */
namespace DalveVo.TileWorldClockHelper
{
    public enum ClockBackgroundType
    {
        Enabled,
        Disabled
    }
}
