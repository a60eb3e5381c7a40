/*
 * Stand-in for the maker's application framework (Atheros.Toolkit), written from Wcct's calls:
 * the catalog of module assemblies whose views join the application's.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Atheros.Toolkit.Modularity
{
    public interface IModuleCatalog
    {
        /// <summary>
        /// Full paths of the module assemblies.
        /// </summary>
        IEnumerable<string> ModuleFiles { get; }
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<string> _moduleFiles = new List<string>();

        public IEnumerable<string> ModuleFiles
        {
            get { return _moduleFiles; }
        }

        /// <summary>
        /// Reads a catalog such as &lt;ModuleCatalog&gt;&lt;Module AssemblyFile="A.dll"/&gt;&lt;/ModuleCatalog&gt;;
        /// a relative file is taken from the catalog's folder. Throws when the file is missing or
        /// is no XML.
        /// </summary>
        public static ModuleCatalog CreateFromXml(string path)
        {
            XDocument document = XDocument.Load(path);
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            ModuleCatalog catalog = new ModuleCatalog();
            foreach (XElement module in document.Root.Elements("Module"))
            {
                catalog._moduleFiles.Add(Path.Combine(folder, (string)module.Attribute("AssemblyFile")));
            }
            return catalog;
        }
    }
}
