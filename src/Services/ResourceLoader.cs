/*
 * Chooses the application's culture and loads per-culture XAML resource dictionaries and help
 * files. A static constructor creates the single instance and registers it with ServiceKit, so
 * callers reach it through ServiceLocator. Its constructor applies the configured culture to the
 * current thread. Dictionaries are found by a key built from the assembly name and id and cached
 * through weak references, so unused ones can be collected. They load from pack URIs of the form
 * Resources/L10N/{id}.{culture}.xaml and fall back to en-US when the culture's file is missing. In
 * the designer, loaded assemblies are searched for the dictionary instead.
 */
using System.Reflection;
using System.Windows;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System;
using System.Threading;
using Wcct.Infrastructure;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Atheros.Toolkit;
using Atheros.Toolkit.Win32;

namespace Wcct.Services
{
    public class ResourceLoader : IResourceLoader
    {
        private const string DEFAULT_CULTURE_NAME = "en-US";
        private const string LOCALIZATION_FOLDER = "Resources/L10N/";
        private const string LOCALIZATION_FILE_TYPE = ".xaml";
        
        /// <summary>
        /// Touching any static member, such as Current or HelpFilePath, runs this constructor
        /// first, so the instance is registered before those members look it up.
        /// </summary>
        static ResourceLoader()
        {
            var resourceLoader = new ResourceLoader();
            ServiceKit.Register<IResourceLoader>(resourceLoader);
        }

        public static ResourceLoader Current
        {
            get { return (ResourceLoader)ServiceLocator.GetInstance<IResourceLoader>(); }
        }

        /// <summary>
        /// The setting may list several formats separated by '|'. Each format is tried first with
        /// the current culture and then with en-US before the next format is tried. For example,
        /// with "UAPP.{0}.chm|Other.{0}.chm" and culture de-DE, the order is UAPP.de-DE.chm,
        /// UAPP.en-US.chm, Other.de-DE.chm, Other.en-US.chm. The result is null if none of them
        /// exists.
        /// </summary>
        public static string HelpFilePath
        {
            get
            {
                var resourceLoader = (ResourceLoader)ServiceLocator.GetInstance<IResourceLoader>();
                
                var cultureName = (resourceLoader.CurrentCulture != null) ? resourceLoader.CurrentCulture.Name : DEFAULT_CULTURE_NAME;
                var folderPath = Settings.AppFolder;
                var helpFileNameFormat = Settings.AppGet<string>("HelpFileNameFormat", "UAPP.{0}.chm");
                
                // e.g. "UAPP.{0}.chm" -> "UAPP.en-US.chm" -> file path
                
                var helpFileNameFormatGroup = helpFileNameFormat.Split('|');
                // Empty segments, such as the one after a trailing '|', are skipped.
                foreach (var fileNameFormat in helpFileNameFormatGroup.Where(
                    s => (!string.IsNullOrEmpty(s)))
                    )
                {
                    var fileName = string.Format(CultureInfo.InvariantCulture, fileNameFormat, cultureName);
                    var candidatePath = Path.Combine(folderPath, fileName);
                    if (File.Exists(candidatePath))
                    {
                        return candidatePath;
                    }
                    
                    // File not found - try to use default culture name
                    if (cultureName != DEFAULT_CULTURE_NAME)
                    {
                        fileName = string.Format(CultureInfo.InvariantCulture, fileNameFormat, DEFAULT_CULTURE_NAME);
                        candidatePath = Path.Combine(folderPath, fileName);
                        if (File.Exists(candidatePath))
                        {
                            return candidatePath;
                        }
                    }
                }
                
                return null;
            }
        }

        /// <summary>
        /// Maps each resource key to a weak reference, so the cache never keeps a dictionary alive.
        /// Dead entries are removed when a lookup misses.
        /// </summary>
        private readonly Dictionary<string, WeakReference> _l10nResources = new Dictionary<string, WeakReference>();

