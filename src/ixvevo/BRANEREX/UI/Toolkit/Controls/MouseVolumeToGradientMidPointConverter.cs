/*
 * Divides a volume by 105 to get a fraction, so 52.5 gives 0.5 and full volume 100 gives about
 * 0.952, never reaching 1. Converting back returns null.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    [ValueConversion(typeof(double), typeof(double))]
    public class MouseVolumeToGradientMidPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double newVolume = (double)value / 105.0;
            return newVolume;
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
