/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * the base of a model that drives one window.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Atheros.Toolkit.UI
{
    /// <summary>
    /// A model bound to its View window: it is the view's DataContext, hears it close, and closes
    /// it on Close. Dispose raises Disposing.
    /// </summary>
    public abstract class ObservableWindowModel : INotifyPropertyChanged, IClosable, IDisposable
    {
        private Window _view;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler Disposing;

        public Window View
        {
            get
            {
                return _view;
            }
            set
            {
                if (object.ReferenceEquals(_view, value))
                {
                    return;
                }

                Window oldView = _view;
                if (oldView != null)
                {
                    oldView.Closed -= OnViewClosed;
                }

                _view = value;
                if (value != null)
                {
                    value.DataContext = this;
                    value.Closed += OnViewClosed;
                }
                OnViewChanged(value, oldView);
            }
        }

        /// <summary>
        /// Closing needs a view to close.
        /// </summary>
        public virtual bool CanClose()
        {
            return _view != null;
        }

        public virtual void Close()
        {
            if (_view != null)
            {
                _view.Close();
            }
        }

        public void Dispose()
        {
            EventHandler handler = Disposing;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected virtual void OnViewChanged(Window newView, Window oldView)
        {
        }

        protected virtual void OnViewClosed(object sender, EventArgs e)
        {
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
