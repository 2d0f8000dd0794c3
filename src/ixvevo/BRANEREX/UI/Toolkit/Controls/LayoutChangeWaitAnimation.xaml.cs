/*
 * Fading loading indicator that plays a numbered sequence of image resources over a fixed backing
 * image. Show resets the frame counters, fades the control in and hooks WPF's per-frame
 * CompositionTarget.Rendering event. Hide fades the control out and unhooks the same handler. Each
 * rendering callback may advance the frame and set CurrentImageUri, whose change notification
 * drives the bound Image in the markup. Toggling the AutoShow dependency property through a
 * binding calls Show or Hide.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Interaction logic for LayoutChangeWaitAnimation.xaml
    /// </summary>
    public partial class LayoutChangeWaitAnimation : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// DependencyProperty for AutoShow
        /// </summary>
        public static readonly DependencyProperty AutoShowProperty = DependencyProperty.Register("AutoShow", typeof(bool), typeof(LayoutChangeWaitAnimation), new FrameworkPropertyMetadata(false, OnAutoShowChanged));

        #region constants

        /// <summary>
        /// Highest frame number; playback turns downward once the displayed frame reaches it.
        /// </summary>
        private const int TOTAL_IMAGES = 215;

        #endregion

        #region fields

        private int _currentImage;

        /// <summary>
        /// Number of extra rendering callbacks each image is held for; with 2, a new image appears
        /// every third callback.
        /// </summary>
        private int _renderSpeed = 2;

        private int _currentRenderSpeedStep;

        private bool _countingUp;

        /// <summary>
        /// Set once the frame number passes 25, so the lower bound of 25 reverses playback only
        /// after the opening run from frame 1.
        /// </summary>
        private bool _firstPassMade;

        /// <summary>
        /// Kept in a field so Show and Hide add and remove one and the same delegate instance.
        /// </summary>
        private readonly EventHandler CompositionTarget_RenderingHandler;

        private Uri _backingImageUri;

        private Uri _currentImageUri;

        #endregion

        #region properties
        public Uri BackingImageUri
        {
            get
            {
                return _backingImageUri;
            }

            set
            {
                // Uri's != operator compares by value, so assigning an equal Uri raises no
                // notification.
                if (_backingImageUri != value)
                {
                    _backingImageUri = value;
                    NotifyPropertyChanged("BackingImageUri");
                }
            }
        }

        public Uri CurrentImageUri
        {
            get
            {
                return _currentImageUri;
            }

            set
            {
                if (_currentImageUri != value)
                {
                    _currentImageUri = value;
                    NotifyPropertyChanged("CurrentImageUri");
                }
            }
        }

        public int RenderSpeed
        {
            get
            {
                return _renderSpeed;
            }

            set
            {
                if (_renderSpeed != value)
                {
                    _renderSpeed = value;
                    NotifyPropertyChanged("RenderSpeed");
                }
            }
        }

        /// <summary>
        /// AutoShow
        /// </summary>
        public bool AutoShow
        {
            get
            {
                return (bool)GetValue(AutoShowProperty);
            }

            set
            {
                SetValue(AutoShowProperty, value);
            }
        }

        /// <summary>
        /// When the AutoShow property is changed.
        /// </summary>
        /// <param name="d">The framework element representing the LayoutChangeWaitAnimation.</param>
        /// <param name="e">Dependency property changed event arguments.</param>
        private static void OnAutoShowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LayoutChangeWaitAnimation uc = d as LayoutChangeWaitAnimation;
            if (uc.AutoShow)
            {
                uc.Show();
            }
            else
            {
                uc.Hide();
            }
        }

        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the LayoutChangeWaitAnimation class.
        /// </summary>
        public LayoutChangeWaitAnimation()
        {
            // Starts fully transparent, so nothing shows until Show fades it in.
            this.Opacity = 0;
            this.CompositionTarget_RenderingHandler = new EventHandler(this.CompositionTarget_Rendering);
            this.InitializeComponent();
            this.BackingImageUri = new Uri("pack://application:,,/Resources/Images/LoadWait/_BG.png", UriKind.RelativeOrAbsolute);
        }

        #endregion

        #region methods
        public void Show()
        {
            // Resetting here makes every Show restart at frame 1, counting up, and repeat the
            // opening run.
            this._currentImage = 1;
            this._currentRenderSpeedStep = 0;
            this._firstPassMade = false;
            this._countingUp = true;
            DoubleAnimation da = new DoubleAnimation(1, new Duration(TimeSpan.FromMilliseconds(150)));
            this.BeginAnimation(OpacityProperty, da);
            CompositionTarget.Rendering += this.CompositionTarget_RenderingHandler;
        }

        public void Hide()
        {
            DoubleAnimation da = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(90)));
            this.BeginAnimation(OpacityProperty, da);
            // Unhooking stops frame changes, so the last image stays in CurrentImageUri while the
            // fade-out runs.
            CompositionTarget.Rendering -= this.CompositionTarget_RenderingHandler;
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // The step counter throttles loading: with RenderSpeed 2 it goes 0 (load), 1, 2, then
            // back to 0, so each image lasts RenderSpeed + 1 callbacks.
            if (this._currentRenderSpeedStep == 0)
            {
                // Frame numbers are zero-padded to three digits before being appended to the
                // resource name, so 7 becomes 007 and 42 becomes 042.
                string imageToLoad = _currentImage.ToString();

                if (_currentImage < 10)
                {
                    imageToLoad = "00" + _currentImage.ToString();
                }
                else if (_currentImage < 100)
                {
                    imageToLoad = "0" + _currentImage.ToString();
                }

                CurrentImageUri = new Uri("pack://application:,,/Resources/Images/LoadWait/waiting_animation20" + imageToLoad + ".png", UriKind.RelativeOrAbsolute);

                // Frames move by two and bounce: from 1, the run shows odd frames up to 215, then
                // back down to 25, then up again. At 215 the direction turns down, and at 25, once
                // the first pass is made, it turns up. Frames below 25 therefore appear only in
                // the opening run after each Show.
                if (_currentImage >= TOTAL_IMAGES)
                {
                    _countingUp = false;
                }
                else if (_currentImage <= 25 && _firstPassMade)
                {
                    _countingUp = true;
                }

                if (_countingUp)
                {
                    _currentImage++;
                    _currentImage++;
                }
                else
                {
                    _currentImage--;
                    _currentImage--;
                }

                if (!_firstPassMade && _currentImage > 25)
                {
                    _firstPassMade = true;
                }

                _currentRenderSpeedStep++;
            }
            else
            {
                if (_currentRenderSpeedStep >= _renderSpeed)
                {
                    _currentRenderSpeedStep = 0;
                }
                else
                {
                    _currentRenderSpeedStep++;
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string property)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
