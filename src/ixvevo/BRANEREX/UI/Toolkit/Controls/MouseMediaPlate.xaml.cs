/*
 * Holds display properties for a media plate and drives a volume slider that can be muted. In the
 * template, a button on a 133-pixel canvas has its Canvas.Left bound to Volume. Dragging that
 * button with the left button sets Volume from the pointer's x. _originalVolume remembers the
 * level to restore: muting animates Volume to 0, and unmuting animates back to the remembered
 * level. A drag while muted cancels the mute without that animation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    public partial class MouseMediaPlate : UserControl
    {

        #region Dependency Properties
        public static readonly DependencyProperty TrackNameProperty 
            = DependencyProperty.Register
                ("TrackName", typeof(string), typeof(MouseMediaPlate), 
                    new PropertyMetadata("TrackName"));
        public string TrackName
        {
            get { return (string)GetValue(TrackNameProperty); }
            set { SetValue(TrackNameProperty, value); }
        }

        public static readonly DependencyProperty ArtistNameProperty 
            = DependencyProperty.Register
                ("ArtistName", typeof(string), typeof(MouseMediaPlate),
                    new PropertyMetadata("ArtistName"));
        public string ArtistName
        {
            get { return (string)GetValue(ArtistNameProperty); }
            set { SetValue(ArtistNameProperty, value); }
        }

        public static readonly DependencyProperty ProgressProperty 
            = DependencyProperty.Register
                ("Progress", typeof(double), typeof(MouseMediaPlate),
                    new PropertyMetadata(0.0));
        public double Progress
        {

            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public static readonly DependencyProperty IsPlayingProperty 
            = DependencyProperty.Register
                ("IsPlaying", typeof(bool), typeof(MouseMediaPlate),
                    new PropertyMetadata(true));
        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        /// <summary>
        /// Level from 0 to 100 as set by dragging; default 50.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(MouseMediaPlate), new PropertyMetadata(50.0));
        public double Volume
        {
            get { return (double)GetValue(VolumeProperty); }
            set { SetValue(VolumeProperty, value); }
        }

        public static readonly DependencyProperty VolumeMutedProperty = DependencyProperty.Register("VolumeMuted", typeof(bool), typeof(MouseMediaPlate), new PropertyMetadata(false, OnVolumeMutedChanged));
        public bool VolumeMuted
        {
            get { return (bool)GetValue(VolumeMutedProperty); }
            set { SetValue(VolumeMutedProperty, value); }
        }
        /// <summary>
        /// Animations hold their end value, so after a mute Volume reads 0 while _originalVolume
        /// keeps the level. Both directions take 250 ms.
        /// </summary>
        private static void OnVolumeMutedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MouseMediaPlate master = d as MouseMediaPlate;
            // A null _originalVolume suppresses any animation; the drag handler relies on this to
            // unmute silently.
            if (master != null && master._originalVolume != null)
            {
                if ((bool)e.NewValue)
                {
                    // The level in effect before muting, whether dragged or set in markup or code.
                    master._originalVolume = (double)master.GetAnimationBaseValue(MouseMediaPlate.VolumeProperty);
                    DoubleAnimation tmpAnimation = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(250)));
                    master.BeginAnimation(MouseMediaPlate.VolumeProperty, tmpAnimation);
                }
                else
                {
                    DoubleAnimation tmpAnimation = new DoubleAnimation((double)master._originalVolume, new Duration(TimeSpan.FromMilliseconds(250)));
                    master.BeginAnimation(MouseMediaPlate.VolumeProperty, tmpAnimation);
                }
            }
        }

        public static readonly DependencyProperty VolumeShowingProperty 
            = DependencyProperty.Register
                ("VolumeShowing", typeof(bool), typeof(MouseMediaPlate),
                    new PropertyMetadata(false));
        public bool VolumeShowing
        {
            get { return (bool)GetValue(VolumeShowingProperty); }
            set { SetValue(VolumeShowingProperty, value); }
        }

        #endregion

        #region MemberData

        private double _xLoc;
        /// <summary>
        /// Nullable so that null can act as the signal above. Set to the default Volume in the
        /// constructor, to each dragged value and to the volume in effect when muting.
        /// </summary>
        private double? _originalVolume;

        #endregion

        public MouseMediaPlate()
        {
            InitializeComponent();
            _originalVolume = Volume;
        }

        public void HandleVolumeChangeMouseMove(object sender, MouseEventArgs e)
        {
            if (e.MouseDevice.LeftButton == MouseButtonState.Pressed)
            {
                // MouseMediaPlateUC names this control in the XAML. The held mute animation is
                // removed first, because it would otherwise keep overriding the local value set
                // below.
                MouseMediaPlateUC.BeginAnimation(VolumeProperty, null);
                if (VolumeMuted)
                {
                    // Clearing _originalVolume before unmuting makes the change callback skip its
                    // restore animation, so the pointer's value wins.
                    _originalVolume = null;
                    VolumeMuted = false;
                }
                Canvas track = (sender as Button).Parent as Canvas;
                // 133 is the template's canvas width, so x maps linearly to 0..100: x 66.5 gives
                // 50, and positions off the canvas are clamped below.
                MouseMediaPlateUC.Volume = e.GetPosition(track).X / 133.0 * 100.0;
                if (MouseMediaPlateUC.Volume < 0)
                {
                    MouseMediaPlateUC.Volume = 0;
                }
                else if (MouseMediaPlateUC.Volume > 100)
                {
                    MouseMediaPlateUC.Volume = 100;
                }
                // Stored so that a later mute and unmute return to this level.
                _originalVolume = MouseMediaPlateUC.Volume;
            }
        }

        private void HandleVolumeChangeMouseDown(object sender, MouseButtonEventArgs e)
        {
            _xLoc = e.GetPosition((sender as Button).Parent as UIElement).X;
        }
    }
}
