using System;
using System.Diagnostics;

using Wcct.Infrastructure;

namespace Wcct.Services
{
    public class TrayDataProvider : ITrayDataService, ITrayDataProvider
    {
        private readonly MergedSpecializedObservableCollection<object> _activities = new MergedSpecializedObservableCollection<object>();
        private readonly MergedSpecializedObservableCollection<Indication> _indications = new MergedSpecializedObservableCollection<Indication>();

        #region Property & Collection

        public ISpecializedObservableCollection<object> Activities
        {
            get
            {
                return _activities;
            }
        }

        public void AddActivityCollection(ISpecializedObservableCollection<object> activities)
        {
            _activities.AddMergedCollection(activities);
        }

        public bool RemoveActivityCollection(ISpecializedObservableCollection<object> activities)
        {
            return _activities.RemoveMergedCollection(activities);
        }

        public void AddActivity(object activity)
        {
            _activities.Add(activity);
        }

        public bool RemoveActivity(object activity)
        {
            return _activities.Remove(activity);
        }

        public ISpecializedObservableCollection<Indication> Indications
        {
            get
            {
                return _indications;
            }
        }

        public void AddIndicationCollection(
            ISpecializedObservableCollection<Indication> indications)
        {
            _indications.AddMergedCollection(indications);
        }

        public bool RemoveIndicationCollection(
            ISpecializedObservableCollection<Indication> indications)
        {
            return _indications.RemoveMergedCollection(indications);
        }

        public void AddIndication(Indication indication)
        {
            _indications.Add(indication);
            if (indication != null)
            {
                Logging.Info(@"TrayDataProvider.AddIndication -> New '{0}' indication '{1}' added.",
                            indication.Category, indication.Content);
            }
        }

        public event EventHandler<BalloonTipChangedEventArgs> BalloonTipChanged;

        public bool RemoveIndication(Indication indication)
        {
            bool ret = _indications.Remove(indication);

            if (indication != null)
            {
                Logging.Info(@"TrayDataProvider.RemoveIndication -> Old '{0}' indication '{1}' removed.",
                            indication.Category, indication.Content);
            }
            return ret;

        }
        #endregion
        #region  Debug

        public void ShowBalloonTip(int timeout, string tipTitle, string tipText, int tipIcon)
        {
            var handler = this.BalloonTipChanged;
            if (handler != null)
            {
                var balloonTip = new BalloonTip
                {
                    Timeout = timeout,
                    Title = tipTitle,
                    Text = tipText,
                    Icon = tipIcon
                };
                handler(this, new BalloonTipChangedEventArgs(balloonTip));
#if DEBUG
                Debug.WriteLine(@"ShowBalloonTip: Title['{0}'], Content['{1}']", tipTitle, tipText);
#endif
            }
        }

        #endregion

    }
}