        private ResourceLoader()
        {
            // With no configured culture name, the thread cultures are left unchanged and
            // CurrentCulture falls back to the UI culture below.
            var cultureName = Settings.CultureName;
            if (!string.IsNullOrEmpty(cultureName))
            {
                try
                {
                    // An unknown culture name throws here, is logged, and leaves CurrentCulture
                    // null, so the fallback below applies.
                    CurrentCulture = new CultureInfo(cultureName);

                    Thread.CurrentThread.CurrentCulture.ClearCachedData();
                    Thread.CurrentThread.CurrentCulture = CurrentCulture;

                    Thread.CurrentThread.CurrentUICulture.ClearCachedData();
                    Thread.CurrentThread.CurrentUICulture = CurrentCulture;
                }
                catch (Exception ex)
                {
                    Logging.Error("Unable to set the culture: {0}", ex);
                }
            }

            if (CurrentCulture == null)
            {
                CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            }

            Logging.Info("The application's current culture is {0}", Thread.CurrentThread.CurrentCulture);
            Logging.Info("The application's current UI culture is {0}", Thread.CurrentThread.CurrentUICulture);
        }

        private CultureInfo _cultureInfo;
        /// <summary>
        /// The public setter is also used by LoadLocalizationResource when it falls back to en-US.
        /// After that fallback, later loads, FlowDirection and HelpFilePath all use en-US.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get
            {
                return _cultureInfo;
            }
            
            set
            {
                _cultureInfo = value;
            }
        }

        /// <summary>
        /// The cache key is "AssemblyName/id", or just id when no assembly is given. For example,
        /// assembly Foo with id Strings gives "Foo/Strings". Callers asking for the same key share
        /// the same dictionary object while it stays alive.
        /// </summary>
        public ResourceDictionary GetLocalizationResource(string id, Assembly referenceAssembly)
        {
            var resourceKey = (referenceAssembly != null) 
                ? String.Format("{0}/{1}", referenceAssembly.GetName().Name, id)
                : id;
        
            var resource = TryGetCachedResource(resourceKey);
            if(resource == null) 
            {
                resource = LoadLocalizationResourceSmartly(id, referenceAssembly);
                // Only a weak reference is stored, so the dictionary stays cached just while some
                // caller still holds it.
                _l10nResources[resourceKey] = new WeakReference(resource);
            }
            
            return resource;
        }
        
        /// <summary>
        /// The assembly is matched by name ignoring case. If no loaded assembly matches, the loader
        /// gets null and falls back to the application's resource assembly, while the cache key
        /// still carries the given name.
        /// </summary>
        public ResourceDictionary GetLocalizationResource(string id, string referenceAssemblyName)
        {
            var resourceKey = referenceAssemblyName != null
                ? String.Format("{0}/{1}", referenceAssemblyName, id)
                : id;

            var resource = TryGetCachedResource(resourceKey);
            if (resource == null)
            {
                var runningAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                var referenceAssembly = runningAssemblies.FirstOrDefault(
                    a => String.Compare(a.GetName().Name, referenceAssemblyName, StringComparison.OrdinalIgnoreCase) == 0);
                resource = LoadLocalizationResourceSmartly(id, referenceAssembly);
                _l10nResources[resourceKey] = new WeakReference(resource);
            }
            
            return resource;
        }
        
        /// <summary>
        /// A miss or a dead entry also sweeps every other dead entry from the dictionary. If the
        /// target is collected between the IsAlive check and reading Target, null comes back and
        /// the caller reloads.
        /// </summary>
        private ResourceDictionary TryGetCachedResource(string resourceKey)
        {
            WeakReference wrResource = null;
            if(!_l10nResources.TryGetValue(resourceKey, out wrResource) || !wrResource.IsAlive)
            {
                var keysToBeRemoved = _l10nResources
                    .Where(kvp => !kvp.Value.IsAlive)
                    .Select(kvp => kvp.Key)
                    .ToList();
                
                foreach(var keyToBeRemoved in keysToBeRemoved)
                {
                    _l10nResources.Remove(keyToBeRemoved);
                }
                
                return null;
            }
            
            return (ResourceDictionary)wrResource.Target;
        }

