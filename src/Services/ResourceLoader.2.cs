/*
 * Chooses the culture for the WPF user interface and loads per-culture XAML resource dictionaries.
 * The static constructor creates the single instance and registers it with ServiceKit. Current and
 * HelpFilePath read that instance back through ServiceLocator. The constructor applies a culture
 * name saved in Settings to the current thread; without one, it uses the thread's UI culture.
 * GetLocalizationResource looks for a dictionary in a weak-reference cache and loads one only on a
 * miss. At runtime the dictionary comes from the given assembly, falling back to en-US if the
 * culture file is missing; in design mode the loaded assemblies are searched instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Globalization;

using Atheros.Toolkit;

using Wcct.Generic;
using Wcct.Infrastructure;

namespace Wcct.Services
{
    /// <summary>
    /// Determines the culture used for the user interface in WPF and rebuilds WPF user interface in a specific locale.
    /// </summary>
    public class ResourceLoader : Atheros.Toolkit.IResourceLoader
    {
        /// <summary>
        /// Used when CurrentCulture is null, and as the fallback when a culture-specific resource
        /// or help file is missing.
        /// </summary>
        private const string DEFAULT_CULTURE_NAME = "en-US";
        private const string LOCALIZATION_FOLDER = "Resources/L10N/";
        private const string LOCALIZATION_FILE_TYPE = ".xaml";
        private CultureInfo _cultureInfo;
        /// <summary>
        /// Matched against TwoLetterISOLanguageName in FlowDirection; every other language is laid
        /// out left to right.
        /// </summary>
        static readonly string[] TwoLetterRightToLeftLanguages = new[] { "ar", "he" };

        /// <summary>
        /// C# runs this once, before the first use of any static member, so the first read of
        /// Current or HelpFilePath creates and registers the instance.
        /// </summary>
        static ResourceLoader()
        {
            ResourceLoader loader = new ResourceLoader();
            ServiceKit.Register<Atheros.Toolkit.IResourceLoader>(loader);
        }

        /// <summary>
        /// <para>
        /// Gets the singleton instance of <see cref="ResourceLoader"/> from <see cref="Atheros.Toolkit.ServiceLocator"/>.
        /// </para>
        /// <para>
        /// Instead of using the singleton instance of <see cref="ResourceLoader"/> 
        /// by call the static <code>Current</code> property directly,
        /// use the <see cref="Atheros.Toolkit.ServiceLocator"/> instead so that we can mock the <see cref="ResourceLoader"/> easily.
        /// </para>
        /// </summary>
        public static ResourceLoader Current
        {
            get
            {
                // The cast requires the registered IResourceLoader to be a ResourceLoader; any
                // other implementation makes it throw InvalidCastException.
                return (ResourceLoader)ServiceLocator.GetInstance<IResourceLoader>();
            }
        }

        /// <summary>
        /// Gets the path of the help file.
        /// </summary>
        public static string HelpFilePath
        {
            get
            {
                ResourceLoader loader = (ResourceLoader)ServiceLocator.GetInstance<IResourceLoader>();
                string cultureName = loader.CurrentCulture != null ? loader.CurrentCulture.Name : DEFAULT_CULTURE_NAME;
                string folder = Settings.AppFolder;
                // The setting may hold several file-name patterns separated by '|', each with {0}
                // standing for the culture name.
                string nameFormat = Settings.AppGet("HelpFileNameFormat", "UAPP.{0}.chm");
                string[] formats = nameFormat.Split(new[] { '|' });
                // Empty entries, as from "a||b" or a trailing '|', are skipped.
                var enumerable = formats.Where(s => !string.IsNullOrEmpty(s));

                string path1, path2;

                // Each pattern is tried with the current culture first and then with en-US before
                // the next pattern. With culture "de-DE" and "UAPP.{0}.chm|Help.{0}.chm", the
                // order is UAPP.de-DE.chm, UAPP.en-US.chm, Help.de-DE.chm, Help.en-US.chm, all in
                // AppFolder.
                foreach (var format in enumerable)
                {
                    path1 = string.Format(CultureInfo.InvariantCulture, format, cultureName);
                    path2 = Path.Combine(folder, path1);
                    if (File.Exists(path2))
                    {
                        return path2;
                    }

                    // This is an exact, case-sensitive comparison that only avoids probing the
                    // same en-US file twice.
                    if (cultureName != DEFAULT_CULTURE_NAME)
                    {
                        path1 = string.Format(CultureInfo.InvariantCulture, format, DEFAULT_CULTURE_NAME);
                        path2 = Path.Combine(folder, path1);
                        if (File.Exists(path2))
                        {
                            return path2;
                        }
                    }
                }

                // Null means no candidate file exists for any pattern.
                return null;
            }
        }

        /// <summary>
        /// Keys are "AssemblyName/id", or just id when no assembly is given. Weak references let a
        /// dictionary be collected once no caller holds it.
        /// </summary>
        private readonly Dictionary<string, WeakReference> _l10nResources = new Dictionary<string, WeakReference>();

        /// <summary>
        /// Private constructor.
        /// </summary>
        private ResourceLoader()
        {
            // Read and restore the saved 
            string name = Settings.CultureName;
            // A missing or empty saved name skips straight to the thread's UI culture below.
            if (!string.IsNullOrEmpty(name))
            {
                try
                {
                    // An unknown name makes the CultureInfo constructor throw. That is caught
                    // below and leaves CurrentCulture null, so the fallback applies.
                    this.CurrentCulture = new CultureInfo(name);

                    // Then apply the culture to current thread.
                    Thread.CurrentThread.CurrentCulture.ClearCachedData();
                    // Sets both the formatting culture and the UI culture used for resource
                    // lookup, but only on the calling thread.
                    Thread.CurrentThread.CurrentCulture = this.CurrentCulture;
                    Thread.CurrentThread.CurrentUICulture.ClearCachedData();
                    Thread.CurrentThread.CurrentUICulture = this.CurrentCulture;
                }
                catch (Exception e)
                {
                    Logging.Error("Unable to set the culture: {0}", e);
                }
            }

            // If we haven't applied any cultural setting, then use current UI culture as runtime user interface culture.
            if (this.CurrentCulture == null)
            {
                // In this fallback the thread cultures themselves are left unchanged.
                this.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            }

            // These log the thread's cultures, which can differ from CurrentCulture when no
            // culture was saved.
            Logging.Info("The application's current culture is {0}", Thread.CurrentThread.CurrentCulture);
            Logging.Info("The application's current UI culture is {0}", Thread.CurrentThread.CurrentUICulture);
        }

        /// <summary>
        /// Gets or sets the culture information used in current application.
        /// </summary>
        /// <remarks>
        /// Use this property to markup localized string in the XAML code.
        /// </remarks>
        public CultureInfo CurrentCulture
        {
            get 
            { 
                return _cultureInfo; 
            }
            set 
            { 
                // The setter only stores the value: it neither changes thread cultures nor reloads
                // dictionaries already handed out.
                _cultureInfo = value;
            }
        }

        /// <summary>
        /// Gets the specified localization resource dictionary in target assembly.
        /// </summary>
        /// <param name="id">The resource id.</param>
        /// <param name="referenceAssembly">The assembly which containing the localization resource.</param>
        /// <returns>The localization resource dictionary.</returns>
        public ResourceDictionary GetLocalizationResource(string id, Assembly referenceAssembly)
        {
            // Assembly "Foo" with id "Main" gives key "Foo/Main". The key leaves out the culture,
            // so a dictionary loaded before a culture change is returned for as long as it stays
            // alive.
            string key = referenceAssembly != null ? string.Format("{0}/{1}", referenceAssembly.GetName().Name, id) : id;
            ResourceDictionary resource = TryGetCachedResource(key);
            if (resource == null)
            {
                resource = LoadLocalizationResourceSmartly(id, referenceAssembly);
                // Only the caller keeps the dictionary alive; the cache holds it weakly.
                _l10nResources[key] = new WeakReference(resource);
            }
            return resource;
        }

        /// <summary>
        /// Gets the specified localization resource dictionary in target assembly.
        /// </summary>
        /// <param name="id">The resource id.</param>
        /// <param name="referenceAssemblyName">The assembly name which containing the localization resource.</param>
        /// <returns>The localization resource dictionary.</returns>
        public ResourceDictionary GetLocalizationResource(string id, string referenceAssemblyName)
        {
            // Uses the same key format as the Assembly overload, so both overloads share cache
            // entries for the same simple name.
            string key = referenceAssemblyName != null ? string.Format("{0}/{1}", referenceAssemblyName, id) : id;
            ResourceDictionary resource = TryGetCachedResource(key);
            if (resource == null)
            {
                var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                // Matches the simple name case-insensitively. If no loaded assembly matches,
                // referenceAssembly is null and GetLocalizationResourceUri uses
                // Application.ResourceAssembly.
                Assembly referenceAssembly = loadedAssemblies.FirstOrDefault(a => string.Compare(a.GetName().Name, referenceAssemblyName, StringComparison.OrdinalIgnoreCase) == 0);
                resource = LoadLocalizationResourceSmartly(id, referenceAssembly);
                _l10nResources[key] = new WeakReference(resource);
            }
            return resource;
        }

        private ResourceDictionary TryGetCachedResource(string resourceKey)
        {
            WeakReference reference = null;
            // On a miss or a collected entry, every dead entry is pruned, not only this key.
            if (!_l10nResources.TryGetValue(resourceKey, out reference) || !reference.IsAlive)
            {
                // ToList copies the keys first, because removing from a Dictionary while
                // enumerating it throws.
                var deadRefKeys = _l10nResources.Where(kvp => !kvp.Value.IsAlive).Select(kvp => kvp.Key).ToList();
                foreach (var key in deadRefKeys)
                {
                    _l10nResources.Remove(key);
                }
                return null;
            }
            return (ResourceDictionary)reference.Target;
        }

        /// <summary>
        /// Gets the <see cref="System.Windows.FlowDirection"/> of current UI culture.
        /// </summary>
        public FlowDirection FlowDirection
        {
            get
            {
                // "ar-SA" gives "ar", which is in the list, so the layout is RightToLeft; a null
                // culture gives LeftToRight.
                string cn = this.CurrentCulture != null ? this.CurrentCulture.TwoLetterISOLanguageName : null;
                if (cn != null && Array.Find(TwoLetterRightToLeftLanguages, s => cn == s) != null)
                {
                    return FlowDirection.RightToLeft;
                }
                return FlowDirection.LeftToRight;
            }
        }

        private ResourceDictionary LoadLocalizationResourceSmartly(string id, Assembly referenceAssembly)
        {
            // Only the runtime path uses referenceAssembly; design mode ignores it and searches
            // instead.
            if (!IsInDesignModeStatic)
            {
                return LoadLocalizationResource(id, referenceAssembly);
            }
            else
            {
                return SearchAndLoadLocalizationResource(id);
            }
        }

        /// <summary>
        /// Makes two passes over the loaded assemblies. The first tries those whose full name
        /// contains id; the second tries non-dynamic ones stored under the parent of the
        /// ApplicationData folder. An assembly that fails to load the resource is skipped.
        /// </summary>
        private ResourceDictionary SearchAndLoadLocalizationResource(string id)
        {
            var allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in allAssemblies)
            {
                // A case-sensitive substring test.
                if (assembly.FullName.Contains(id))
                {
                    try
                    {
                        return LoadLocalizationResource(id, assembly);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }

            // The parent of ...\AppData\Roaming is ...\AppData, which also covers the Local
            // folder.
            string applicationDataFolder = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            foreach (var assembly in allAssemblies)
            {
                // IsDynamic is tested first because reading Location on a dynamic assembly throws
                // NotSupportedException.
                if (!assembly.IsDynamic && assembly.Location.StartsWith(applicationDataFolder))
                {
                    try
                    {
                        return LoadLocalizationResource(id, assembly);
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                }
            }
            // Reached only when no assembly in either pass yields the resource.
            throw new InvalidOperationException("Unable to find the specified resource in all assemblies.");
        }

        /// <summary>
        /// Detect whether the application is in design mode right now.
        /// </summary>
        public static bool IsInDesignModeStatic
        {
            get
            {
                DependencyProperty property = DesignerProperties.IsInDesignModeProperty;
                // At runtime the default metadata value of IsInDesignMode is false, and a designer
                // host changes it. Reading it tells the two apart without needing an element
                // instance.
                return (bool)DependencyPropertyDescriptor.FromProperty(property, typeof(FrameworkElement)).Metadata.DefaultValue;
            }
        }

        private ResourceDictionary LoadLocalizationResource(string id, Assembly targetAssembly)
        {
            string cultureName = this.CurrentCulture != null ? this.CurrentCulture.Name : DEFAULT_CULTURE_NAME;

            ResourceDictionary resource = new ResourceDictionary();
            try
            {
                // Setting Source loads the XAML right away, so a missing culture file surfaces
                // here as an IOException.
                resource.Source = GetLocalizationResourceUri(id, cultureName, targetAssembly);
            }
            catch (IOException ex)
            {
                Logging.Warn(ex.ToString());
                // This comparison ignores case. If the failing culture is already en-US, there is
                // nothing to fall back to and the exception is rethrown.
                if (string.Compare(cultureName, DEFAULT_CULTURE_NAME, true) != 0)
                {
                    // Switches CurrentCulture to en-US for every later load and for FlowDirection.
                    // An exception from the second load propagates to the caller.
                    this.CurrentCulture = new CultureInfo(DEFAULT_CULTURE_NAME);
                    resource.Source = GetLocalizationResourceUri(id, DEFAULT_CULTURE_NAME, targetAssembly);
                }
                else
                {
                    throw;
                }
            }

            return resource;
        }

        private static Uri GetLocalizationResourceUri(string id, string cultureName, Assembly targetAssembly)
        {
            // Id "Main" and culture "de-DE" give "Resources/L10N/Main.de-DE.xaml".
            string resourceFileName = LOCALIZATION_FOLDER + id + "." + cultureName + LOCALIZATION_FILE_TYPE;
            Assembly executingAssembly = targetAssembly ?? Application.ResourceAssembly;
            Uri resourceUri = executingAssembly.GetFullPackUri(resourceFileName);
            return resourceUri;
        }

        private string GetWorkingDirectory()
        {
            var curDomain = AppDomain.CurrentDomain;
            var curAssembly = curDomain.GetAssemblies().First(a => !a.IsDynamic && a.Location.EndsWith(".exe"));
            string attribute = Path.GetDirectoryName(curAssembly.Location);
            return attribute;
        }
    }	
}
