/*
 * Carries a tray balloon tip's timeout, title, text and icon number, plus an event-args wrapper
 * that hands one tip to subscribers.
 */
using System;

namespace Wcct.Services
{
    public class BalloonTipChangedEventArgs : EventArgs
    {
        public BalloonTipChangedEventArgs(BalloonTip tip)
        {
            Tip = tip;
        }

        public BalloonTip Tip { get; private set; }
    }

    public class BalloonTip
    {
        public int Timeout { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int Icon { get; set; }
    }
}