        /// <summary>
        /// Only the two-letter codes in TwoLetterRightToLeftLanguages give RightToLeft. For
        /// example, ar-SA yields "ar", which is in the list; every other culture, and a null
        /// culture, gives LeftToRight.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get
            {
                var languageName = (CurrentCulture != null) ? CurrentCulture.TwoLetterISOLanguageName : null;
                if (languageName != null && Array.Find(TwoLetterRightToLeftLanguages, s => (languageName == s)) != null)
                {
                    return FlowDirection.RightToLeft;
                }

                return FlowDirection.LeftToRight;
            }
        }

        private ResourceDictionary LoadLocalizationResourceSmartly(string id, Assembly referenceAssembly)
        {
            // At run time, loading uses the given assembly, or the application's resource assembly
            // when it is null.
            if (!IsInDesignModeStatic)
            {
                return LoadLocalizationResource(id, referenceAssembly);
            }

            return SearchAndLoadLocalizationResource(id);
        }

        /// <summary>
        /// The first pass tries assemblies whose full name contains the id. The second pass tries
        /// assemblies stored under the parent of the ApplicationData folder. A failed load is
        /// ignored and the next assembly is tried. If nothing loads, an InvalidOperationException
        /// is thrown.
        /// </summary>
        private ResourceDictionary SearchAndLoadLocalizationResource(string id)
        {
            var runningAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            // Look up by assembly name
            foreach (var a in runningAssemblies)
            {
                if (a.FullName.Contains(id))
                {
                    try
                    {
                        return LoadLocalizationResource(id, a);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Look up in APPDATA
            var appDataFolder = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            foreach (var a in runningAssemblies)
            {
                if (!a.IsDynamic && a.Location.StartsWith(appDataFolder))
                {
                    try
                    {
                        return LoadLocalizationResource(id, a);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            throw new InvalidOperationException("Unable to find the specified resource in all assemblies.");
        }

        /// <summary>
        /// Reads the default metadata of IsInDesignModeProperty for FrameworkElement. That default
        /// is true only when a designer has overridden it, which lets design mode be detected
        /// without an element instance.
        /// </summary>
        public static bool IsInDesignModeStatic
        {
            get
            {
                var isInDesignModeProperty = DesignerProperties.IsInDesignModeProperty;
                return (bool)DependencyPropertyDescriptor.FromProperty(isInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;
            }
        }

        /// <summary>
        /// Setting Source loads the dictionary at once. An IOException for a culture other than
        /// en-US (compared ignoring case) switches CurrentCulture to en-US and retries. If the
        /// culture already is en-US, the exception is rethrown, and any failure of the retry or any
        /// non-IO error propagates.
        /// </summary>
        private ResourceDictionary LoadLocalizationResource(string id, Assembly targetAssembly)
        {
            var cultureName = (CurrentCulture != null) ? CurrentCulture.Name : DEFAULT_CULTURE_NAME;

            var result = new ResourceDictionary();
            try
            {
                result.Source = GetLocalizationResourceUri(id, cultureName, targetAssembly);
            }
            catch (IOException ex)
            {
                Logging.Warn(ex.ToString());
                if (String.Compare(cultureName, DEFAULT_CULTURE_NAME, true) != 0)
                {
                    CurrentCulture = new CultureInfo(DEFAULT_CULTURE_NAME);
                    result.Source = GetLocalizationResourceUri(id, DEFAULT_CULTURE_NAME, targetAssembly);
                }
                else
                {
                    throw;
                }
            }

            return result;
        }

        private static Uri GetLocalizationResourceUri(string id, string cultureName, Assembly targetAssembly)
        {
            // For example, id Strings with culture fr-FR gives
            // "Resources/L10N/Strings.fr-FR.xaml", which GetFullPackUri on the chosen assembly
            // turns into the pack URI.
            string relativeUri = String.Format("{0}{1}.{2}{3}", LOCALIZATION_FOLDER, id, cultureName, LOCALIZATION_FILE_TYPE);
            
            var resourceAssembly = targetAssembly ?? Application.ResourceAssembly;
            return resourceAssembly.GetFullPackUri(relativeUri);
        }

        /// <summary>
        /// Returns the folder of the first loaded assembly whose location ends in ".exe". First
        /// throws if no such assembly is loaded.
        /// </summary>
        private string GetWorkingDirectory()
        {
            var exeAssembly = AppDomain.CurrentDomain.GetAssemblies().First(a => !a.IsDynamic && a.Location.EndsWith(@".exe"));
            return Path.GetDirectoryName(exeAssembly.Location);
        }

        /// <summary>
        /// Two-letter ISO codes that FlowDirection treats as right-to-left.
        /// </summary>
        private static readonly string[] TwoLetterRightToLeftLanguages = new[] { "ar", "he" };
    }
}
