/*
 * Turns a DateTime into its short date string for display, as on RangePicker's buttons, while the
 * reverse direction gives back null.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// DateTime to String Converter, converts a DateTime into a more readable format
    /// </summary>
    [ValueConversion(typeof(System.DateTime), typeof(string))]
    public class MakeDatePretty : IValueConverter
    {
        /// <summary>
        /// converts a datetime object into a formatted string
        /// </summary>
        /// <param name="value">DateTime object</param>
        /// <param name="targetType">not used</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The format follows the current thread culture through ToShortDateString, not the
            // culture argument. The value must be a boxed DateTime, since null or any other type
            // throws at the cast.
            return ((DateTime)value).ToShortDateString();
        }

        /// <summary>
        /// Do Not use this function!  Don't make a string pretty and try
        /// to convert it back into DateTime object.  Just keep your DateTime object
        /// safe.  All Bad!
        /// </summary>
        /// <param name="value">DateTime object</param>
        /// <param name="typeTarget">not used</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns></returns>
        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because this returns null, a two-way binding cannot write a date back through this
            // converter.
            return null;
        }
    }
}
