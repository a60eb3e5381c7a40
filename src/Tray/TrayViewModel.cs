/*
 * Backs the tray icon's view: it listens to the tray data provider's merged activity and
 * indication collections and its balloon-tip event, turning them into bindable ActivityState,
 * IndicationState, IndicationsTip and BalloonTip properties. While a view window is attached it
 * watches navigation requests and shows the main window for the root content request, restoring
 * and saving that window's placement through Settings. When the view closes, the application shuts
 * down at once if no close tasks are registered; otherwise every pending task runs with a
 * completion callback and shutdown follows the last completion.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;

using Atheros.Toolkit;
using Atheros.Toolkit.Controls;
using Atheros.Toolkit.Navigability;
using Atheros.Toolkit.UI;
using Wcct.Infrastructure;
using Wcct.Services;


namespace Wcct.Tray
{
    public class TrayViewModel : ObservableWindowModel, IAppClosable, IClosable
    {
        private readonly ITrayDataProvider _trayDataProvider;
        private TrayActivityState _activityState;
        private TrayIndicationState _indicationState;
        private BalloonTip _balloonTip;
        /// <summary>
        /// The main window is shown through this expression on root navigation and closed through
        /// it before shutdown; InitialMainWindow and ClosingMainWindow are the callbacks handed to
        /// it.
        /// </summary>
        private WindowExpression _explorerExpression = WindowExpression.Build<MainWindow>(
            InitialMainWindow, ClosingMainWindow);

        public TrayViewModel()
        {
            // Startup the tray data provider
            var trayDataProvider = (ITrayDataProvider)ServiceLocator.GetInstance<ITrayDataService>();
            // The cast requires the registered ITrayDataService to also implement
            // ITrayDataProvider, as TrayDataProvider does, or the constructor throws
            // InvalidCastException.
            trayDataProvider.Activities.CollectionChanged += this.OnTrayActivitiesCollectionChanged;
            trayDataProvider.Indications.CollectionChanged += this.OnTrayIndicationsCollectionChanged;
            trayDataProvider.BalloonTipChanged += this.OnTrayDataProviderBalloonTipChanged;
            _trayDataProvider = trayDataProvider;
        }

        #region Activity

        /// <summary>
        /// To build the tray activity state.
        /// </summary>
        public TrayActivityState ActivityState
        {
            get
            {
                return _activityState;
            }
            private set
            {
                // Notifies only on an actual change, so repeated collection events with the same
                // outcome raise nothing.
                if (_activityState != value)
                {
                    _activityState = value;
                    RaisePropertyChanged("ActivityState");
                }
            }
        }
         
        /// <summary>
        /// A collection whose first item is itself null also reads as Idle, since only
        /// FirstOrDefault is checked.
        /// </summary>
        private void OnTrayActivitiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any item in the merged activity collection means Active, and an empty collection
            // means Idle.
            ActivityState = ((ISpecializedObservableCollection<object>)sender)
                    .FirstOrDefault() == null ? TrayActivityState.Idle : TrayActivityState.Active;
        }

        #endregion

        #region Indications

        public TrayIndicationState IndicationState
        {
            get
            {
                return _indicationState;
            }
            private set
            {
                if (_indicationState != value)
                {
                    _indicationState = value;
                    RaisePropertyChanged("IndicationState");
                }
            }
        }

        private void OnTrayIndicationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Every change recounts the whole merged collection rather than applying the change's
            // delta.
            var indications = (ICollection<Indication>)sender;
            TrayIndicationState newState = TrayIndicationState.None;
            int numberOfInfo = 0;
            int numberOfWarning = 0;
            int numberOfError = 0;
            foreach (var indication in indications)
            {
                // Categories other than Info, Warning and Error are not counted.
                switch (indication.Category)
                {
                    case IndicationCategory.Info:
                        numberOfInfo++;
                        break;

                    case IndicationCategory.Warning:
                        numberOfWarning++;
                        break;

                    case IndicationCategory.Error:
                        numberOfError++;
                        break;
                }
            }

            // The most severe category present wins: 1 error with 3 warnings gives Error, 2 infos
            // alone give Informed, and an empty collection gives None.
            if (numberOfError > 0)
            {
                newState = TrayIndicationState.Error;
            }
            else if (numberOfWarning > 0)
            {
                newState = TrayIndicationState.Warned;
            }
            else if (numberOfInfo > 0)
            {
                newState = TrayIndicationState.Informed;
            }
            IndicationState = newState;
            // Raised on every change, even when IndicationState stays the same, because the tip
            // text depends on the items themselves.
            RaisePropertyChanged("IndicationsTip");
            Logging.Info(@"TrayViewMode.OnTrayIndicationsCollectionChanged -> Update IndicationState to '{0}'", newState);
        }

        public string IndicationsTip
        {
            get
            {
                return IndicationsTipFormatter.Format(this.Indications);
            }
        }

        public ISpecializedObservableCollection<Indication> Indications
        {
            get
            {
                return _trayDataProvider.Indications;
            }
        }

        #endregion

        #region BalloonTip

        public BalloonTip BalloonTip
        {
            get
            {
                return _balloonTip;
            }
            private set
            {
                // Reference comparison: a new tip object with the same values still notifies,
                // while the same instance passed again does not.
                if (!object.ReferenceEquals(_balloonTip, value))
                {
                    _balloonTip = value;
                    RaisePropertyChanged("BalloonTip");
                }
            }
        }

        private void OnTrayDataProviderBalloonTipChanged(object sender, BalloonTipChangedEventArgs e)
        {
            BalloonTip = e.Tip;
        }

        #endregion

        #region ExplorerView Visible

        /// <summary>
        /// Applies saved bounds only when some were saved, but always applies the saved window
        /// state, which defaults to Normal.
        /// </summary>
        private static void InitialMainWindow(Window window)
        {
            // Provide the previous MainWindow settings if provided
            Rect? userMainWindowBounds = Settings.UserMainWindowBounds;
            if (userMainWindowBounds.HasValue)
            {
                window.Left = userMainWindowBounds.Value.X;
                window.Top = userMainWindowBounds.Value.Y;
                window.Width = userMainWindowBounds.Value.Width;
                window.Height = userMainWindowBounds.Value.Height;
            }
            window.WindowState = Settings.UserMainWindowState;
        }

        /// <summary>
        /// Uses ActualWidth and ActualHeight, the rendered size, rather than the requested Width
        /// and Height.
        /// </summary>
        private static void ClosingMainWindow(Window window)
        {
            // Record the MainWindows state/size/bounds by user preference
            var bounds = new Rect
            {
                X = window.Left,
                Y = window.Top,
                Width = window.ActualWidth,
                Height = window.ActualHeight
            };

            Rect workArea = SystemParameters.WorkArea;
            // Saves only when the window overlaps the primary work area: with a 1920 by 1040 work
            // area, bounds starting at X 3000 are dropped and neither bounds nor state are stored.
            if (workArea.IntersectsWith(bounds))
            {
                Logging.Info("TrayViewModel -> ClosingMainWindow MainWindowsBounds = {0}", bounds);
                Settings.UserMainWindowBounds = bounds;
                Settings.UserMainWindowState = window.WindowState;
            }
            else
            {
                Logging.Info("TrayViewModel -> ClosingMainWindow Ignored the invalid MainWindowsBounds = {0}", bounds);
            }
        }

        private void EnableAutoResolveNavigationUri()
        {
            var navigationService = ServiceLocator.GetInstance<INavigationService>();
            // Subscribes on each attach; OnViewChanged pairs it with the removal below when the
            // view goes away.
            navigationService.Navigating += OnRequestNavigating;
        }

        private void DisableAutoResolveNavigationUri()
        {
            var navigationService = ServiceLocator.GetInstance<INavigationService>();
            navigationService.Navigating -= OnRequestNavigating;
        }

        private void OnRequestNavigating(object sender, NavigationEventArgs e)
        {
            var request = e.Context != null ? e.Context.Request : string.Empty;
            if( NavigationContextExtensions.AreNavigationRequestEqual(request, "RootContent") )
            {
                // Any request matching "RootContent" shows the main window through the shared
                // expression.
                _explorerExpression.ExecuteAndShow();
            }
        }

        // Called when the view window of this model changes.
        protected override void OnViewChanged(Window newView, Window oldView)
        {
            base.OnViewChanged(newView, oldView);
            if (newView != null)
            {
                EnableAutoResolveNavigationUri();
            }
            else
            {
                DisableAutoResolveNavigationUri();
            }
        }

        protected override void OnViewClosed(object sender, EventArgs e)
        {
            this.View = null;        // Must be released the UI resources.
            // Closable means no close task is pending or still running.
            if (IsApplicationClosable)
            {
                CloseApplication();
            }
            else
            {
                PerformCloseTasks();
            }
        }

        #endregion

        #region Application Closable Check

        public bool IsApplicationClosable
        {
            get
            {
                return _closeTasks.Count == 0 && _workingCloseTasks.Count == 0;
            }
        }

        /// <summary>
        /// Null is rejected; the same delegate may be added more than once and will then run once
        /// per entry.
        /// </summary>
        public void AddClosableTask(Action<Action> closeAction)
        {
            if (closeAction == null)
            {
                throw new ArgumentNullException("closeAction");
            }
            _closeTasks.Add(closeAction);
        }

        public bool RemoveClosableTask(Action<Action> closeAction)
        {
            // Removes only the first matching entry and only from the pending list; a task already
            // running cannot be withdrawn.
            return _closeTasks.Remove(closeAction);
        }

        private readonly List<Action<Action>> _closeTasks = new List<Action<Action>>();
        private readonly List<Action<Action>> _workingCloseTasks = new List<Action<Action>>();

        private void PerformCloseTasks()
        {
            // Tasks run in the order added; each moves to the working list before it is invoked,
            // so IsApplicationClosable stays false while it runs. If the last task calls its
            // callback synchronously, shutdown happens inside this loop.
            while (_closeTasks.Count > 0)
            {
                var task = _closeTasks[0];
                _closeTasks.RemoveAt(0);
                _workingCloseTasks.Add(task);
                // The callback captures this task, so completion removes exactly this delegate
                // from the working list.
                task(() => { OnCloseTaskCompleted(task); });
            }
        }

        private void OnCloseTaskCompleted(Action<Action> task)
        {
            // With three running tasks, the first two completions find work left and only the
            // third closes the application.
            _workingCloseTasks.Remove(task);

            // Some close tasks are completed, 
            // but we still need to check until all close are complete.
            if (IsApplicationClosable)
            {
                CloseApplication();
            }
        }

        private void CloseApplication()
        {
            // Closes the main window first, then ends the process; App's explicit shutdown mode
            // makes this call the one that exits.
            _explorerExpression.Close();
            Application.Current.Shutdown();
        }

        #endregion
    }
    

    public static class IndicationsTipFormatter
    {
        /// <summary>
        /// Tip text longer than this many characters is replaced by a count summary.
        /// </summary>
        private const int MAX_CHARACTERS = 127;

        public static string Format(ISpecializedObservableCollection<Indication> indications)
        {
            if (indications == null)
            {
                throw new ArgumentNullException("indications");
            }

            StringBuilder builder = new StringBuilder();
            int count = 0;
            int alertCount = 0;
            var source = indications.OrderBy(i => i.Title);
            foreach (var i in source)
            {
                // Entries are taken in title order; once the text passes MAX_CHARACTERS the
                // builder is dropped and later items are only counted.
                if (builder != null)
                {
                    // Entries are separated by a blank line; each shows its content, then its
                    // title on the next line when both exist.
                    if (count > 0)
                    {
                        builder.AppendLine();
                        builder.AppendLine();
                    }
                    if (i.Content != null)
                    {
                        builder.Append(i.Content);
                    }
                    if (i.Title != null)
                    {
                        if (i.Content != null)
                        {
                            builder.AppendLine();
                        }
                        builder.Append(i.Title);
                    }
                    if (builder.Length > MAX_CHARACTERS)
                    {
                        // Makes the tip exceed the maximum characters
                        builder = null;
                    }
                }
                ++count;
                // alertCount counts Warning items only; Error and Info items add to count alone.
                if (i.Category == IndicationCategory.Warning)
                {
                    ++alertCount;
                }
            }

            if (builder != null)
            {
                // An empty text, from no indications or only items with neither content nor title,
                // gives the localized nil tip.
                return builder.Length > 0 ? builder.ToString() : ResourceManager.GetLocalizationString("/Wcct/TrayIndicationNilTip");
            }
            // Example: 5 indications, 2 of them warnings, with text over 127 characters pass 2 and
            // 5 to the localized format.
            return ResourceManager.GetLocalizationString("Wcct/TrayIndicationTipFormat", alertCount, count);
        }
    }

}
