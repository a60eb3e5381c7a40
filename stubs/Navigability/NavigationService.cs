/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * navigation by uri between the views that carry a ViewRegistration attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace Atheros.Toolkit.Navigability
{
    public interface INavigationService
    {
        /// <summary>
        /// Raised first for each navigation, with the uri's first segment as the request.
        /// </summary>
        event EventHandler<NavigationEventArgs> Navigating;

        /// <summary>
        /// Navigates at once on the UI thread; from another thread, posts the navigation to it.
        /// </summary>
        void SendOrPostNavigate(string uri);
    }

    public class NavigationContext
    {
        public NavigationContext(string request)
        {
            Request = request;
        }

        public string Request { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(NavigationContext context)
        {
            Context = context;
        }

        public NavigationContext Context { get; private set; }
    }

    public static class NavigationContextExtensions
    {
        /// <summary>
        /// Requests are equal when they match ignoring case and their leading or trailing '/'.
        /// </summary>
        public static bool AreNavigationRequestEqual(string request, string otherRequest)
        {
            return string.Equals((request ?? string.Empty).Trim('/'), (otherRequest ?? string.Empty).Trim('/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Navigates "/Host/.../View": raises Navigating with the request "Host", then shows a new
    /// view registered as "View" in the content control named "Host" of the first open window
    /// that has one.
    /// </summary>
    public sealed class NavigationService : INavigationService
    {
        private readonly Dictionary<string, Type> _views = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        public NavigationService(IEnumerable<Assembly> viewAssemblies)
        {
            foreach (Type type in viewAssemblies.SelectMany(a => a.GetTypes()))
            {
                ViewRegistrationAttribute registration = GetAttribute<ViewRegistrationAttribute>(type);
                if (registration != null)
                {
                    _views[registration.Name] = type;
                }
            }
        }

        public event EventHandler<NavigationEventArgs> Navigating;

        public void SendOrPostNavigate(string uri)
        {
            if (_dispatcher.CheckAccess())
            {
                Navigate(uri);
            }
            else
            {
                _dispatcher.BeginInvoke(new Action<string>(Navigate), uri);
            }
        }

        /// <summary>
        /// Creates a new view for each registration tagged with the tag, ordered by sort hint;
        /// views without a hint come first.
        /// </summary>
        public IList<object> CreateViews(string tag)
        {
            return _views.Values
                .Where(t => GetAttribute<ViewTagsAttribute>(t) != null && GetAttribute<ViewTagsAttribute>(t).Tags.Contains(tag))
                .OrderBy(t => GetAttribute<ViewSortHintAttribute>(t) != null ? GetAttribute<ViewSortHintAttribute>(t).Hint : string.Empty, StringComparer.Ordinal)
                .Select(Activator.CreateInstance)
                .ToList();
        }

        private void Navigate(string uri)
        {
            string[] segments = uri.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 0)
            {
                return;
            }

            EventHandler<NavigationEventArgs> handler = Navigating;
            if (handler != null)
            {
                handler(this, new NavigationEventArgs(new NavigationContext(segments[0])));
            }

            Type viewType;
            if (_views.TryGetValue(segments[segments.Length - 1], out viewType))
            {
                ContentControl host = Application.Current.Windows.Cast<Window>()
                    .Select(w => w.FindName(segments[0]) as ContentControl)
                    .FirstOrDefault(c => c != null);
                if (host != null)
                {
                    host.Content = Activator.CreateInstance(viewType);
                }
            }
        }

        private static T GetAttribute<T>(Type type) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(type, typeof(T));
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewRegistrationAttribute : Attribute
    {
        public ViewRegistrationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewTagsAttribute : Attribute
    {
        public ViewTagsAttribute(params string[] tags)
        {
            Tags = tags;
        }

        public string[] Tags { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewSortHintAttribute : Attribute
    {
        public ViewSortHintAttribute(string hint)
        {
            Hint = hint;
        }

        public string Hint { get; private set; }
    }

    /// <summary>
    /// XAML markup for the views of one tag, ordered by sort hint: {TaggedViews Tag}.
    /// </summary>
    public sealed class TaggedViewsExtension : MarkupExtension
    {
        private readonly string _tag;

        public TaggedViewsExtension(string tag)
        {
            _tag = tag;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ((NavigationService)ServiceLocator.GetInstance<INavigationService>()).CreateViews(_tag);
        }
    }
}
