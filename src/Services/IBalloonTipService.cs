/*
 * Plain data for a balloon tip (timeout, title, text and an integer icon), plus event arguments
 * that carry one tip to a listener.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Wcct.Services
{
    public class BalloonTip
    {
        public int Timeout { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public int Icon { get; set; }
    }

    public class BalloonTipChangedEventArgs : EventArgs
    {
        public BalloonTipChangedEventArgs(BalloonTip tip)
        {
            Tip = tip;
        }

        public BalloonTip Tip { get; private set; }
    }
}
