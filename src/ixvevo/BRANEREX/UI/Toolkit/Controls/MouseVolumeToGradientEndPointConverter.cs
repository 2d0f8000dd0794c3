/*
 * Divides a volume by 100, turning 0..100 into 0..1, so 50 gives 0.5. Converting back returns
 * null.
 */
using System;
using System.Windows.Data;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    [ValueConversion(typeof(double), typeof(double))]
    public class MouseVolumeToGradientEndPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double newVolume = (double)value / 100.0;
            return newVolume;
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
