/*
 * Watches one window for the SmartCenter helper. Once the window has its handle, the three
 * registered touch window messages are turned into TouchEvent with the state each stands for.
 * The requested ResourceEvents choose the rest: Layout compares the window's width with the
 * primary screen's, publishes the layout visibility resources and raises LayoutChanged when the
 * layout state changes; Theme publishes the four colours of the theme file, when there is one;
 * Dictionary merges the ColorBase colours, each spelled by its own key, into the window's
 * resources.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml.Serialization;

namespace SmartCenter
{
    /// <summary>
    /// One state per registered touch message: button down, mouse move and button up.
    /// </summary>
    public enum TouchState
    {
        Down,
        Move,
        Up
    }

    /// <summary>
    /// Idle until the first size is seen, then one state per layout size.
    /// </summary>
    public enum LayoutState
    {
        Idle,
        Small,
        Medium,
        Large
    }

    public class SmartCenter
    {
        [Flags]
        public enum ResourceEvents
        {
            Theme = 1,
            Layout = 2,
            Dictionary = 4
        }

        public event EventHandler<TouchEventArgs> TouchEvent;
        public event EventHandler<LayoutChangedArgs> LayoutChanged;

        private Window _window;
        private uint _messagedown;
        private uint _messagemove;
        private uint _messageup;
        private LayoutState _layout = LayoutState.Idle;

        public SmartCenter(Window window, ResourceEvents events)
        {
            _window = window;
            _window.SourceInitialized += Window_SourceInitialized;
            if ((events & ResourceEvents.Theme) == ResourceEvents.Theme)
            {
                LoadTheme();
            }
            if ((events & ResourceEvents.Dictionary) == ResourceEvents.Dictionary)
            {
                LoadDictionary();
            }
            if ((events & ResourceEvents.Layout) == ResourceEvents.Layout)
            {
                _window.SizeChanged += Window_SizeChanged;
            }
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _messagedown = TouchInfo.RegisterWindowMessage(TouchInfo.registerwindowmessage_wm_lbuttondown);
            _messagemove = TouchInfo.RegisterWindowMessage(TouchInfo.registerwindowmessage_wm_mousemove);
            _messageup = TouchInfo.RegisterWindowMessage(TouchInfo.registerwindowmessage_wm_lbuttonup);
            HwndSource.FromHwnd(new WindowInteropHelper(_window).Handle).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A failed registration gives zero, which must not match any message.
            uint message = (uint)msg;
            if (message != 0 && TouchEvent != null)
            {
                if (message == _messagedown)
                {
                    TouchEvent(this, new TouchEventArgs(TouchState.Down, wParam, lParam));
                }
                else if (message == _messagemove)
                {
                    TouchEvent(this, new TouchEventArgs(TouchState.Move, wParam, lParam));
                }
                else if (message == _messageup)
                {
                    TouchEvent(this, new TouchEventArgs(TouchState.Up, wParam, lParam));
                }
            }
            return IntPtr.Zero;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double ratio = e.NewSize.Width / SystemParameters.PrimaryScreenWidth;
            LayoutState state = LayoutState.Medium;
            if (ratio <= LayoutInfo.maximumsmall)
            {
                state = LayoutState.Small;
            }
            else if (ratio >= LayoutInfo.minimumlarge)
            {
                state = LayoutState.Large;
            }
            _window.Resources[ResourcesInfo.layoutvisibilitysmall] = (state == LayoutState.Small) ? Visibility.Visible : Visibility.Collapsed;
            _window.Resources[ResourcesInfo.layoutvisibilitymedium] = (state == LayoutState.Medium) ? Visibility.Visible : Visibility.Collapsed;
            _window.Resources[ResourcesInfo.layoutvisibilitylarge] = (state == LayoutState.Large) ? Visibility.Visible : Visibility.Collapsed;
            if (state != _layout)
            {
                _layout = state;
                LayoutChangedArgs args = new LayoutChangedArgs();
                args.Layout.State = state;
                args.Layout.Valid = true;
                if (LayoutChanged != null)
                {
                    LayoutChanged(this, args);
                }
            }
        }

        private void LoadTheme()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ApplicationInfo.directory, ThemeInfo.subdirectory, ThemeInfo.filename + ThemeInfo.extension);
            if (File.Exists(file))
            {
                Theme theme;
                using (FileStream stream = File.OpenRead(file))
                {
                    theme = (Theme)new XmlSerializer(typeof(Theme)).Deserialize(stream);
                }
                _window.Resources[ResourcesInfo.primaryforegroundcolor] = (Color)ColorConverter.ConvertFromString(theme.PrimaryForegroundColor);
                _window.Resources[ResourcesInfo.primarybackgroundcolor] = (Color)ColorConverter.ConvertFromString(theme.PrimaryBackgroundColor);
                _window.Resources[ResourcesInfo.secondaryforegroundcolor] = (Color)ColorConverter.ConvertFromString(theme.SecondaryForegroundColor);
                _window.Resources[ResourcesInfo.secondarybackgroundcolor] = (Color)ColorConverter.ConvertFromString(theme.SecondaryBackgroundColor);
            }
        }

        private void LoadDictionary()
        {
            ResourceDictionary colors = new ResourceDictionary();
            foreach (FieldInfo field in typeof(ResourcesInfo).GetFields())
            {
                string key = (string)field.GetValue(null);
                if (key.StartsWith("ColorBase"))
                {
                    colors[key] = (Color)ColorConverter.ConvertFromString("#" + key.Substring("ColorBase".Length));
                }
            }
            _window.Resources.MergedDictionaries.Add(colors);
        }
    }
}
