/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * the notification-area icon for WPF (over the Windows Forms NotifyIcon) and the window that
 * lives there.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Atheros.Toolkit.Controls
{
    /// <summary>
    /// Numbered as the Windows Forms ToolTipIcon.
    /// </summary>
    public enum ToolTipIcon
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }

    /// <summary>
    /// Shows Icon (a resource uri) in the notification area with Text as its tooltip. A right
    /// click opens the ContextMenu; a left click shows the enabled window the icon stands in.
    /// </summary>
    public class NotifyIcon : FrameworkElement
    {
        /// <summary>
        /// The Windows Forms tooltip takes at most 63 characters.
        /// </summary>
        private const int MAX_TEXT_LENGTH = 63;

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            "Icon", typeof(Uri), typeof(NotifyIcon), new PropertyMetadata(null, OnIconChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(NotifyIcon), new PropertyMetadata(string.Empty, OnTextChanged));

        private readonly System.Windows.Forms.NotifyIcon _icon = new System.Windows.Forms.NotifyIcon();

        public NotifyIcon()
        {
            _icon.MouseUp += OnIconMouseUp;
            _icon.MouseDoubleClick += OnIconMouseDoubleClick;
            Dispatcher.ShutdownStarted += (s, e) => _icon.Dispose();
        }

        public event MouseButtonEventHandler MouseDoubleClick;

        public Uri Icon
        {
            get { return (Uri)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, ToolTipIcon tipIcon)
        {
            _icon.ShowBalloonTip(timeout, tipTitle, tipText, (System.Windows.Forms.ToolTipIcon)tipIcon);
        }

        private void OnIconMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                Window window = Window.GetWindow(this);
                if (window != null && window.IsEnabled)
                {
                    window.Show();
                    window.Activate();
                }
            }
        }

        private void OnIconMouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseButtonEventHandler handler = MouseDoubleClick;
            if (handler != null)
            {
                handler(this, new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left));
            }
        }

        private static void OnIconChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NotifyIcon notifyIcon = (NotifyIcon)sender;
            using (Stream stream = Application.GetResourceStream((Uri)e.NewValue).Stream)
            {
                notifyIcon._icon.Icon = new System.Drawing.Icon(stream);
            }
            notifyIcon._icon.Visible = true;
        }

        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            string text = (string)e.NewValue ?? string.Empty;
            ((NotifyIcon)sender)._icon.Text = text.Length > MAX_TEXT_LENGTH ? text.Substring(0, MAX_TEXT_LENGTH) : text;
        }
    }

    /// <summary>
    /// A borderless window kept out of the taskbar: its NotifyIcon shows it, and it hides again
    /// when it loses focus.
    /// </summary>
    public class TrayableWindow : Window
    {
        public TrayableWindow()
        {
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Topmost = true;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            Hide();
        }
    }
}
