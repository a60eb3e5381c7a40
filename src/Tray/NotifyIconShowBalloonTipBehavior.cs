/*
 * Attached property that turns assigning a BalloonTip to a NotifyIcon into a one-shot display. A
 * non-null value is shown at once and the property is then cleared.
 */
using System.Windows;
using Atheros.Toolkit.Controls;
using Wcct.Services;

namespace Wcct.Tray
{
    public static class NotifyIconShowBalloonTipBehavior
    {
        public static readonly DependencyProperty BalloonTipProperty
            = DependencyProperty.RegisterAttached("BalloonTip", typeof(BalloonTip), typeof(NotifyIconShowBalloonTipBehavior),
                new PropertyMetadata(null, OnBalloonTipChanged));

        public static BalloonTip GetBalloonTip(DependencyObject obj)
        {
            return (BalloonTip)obj.GetValue(BalloonTipProperty);
        }

        public static void SetBalloonTip(DependencyObject obj, BalloonTip value)
        {
            obj.SetValue(BalloonTipProperty, value);
        }

        private static void OnBalloonTipChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            NotifyIcon notifyIcon = sender as NotifyIcon;
            if (notifyIcon != null)
            {
                BalloonTip balloonTip = e.NewValue as BalloonTip;
                if (balloonTip != null)
                {
                    // The cast maps Icon to ToolTipIcon by numeric value, so the two enums must
                    // share numbering.
                    notifyIcon.ShowBalloonTip(balloonTip.Timeout, balloonTip.Title, balloonTip.Text, (ToolTipIcon)balloonTip.Icon);
                    // Clearing re-enters this callback with a null NewValue, which does nothing,
                    // and lets the same instance be set again to raise another change.
                    notifyIcon.ClearValue(NotifyIconShowBalloonTipBehavior.BalloonTipProperty);
                }
            }
        }
    }
}
