/*
 * Declares the constants and data carriers used by the SmartCenter helper. The constants cover
 * folder and file names for themes, messages and requests, the strings used to register touch
 * window messages, two layout bounds, and the resource and dictionary keys under which themed
 * colours and brushes are published. Touch, theme, layout, message and request data each have a
 * class that holds the values plus a Valid flag and compares by value. Each also has an EventArgs
 * wrapper that carries one such object to handlers. Theme, message and request also have a
 * serializable form made only of public string fields.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Controls;
namespace SmartCenter
{
    #region Constants

    /// <summary>
    /// A relative folder path and a fixed name, kept as constants so that every path built from
    /// them uses the same text.
    /// </summary>
    internal class ApplicationInfo
    {
        public const string directory = @"MellaDor\TouchSmart\SmartCenter 2.0";
        public const string chromeless = @"chromeless";
    }

    internal class TouchInfo
    {
        /// <summary>
        /// RegisterWindowMessage returns a message id for a string that is the same in every
        /// process registering that string, or zero if it fails. SetLastError lets
        /// Marshal.GetLastWin32Error report why a call failed.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern uint RegisterWindowMessage(string lpString);

        /// <summary>
        /// Each string must match exactly the one the other process registers; any difference gives
        /// a different message id, and the messages would not be recognised.
        /// </summary>
        public const string registerwindowmessage_wm_mousemove = @"98c4179f-2fef-11dc-a000-001a6b408264";
        public const string registerwindowmessage_wm_lbuttondown = @"98c417a0-2fef-11dc-a000-001a6b408264";
        public const string registerwindowmessage_wm_lbuttonup = @"98c417a1-2fef-11dc-a000-001a6b408264";
    }

    internal class ThemeInfo
    {
        /// <summary>
        /// These three parts join into a theme file name placed inside the Themes subfolder.
        /// </summary>
        public const string subdirectory = @"Themes";
        public const string filename = @"Theme";
        public const string extension = @".xml";

        /// <summary>
        /// A full assembly display name in the standard form: name, version, culture, public key
        /// token and processor architecture.
        /// </summary>
        public const string fonts = @"LUZHP,Version=2.0.0.0,Culture=neutral,PublicKeyToken=5b744bac3e20de8f,processorArchitecture=MSIL";

    }

    internal class LayoutInfo
    {
        /// <summary>
        /// Two ordered bounds, with 0.18 below 0.68295, so a value between them is covered by
        /// neither name.
        /// </summary>
        public const double maximumsmall = 0.18;
        public const double minimumlarge = 0.68295;
    }

    /// <summary>
    /// String keys into WPF resource dictionaries. Each key's text is its constant's name with its
    /// original capitals. String keys compare case-sensitively, so the exact spelling must be used
    /// in code and in XAML. The window in this document writes its own touch keys (Multitouch,
    /// MultitouchVisibility) rather than the three defined here.
    /// </summary>
    internal class ResourcesInfo
    {
        public const string touchvisibility = @"TouchVisibility";
        public const string touchpoint1 = @"TouchPoint1";
        public const string touchpoint2 = @"TouchPoint2";
    
        /// <summary>
        /// These four key names match the four colour properties of Theme and ThemeClass.
        /// </summary>
        public const string primaryforegroundcolor = @"PrimaryForegroundColor";
        public const string primarybackgroundcolor = @"PrimaryBackgroundColor";
        public const string secondaryforegroundcolor = @"SecondaryForegroundColor";
        public const string secondarybackgroundcolor = @"SecondaryBackgroundColor";

        /// <summary>
        /// One visibility key for each layout size, plus two mode keys.
        /// </summary>
        public const string layoutvisibilitysmall = @"LayoutVisibilitySmall";
        public const string layoutvisibilitymedium = @"LayoutVisibilityMedium";
        public const string layoutvisibilitylarge = @"LayoutVisibilityLarge";
        public const string idlemode = @"IdleMode";
        public const string minimummode = @"MinimumMode";

        /// <summary>
        /// Each key is ColorBase followed by the same eight characters as its constant's suffix,
        /// written in capitals.
        /// </summary>
        public const string colorbase00000000 = @"ColorBase00000000";
        public const string colorbase33000000 = @"ColorBase33000000";
        public const string colorbaseFF000000 = @"ColorBaseFF000000";
        public const string colorbaseFF111111 = @"ColorBaseFF111111";
        public const string colorbaseFF222222 = @"ColorBaseFF222222";
        public const string colorbaseFF333333 = @"ColorBaseFF333333";
        public const string colorbaseFF454545 = @"ColorBaseFF454545";
        public const string colorbaseFF545454 = @"ColorBaseFF545454";
        public const string colorbaseFF999999 = @"ColorBaseFF999999";
        public const string colorbaseFFFFFFFF = @"ColorBaseFFFFFFFF";
        public const string colorbase66FFFFFF = @"ColorBase66FFFFFF";
        public const string colorbase44FFFFFF = @"ColorBase44FFFFFF";
        public const string colorbase33FFFFFF = @"ColorBase33FFFFFF";
        public const string colorbase26FFFFFF = @"ColorBase26FFFFFF";
        public const string colorbase16FFFFFF = @"ColorBase16FFFFFF";
        public const string colorbase00FFFFFF = @"ColorBase00FFFFFF";
        public const string colorbase260051A9 = @"ColorBase260051A9";
        public const string colorbaseFF0051A9 = @"ColorBaseFF0051A9";
        public const string colorbaseFF002446 = @"ColorBaseFF002446";
        public const string colorbaseFF004190 = @"ColorBaseFF004190";
        public const string colorbaseFF004AAF = @"ColorBaseFF004AAF";
        public const string colorbaseFF0072FF = @"ColorBaseFF0072FF";
        public const string colorbaseFF032753 = @"ColorBaseFF032753";
        public const string colorbaseFF0E2B4E = @"ColorBaseFF0E2B4E";
        public const string colorbaseFF1A549B = @"ColorBaseFF1A549B";
        public const string colorbaseFF3A444E = @"ColorBaseFF3A444E";
        public const string colorbaseFF3A88D7 = @"ColorBaseFF3A88D7";
        public const string colorbaseFF9DC9F7 = @"ColorBaseFF9DC9F7";
        public const string colorbaseFFC0D3E5 = @"ColorBaseFFC0D3E5";
        public const string colorbaseFFE3ECF7 = @"ColorBaseFFE3ECF7";
        public const string colorbaseFFBFDEFF = @"ColorBaseFFBFDEFF";
        public const string colorbaseFF0049AD = @"ColorBaseFF0049AD";
        public const string colorbaseFF041C36 = @"ColorBaseFF041C36";
        public const string colorbaseFF071A2F = @"ColorBaseFF071A2F";
        public const string colorbaseFF204873 = @"ColorBaseFF204873";
    }

    internal class DictionaryInfo
    {
        /// <summary>
        /// Key of the merged theme dictionary, kept separate from the individual entry keys below.
        /// </summary>
        public const string themedictionarymerged = @"ThemeDictionaryMerged";

        /// <summary>
        /// Colour keys, each ending in Color. Several come in pairs marked Start/End or 1/2.
        /// </summary>
        public const string noirtransparent = @"NoirTransparent";
        public const string noirbuttonmouseovergradientstartcolor = @"NoirButtonMouseOverGradientStartColor";
        public const string noirprogressfillcolor2 = @"NoirProgressFillColor2";
        public const string noirprogressfillcolor1 = @"NoirProgressFillColor1";
        public const string noirbuttonmouseovergradientendcolor = @"NoirButtonMouseOverGradientEndColor";
        public const string noirbuttonfocusstartcolor = @"NoirButtonFocusStartColor";
        public const string noirradiomousedowngradientstartcolor = @"NoirRadioMouseDownGradientStartColor";
        public const string noirinsertionhintbackgroundcolor = @"NoirInsertionHintBackgroundColor";
        public const string noirradiomousedowngradientendcolor = @"NoirRadioMouseDownGradientEndColor";
        public const string noirinsertionhintstrokecolor = @"NoirInsertionHintStrokeColor";
        public const string noirbuttonfocusendcolor = @"NoirButtonFocusEndColor";
        public const string noirhalocolor = @"NoirHaloColor";
        public const string noircontrolcheckboxstrokecolor = @"NoirControlCheckboxStrokeColor";
        public const string noircontrolcheckboxfillendcolor = @"NoirControlCheckboxFillEndColor";
        public const string noirtooltipforegroundcolor = @"NoirToolTipForegroundColor";
        public const string noircontrolcheckboxfillstartcolor = @"NoirControlCheckboxFillStartColor";
        public const string noirmediaplatestatuscolor = @"NoirMediaPlateStatusColor";
        public const string noirbuttonmousedowngradientstartcolor = @"NoirButtonMouseDownGradientStartColor";
        public const string noirbuttonmousedowngradientendcolor = @"NoirButtonMouseDownGradientEndColor";
        public const string noirvolumecontrolbuttonborderfillcolor = @"NoirVolumeControlButtonBorderFillColor";
        public const string noirlistboxselectedstrokestartcolor = @"NoirListBoxSelectedStrokeStartColor";
        public const string noirlistboxselectedstrokeendcolor = @"NoirListBoxSelectedStrokeEndColor";
        public const string noirlistboxselectedbackgroundstartcolor = @"NoirListBoxSelectedBackgroundStartColor";
        public const string noirlistboxselectedbackgroundendcolor = @"NoirListBoxSelectedBackgroundEndColor";

        /// <summary>
        /// Brush, gradient and focus-visual keys. Many share a stem with the colour pairs above;
        /// for example, NoirButtonMouseOverGradient sits beside
        /// NoirButtonMouseOverGradientStartColor and NoirButtonMouseOverGradientEndColor.
        /// </summary>
        public const string noirhalobrush = @"NoirHaloBrush";
        public const string noirmediaplatestatusbrush = @"NoirMediaPlateStatusBrush";
        public const string noirtooltipforegroundbrush = @"NoirToolTipForegroundBrush";
        public const string noircontrolcheckboxstrokebrush = @"NoirControlCheckboxStrokeBrush";
        public const string noirinsertionhintstrokebrush = @"NoirInsertionHintStrokeBrush";
        public const string noirinsertionhintbackgroundbrush = @"NoirInsertionHintBackgroundBrush";
        public const string noirvolumecontrolbuttonborderfillbrush = @"NoirVolumeControlButtonBorderFillBrush";
        public const string noirbuttonfocusbrush = @"NoirButtonFocusBrush";
        public const string noirprogressfillbrush = @"NoirProgressFillBrush";
        public const string noircontrolcheckboxfillbrush = @"NoirControlCheckboxFillBrush";
        public const string noirbuttonmouseovergradient = @"NoirButtonMouseOverGradient";
        public const string noirbuttonmousedowngradient = @"NoirButtonMouseDownGradient";
        public const string noirlistboxselectedstrokegradient = @"NoirListBoxSelectedStrokeGradient";
        public const string noirlistboxselectedbackgroundgradient = @"NoirListBoxSelectedBackgroundGradient";
        public const string noirradiomousedowngradient = @"NoirRadioMouseDownGradient";
        public const string noirbuttonfocusvisual = @"NoirButtonFocusVisual";

        /// <summary>
        /// Two clock colour keys, not part of the Noir set.
        /// </summary>
        public const string clockmainbackgroundcolor = @"ClockMainBackgroundColor";
        public const string clockstrokebackgroundcolor = @"ClockStrokeBackgroundColor";

    }

    internal class MessageInfo
    {
        /// <summary>
        /// Messages and requests each get their own subfolder, and both use the same .xml extension
        /// as themes.
        /// </summary>
        public const string subdirectory = @"Messages";
        public const string extension = @".xml";
    }

    internal class RequestInfo
    {
        public const string subdirectory = @"Requests";
        public const string extension = @".xml";
    }

    #endregion

    #region Touch

    /// <summary>
    /// One touch sample. A new instance is not Valid, has state Up and has both points at (0,0);
    /// only the unpacking constructor of TouchEventArgs sets Valid to true.
    /// </summary>
    public class TouchClass
    {
        private bool _valid;
        private TouchState _state;
        private Point _firstpoint;
        private Point _secondpoint;

        public TouchClass()
        {
            _state = TouchState.Up;
            _firstpoint = new Point();
            _secondpoint = new Point();
        }

        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        public TouchState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public Point FirstPoint
        {
            get
            {
                return _firstpoint;
            }
            set
            {
                _firstpoint = value;
            }
        }

        public Point SecondPoint
        {
            get
            {
                return _secondpoint;
            }
            set
            {
                _secondpoint = value;
            }
        }

        public override int GetHashCode()
        {
            // XOR of the four member hashes. Equals compares the same four members, so equal
            // instances always hash alike. Swapping the two points also gives the same hash.
            return Valid.GetHashCode() ^ State.GetHashCode() ^ FirstPoint.GetHashCode() ^ SecondPoint.GetHashCode();
        }

        public override Boolean Equals(Object obj)
        {
            // Comparing GetType means an instance of a derived class never equals a base instance,
            // even when all members match.
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }

            TouchClass x = (TouchClass)obj;
            return ((Valid == x.Valid) && (State == x.State) && (FirstPoint == x.FirstPoint) && (SecondPoint == x.SecondPoint));
        }
    }

    public class TouchEventArgs : EventArgs
    {
        private TouchClass _touch;

        public TouchEventArgs()
        {
            _touch = new TouchClass();
        }

        /// <summary>
        /// Each IntPtr packs one point: the low 16 bits hold X and the high 16 bits hold Y, both
        /// signed. Shifting left 16 and then right 16 sign-extends the low word, and the arithmetic
        /// right shift by 16 gives the sign-extended high word. Example: 0x0003FFFE gives X = -2
        /// and Y = 3. Casting an IntPtr whose value doesn't fit in 32 bits to int throws
        /// OverflowException.
        /// </summary>
        public TouchEventArgs(TouchState msgtouch, IntPtr wparampoint, IntPtr lparampoint)
        {
            _touch = new TouchClass();
            _touch.State = msgtouch;
            _touch.FirstPoint = new Point((int)wparampoint << 16 >> 16, (int)wparampoint >> 16);
            _touch.SecondPoint = new Point((int)lparampoint << 16 >> 16, (int)lparampoint >> 16);
            _touch.Valid = true;
        }

        public TouchClass Touch
        {
            get
            {
                return _touch;
            }
            set
            {
                _touch = value;
            }
        }
    }

    #endregion

    #region Themes

    /// <summary>
    /// The theme as four colour strings, serializable, before they are turned into Color values.
    /// </summary>
    [Serializable]
    public class Theme
    {
        public String PrimaryForegroundColor;
        public String PrimaryBackgroundColor;
        public String SecondaryForegroundColor;
        public String SecondaryBackgroundColor;
    }

    /// <summary>
    /// Colours of a theme plus a Valid flag that starts false. All four colours start with every
    /// channel at zero: the constructor sets the two primary colours, and the two secondary ones
    /// get the struct default.
    /// </summary>
    public class ThemeClass
    {
        private bool _valid;
        private Color _primaryforegroundcolor;
        private Color _primarybackgroundcolor;
        private Color _secondaryforegroundcolor;
        private Color _secondarybackgroundcolor;

        public ThemeClass()
        {
            _primaryforegroundcolor = new Color();
            _primarybackgroundcolor = new Color();
        }

        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        public Color PrimaryForegroundColor
        {
            get
            {
                return _primaryforegroundcolor;
            }
            set
            {
                _primaryforegroundcolor = value;
            }
        }

        public Color PrimaryBackgroundColor
        {
            get
            {
                return _primarybackgroundcolor;
            }
            set
            {
                _primarybackgroundcolor = value;
            }
        }

        public Color SecondaryForegroundColor
        {
            get
            {
                return _secondaryforegroundcolor;
            }
            set
            {
                _secondaryforegroundcolor = value;
            }
        }

        public Color SecondaryBackgroundColor
        {
            get
            {
                return _secondarybackgroundcolor;
            }
            set
            {
                _secondarybackgroundcolor = value;
            }
        }

        public override int GetHashCode()
        {
            // XOR of the five member hashes, matching the members that Equals compares.
            return Valid.GetHashCode() ^ PrimaryForegroundColor.GetHashCode() ^ PrimaryBackgroundColor.GetHashCode() ^ SecondaryForegroundColor.GetHashCode() ^ SecondaryBackgroundColor.GetHashCode();
        }

        public override Boolean Equals(Object obj)
        {
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }

            ThemeClass x = (ThemeClass)obj;
            // Color's == operator compares colour values, so two separately built colours with the
            // same channels are equal.
            return ((Valid == x.Valid) && (PrimaryForegroundColor == x.PrimaryForegroundColor) && (PrimaryBackgroundColor == x.PrimaryBackgroundColor) && (SecondaryForegroundColor == x.SecondaryForegroundColor) && (SecondaryBackgroundColor == x.SecondaryBackgroundColor));
        }
    }

    /// <summary>
    /// Carries a new ThemeClass that is not Valid until the sender fills it in.
    /// </summary>
    public class ThemeChangedArgs : EventArgs
    {
        private ThemeClass _theme;

        public ThemeChangedArgs()
        {
            _theme = new ThemeClass();
        }

        public ThemeClass Theme
        {
            get
            {
                return _theme;
            }
            set
            {
                _theme = value;
            }
        }
    }

    #endregion

    #region Layouts

    /// <summary>
    /// Layout state plus a Valid flag. A new instance is Idle and not Valid.
    /// </summary>
    public class LayoutClass
    {
        private bool _valid;
        private LayoutState _state;

        public LayoutClass()
        {
            _state = LayoutState.Idle;
        }

        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        public LayoutState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        public override int GetHashCode()
        {
            return Valid.GetHashCode() ^ State.GetHashCode();
        }

        public override Boolean Equals(Object obj)
        {
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }

            LayoutClass x = (LayoutClass)obj;
            return ((Valid == x.Valid) && (State == x.State));
        }
    }

    /// <summary>
    /// Type of the argument the window receives from the LayoutChanged event. It starts with a
    /// fresh, not Valid LayoutClass.
    /// </summary>
    public class LayoutChangedArgs : EventArgs
    {
        private LayoutClass _layout;

        public LayoutChangedArgs()
        {
            _layout = new LayoutClass();
        }

        public LayoutClass Layout
        {
            get
            {
                return _layout;
            }
            set
            {
                _layout = value;
            }
        }
    }

    #endregion

    #region Messages

    /// <summary>
    /// Message fields kept as raw strings; Expiration is not parsed here.
    /// </summary>
    [Serializable]
    public class Message
    {
        public String Expiration;
        public String Icon;
        public String Title;
        public String Text;
    }

    #endregion

    /// <summary>
    /// Every string starts out empty instead of null. GetHashCode calls GetHashCode on each string,
    /// so setting any of them to null makes it throw NullReferenceException. Valid starts false.
    /// </summary>
    public class MessageClass
    {
        private bool _valid;
        private String _expiration;
        private String _icon;
        private String _title;
        private String _text;

        public MessageClass()
        {
            _valid = false;
            _expiration = String.Empty;
            _icon = String.Empty;
            _title = String.Empty;
            _text = String.Empty;
        }

        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        public String Expiration
        {
            get
            {
                return _expiration;
            }
            set
            {
                _expiration = value;
            }
        }

        public String Icon
        {
            get
            {
                return _icon;
            }
            set
            {
                _icon = value;
            }
        }

        public String Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        public String Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        public override int GetHashCode()
        {
            return Valid.GetHashCode() ^ Expiration.GetHashCode() ^ Icon.GetHashCode() ^ Title.GetHashCode() ^ Text.GetHashCode();
        }

        public override Boolean Equals(Object obj)
        {
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }

            MessageClass x = (MessageClass)obj;
            // String == compares text ordinally and case-sensitively, so two messages differing
            // only in letter case are not equal.
            return ((Valid == x.Valid) && (Expiration == x.Expiration) && (Icon == x.Icon) && (Title == x.Title) && (Text == x.Text));
        }
    }

    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// The constructor replaces this null at once, so a new instance always holds a
        /// MessageClass.
        /// </summary>
        private MessageClass _message = null;

        public MessageEventArgs()
        {
            _message = new MessageClass();
        }

        public MessageClass Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }
    }

    #region Requests

    /// <summary>
    /// Serializable request carrying a single Action string.
    /// </summary>
    [Serializable]
    public class Request
    {
        public String Action;
    }

    /// <summary>
    /// Action starts empty for the same reason as in MessageClass: GetHashCode calls
    /// Action.GetHashCode, which throws if Action is null.
    /// </summary>
    public class RequestClass
    {
        private bool _valid;
        private String _action;

        public RequestClass()
        {
            _action = String.Empty;
        }

        public bool Valid
        {
            get
            {
                return _valid;
            }
            set
            {
                _valid = value;
            }
        }

        public String Action
        {
            get
            {
                return _action;
            }
            set
            {
                _action = value;
            }
        }

        public override int GetHashCode()
        {
            return Valid.GetHashCode() ^ Action.GetHashCode();
        }

        public override Boolean Equals(Object obj)
        {
            if ((obj == null) || (this.GetType() != obj.GetType()))
            {
                return false;
            }

            RequestClass x = (RequestClass)obj;
            return ((Valid == x.Valid) && (Action == x.Action));
        }
    }

    public class RequestEventArgs : EventArgs
    {
        private RequestClass _request = null;

        public RequestEventArgs()
        {
            _request = new RequestClass();
        }

        public RequestClass Request
        {
            get
            {
                return _request;
            }
            set
            {
                _request = value;
            }
        }
    }

    #endregion
}
