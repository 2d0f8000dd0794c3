/*
 * Maps Volume to the slider button's Canvas.Left on the 133-pixel track, shifted so the button's
 * centre marks the level.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Converts the Volume of the MouseMediaPlayer to an Actual Location on Screen
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class MouseVolumeToButtonLocConverter : IValueConverter
    {
        /// <summary>
        /// Converts the volume (0-100) into a actual pixel 
        /// location to display a volume slider
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double newVolume = (double)value / 100.0;
            // 15 is half the 30-pixel button width. Volume 50 gives 66.5 − 15 = 51.5, and 0 to 100
            // spans −15 to 118.
            return (newVolume * 133.0 - 15.0);
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning null leaves the position-to-volume direction to the drag handler in
            // MouseMediaPlate.
            return null;
        }
    }
}
