/*
 * Provides a media panel whose Volume (0 to 100, default 50) is driven by dragging across a
 * 200-unit-wide canvas and by muting, plus converters that turn the volume into a knob offset and
 * gradient stops. Muting animates Volume to 0 over 250 ms, and unmuting animates it back to
 * _originalVolume, which the constructor, every drag and each mute update. The drag handler clears
 * that field before it cancels a mute, so no restore animation overrides the user's new setting. The
 * converters are one-way: ConvertBack always returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;


namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    #region MediaPlate
    public partial class MediaPlate : UserControl
    {
        #region dependency property definition

        /// <summary>
        /// name of track 
        /// </summary>
        public static readonly DependencyProperty TrackNameProperty =
           DependencyProperty.Register("TrackName", typeof(String), typeof(MediaPlate), new PropertyMetadata("TrackName"));

        /// <summary>
        /// name of artist 
        /// </summary>
        public static readonly DependencyProperty ArtistNameProperty =
           DependencyProperty.Register("ArtistName", typeof(String), typeof(MediaPlate), new PropertyMetadata("ArtistName"));

        /// <summary>
        /// progress of the slider
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
           DependencyProperty.Register("Progress", typeof(Double), typeof(MediaPlate), new PropertyMetadata((Double)0));

        /// <summary>
        /// is playing; determine the state of the play button
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty =
           DependencyProperty.Register("IsPlaying", typeof(Boolean), typeof(MediaPlate), new PropertyMetadata(true));

        /// <summary>
        /// value of volume; default is 50
        /// </summary>
        public static readonly DependencyProperty VolumeProperty =
           DependencyProperty.Register("Volume", typeof(Double), typeof(MediaPlate), new PropertyMetadata(50.00));

        /// <summary>
        /// volune muted or not
        /// </summary>
        public static readonly DependencyProperty VolumeMutedProperty =
            DependencyProperty.Register("VolumeMuted", typeof(bool), typeof(MediaPlate), new PropertyMetadata(false, OnVolumeMutedChanged));

        /// <summary>
        /// volume slider showing or not
        /// </summary>
        public static readonly DependencyProperty VolumeShowingProperty =
           DependencyProperty.Register("VolumeShowing", typeof(bool), typeof(MediaPlate), new PropertyMetadata(false));
        #endregion
        #region dependency value definition for each property

        public string TrackName
        {
            get { return (string)GetValue(TrackNameProperty); }
            set { SetValue(TrackNameProperty, value); }
        }

        public string ArtistName
        {
            get { return (string)GetValue(ArtistNameProperty); }
            set { SetValue(ArtistNameProperty, value); }
        }

        public Double Progress
        {
            get { return (Double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }


        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set {SetValue(IsPlayingProperty,value); }
        }


        public Double Volume
        {
            get { return (Double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }
        #region call backs to implement volume muted
        /// <summary>
        /// Level to restore on unmute; while it is null, OnVolumeMutedChanged does nothing.
        /// </summary>
        private double? _originalVolume = null;

        #region muted
        /// <summary>
        /// Mute and unmute animate rather than set Volume. The animated value, held after the 250
        /// ms end, masks the local value until the drag handler removes the animation. Example:
        /// Volume 60 muted goes to 0, and unmuted returns to 60.
        /// </summary>
        private static void OnVolumeMutedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MediaPlate mp = d as MediaPlate;
            if (mp != null && mp._originalVolume != null)
            {
                if ((Boolean)e.NewValue)
                {
                    // The level in effect before muting, whether dragged or set in markup or code.
                    mp._originalVolume = (double)mp.GetAnimationBaseValue(MediaPlate.VolumeProperty);
                    DoubleAnimation da = new DoubleAnimation(0.0, new Duration(TimeSpan.FromMilliseconds(250)));
                    mp.BeginAnimation(MediaPlate.VolumeProperty, da);
                }
                else
                {
                    DoubleAnimation da = new DoubleAnimation((double)mp._originalVolume, new Duration(TimeSpan.FromMilliseconds(250)));
                    mp.BeginAnimation(MediaPlate.VolumeProperty, da);
                }
            }
        }

        public bool VolumeMuted
        {
            get { return (Boolean)GetValue(VolumeMutedProperty); }
            set { SetValue(VolumeMutedProperty, value); }
        }
        #endregion
        #region showing

        /// <summary>
        /// determine if we want to show the volume slider or not
        /// </summary>
        public bool VolumeShowing
        {
            get { return (Boolean)GetValue(VolumeShowingProperty); }
            set { SetValue(VolumeShowingProperty, value); }
        }

        #endregion
        #endregion
        #endregion

        public MediaPlate()
        {
            InitializeComponent();
            // This normally captures the default 50, since values from a containing page's markup
            // are applied after the constructor runs.
            _originalVolume = Volume; // record old value before mute; when mute set back to 0
        }

        double _xLoc;

        #region handle volume move
        /// <summary>
        /// response for volume move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void HandleVolumeChangeMouseMove(Object sender, MouseEventArgs e)
        {
            // Only drags with the left button held change the volume. Any mute animation is
            // removed first, because an animation's held value would mask the local Volume set
            // below and the knob would not follow.
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                // manipulates the media plate volume property as we move the slider; then all UI should refresh automatically
                this.BeginAnimation(MediaPlate.VolumeProperty, null); // remove any running animation
                // A drag cancels mute. Clearing _originalVolume first turns the VolumeMuted change
                // into a no-op in OnVolumeMutedChanged, so no restore animation starts.
                if (VolumeMuted == true)
                {
                    _originalVolume = null;
                    VolumeMuted = false;
                }
                Canvas c = (((FrameworkElement)sender).Parent as Canvas);
                // X relative to the canvas maps linearly onto 0–100 over its 200 units: X = 50
                // gives 25, X = 250 gives 125 and is clamped to 100 below, and a negative X
                // becomes 0.
                double x = e.GetPosition(c).X;
                Volume = (x / 200) * 100;
                if (Volume < 0.0)
                {
                    Volume = 0.0;
                }
                else if (Volume > 100.0)
                {
                    Volume = 100.0;
                }
                // Every drag position becomes the level that a later unmute returns to.
                _originalVolume = Volume;
            }
        }

        private void HandleVolumeChangeMouseDown(Object sender, MouseButtonEventArgs e)
        {
            _xLoc = e.GetPosition(((FrameworkElement)sender).Parent as UIElement).X;
        }
        #endregion
    }
    #endregion

    #region imageConverters
    #region opacityconverter 

    [ValueConversion(typeof(Double), typeof(Double))]
    public class VolumeToButtonLocConverter : IValueConverter
    {
        /// <summary>
        /// Turns a volume into the knob's horizontal offset on the 200-unit track: 50 gives 0.5 ×
        /// 200 − 36.5 = 63.5, 0 gives −36.5, and 100 gives 163.5.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Double v = (Double)value;

            Double ratio = v / 100;
            return ratio*200 - (37 - 0.5);
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    [ValueConversion(typeof(Double), typeof(Double))]
    public class VolumeToGradientMidPointConverter : IValueConverter
    {
        /// <summary>
        /// Gradient midpoint as a fraction: 50 gives about 0.476 and 100 about 0.952, so the
        /// midpoint stays short of the end stop.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Double)value / 105.0);
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }

    [ValueConversion(typeof(Double), typeof(Double))]
    public class VolumeToGradientEndPointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Gradient end as a 0–1 fraction: 50 gives 0.5, 100 gives 1.0.
            return ((Double)value / 100);
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
    #endregion
    #endregion
}
