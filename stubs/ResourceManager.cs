/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * localized strings read from the localization dictionaries of the registered IResourceLoader.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace Atheros.Toolkit
{
    /// <summary>
    /// Loads the localization dictionaries of the application's current culture.
    /// </summary>
    public interface IResourceLoader
    {
        ResourceDictionary GetLocalizationResource(string id, string referenceAssemblyName);
    }

    /// <summary>
    /// Reads localized strings through the registered <see cref="IResourceLoader"/>.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// The key is "Id/Name", with or without a leading '/': the string Name of the localization
        /// dictionary Id of the assembly named Id. With args, the string is their format.
        /// </summary>
        public static string GetLocalizationString(string key, params object[] args)
        {
            string[] parts = key.TrimStart('/').Split('/');
            ResourceDictionary dictionary = ServiceLocator.GetInstance<IResourceLoader>().GetLocalizationResource(parts[0], parts[0]);
            string value = (string)dictionary[parts[1]];
            return args.Length == 0 ? value : string.Format(CultureInfo.CurrentCulture, value, args);
        }
    }

    /// <summary>
    /// XAML markup for a localized string: {Localize Id/Name}.
    /// </summary>
    public sealed class LocalizeExtension : MarkupExtension
    {
        private readonly string _key;

        public LocalizeExtension(string key)
        {
            _key = key;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ResourceManager.GetLocalizationString(_key);
        }
    }
}
