/*
 * Maps a nullable bool to Visibility: true gives Visible and false gives Collapsed. A parameter
 * string that parses as "true" (in any case) reverses this. A missing or unparsable parameter
 * means no reversal.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace DalveVo.TileWorldClockHelper
{
	public class BoolToVisibilityConverter : IValueConverter   
	{
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var input = value as bool?;
            bool reverse;
            if (!bool.TryParse(parameter as string, out reverse))
            {
                reverse = false;
            }

            // Null input matches neither side, so it collapses whatever the parameter. For
            // example, false with parameter "true" gives Visible.
            if ((input == true && !reverse) || (input == false && reverse))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always throws, so a two-way binding cannot write through this
            // converter.
            throw new NotSupportedException();
        }
	}
}
