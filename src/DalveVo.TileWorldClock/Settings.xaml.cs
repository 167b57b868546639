/*
 * Page code-behind that only builds its components.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using DalveVo.TileWorldClockHelper;
using System.Device.Location;
using System.Net.NetworkInformation;
using DalveVo.TimeZoneHelper;
using Microsoft.Phone.Tasks;

namespace DalveVo.TileWorldClock
{
    public partial class Settings : PhoneApplicationPage
    {

        /// <summary>
        /// Initializes a new instance of the Settings class.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
        }

    }
}
