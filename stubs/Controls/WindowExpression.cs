/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * a recipe for one window that is open at most once at a time.
 */
using System;
using System.Windows;

namespace Atheros.Toolkit.Controls
{
    public sealed class WindowExpression
    {
        private readonly Func<Window> _create;
        private readonly Action<Window> _initialize;
        private readonly Action<Window> _closing;
        private Window _window;

        private WindowExpression(Func<Window> create, Action<Window> initialize, Action<Window> closing)
        {
            _create = create;
            _initialize = initialize;
            _closing = closing;
        }

        /// <summary>
        /// initialize runs on each new window before it shows, closing as it closes.
        /// </summary>
        public static WindowExpression Build<TWindow>(Action<Window> initialize, Action<Window> closing)
            where TWindow : Window, new()
        {
            return new WindowExpression(() => new TWindow(), initialize, closing);
        }

        /// <summary>
        /// Each new window gets a new model as its DataContext.
        /// </summary>
        public static WindowExpression Build<TWindow, TModel>()
            where TWindow : Window, new()
            where TModel : new()
        {
            return new WindowExpression(() => new TWindow { DataContext = new TModel() }, null, null);
        }

        /// <summary>
        /// Shows the window, creating it when none is open; an open one is restored and brought to
        /// the front.
        /// </summary>
        public void ExecuteAndShow()
        {
            if (_window == null)
            {
                Window window = _create();
                if (_initialize != null)
                {
                    _initialize(window);
                }
                if (_closing != null)
                {
                    window.Closing += (s, e) => _closing(window);
                }
                window.Closed += (s, e) => _window = null;
                _window = window;
            }
            else if (_window.WindowState == WindowState.Minimized)
            {
                _window.WindowState = WindowState.Normal;
            }

            _window.Show();
            _window.Activate();
        }

        public void Close()
        {
            if (_window != null)
            {
                _window.Close();
            }
        }
    }
}
