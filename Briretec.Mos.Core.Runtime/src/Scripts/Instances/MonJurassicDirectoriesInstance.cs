using System.Collections;
using System.IO;
using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Provides JS directory functions.
    /// </summary>
    public sealed class MonJurassicDirectoriesInstance : MonJurassicLicensedInstance
    {
        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="target">The runtime object in which this instance is being accessed from.</param>
        /// <param name="engine">The Jurassic script engine.</param>
        public MonJurassicDirectoriesInstance(IMonRuntimeObject target, ScriptEngine engine) : base(target, engine)
        {
            // Registers this type's JS functions so scripts can call exists, delete, create,
            // getDirectories and getFiles.
            PopulateFields();
            PopulateFunctions();
        }

        /// <summary>
        /// Determines whether the given path refers to an existing directory on disk.
        /// </summary>
        /// <param name="directoryPath">The path to test.</param>
        /// <returns>True if path refers to an existing directory; false if the directory does not exist or an error occurs when trying to determine if the specified file exists. </returns>
        [JSFunction(Name = "exists")]
        public BooleanInstance Exists(string directoryPath)
        {
            // Every directory helper starts the demo timer first, so even a read-only check counts
            // as use of the licensed feature.
            StartDemoIfNotLicensed();
            // Directory.Exists returns false rather than throwing on a null, empty or inaccessible
            // path.
            return (BooleanInstance) MonJurassicUtils.ToJurassic(Engine, Directory.Exists(directoryPath));
        }

        /// <summary>
        /// Deletes directory, and by default all directories, files, and any other objects contained within it.
        /// </summary>
        /// <param name="directoryPath">The path of the directory to delete.</param>
        [JSFunction(Name = "delete")]
        public void Delete(string directoryPath)
        {
            StartDemoIfNotLicensed();
            // Recursive delete: the whole subtree goes without confirmation and cannot be undone.
            Directory.Delete(directoryPath, true);
        }

        /// <summary>
        /// Creates directory specified, and by default all directories.
        /// </summary>
        /// <param name="directoryPath">The directory path to create.</param>
        [JSFunction(Name = "create")]
        public void Create(string directoryPath)
        {
            StartDemoIfNotLicensed();
            // Creates any missing parent folders; no error if the directory already exists.
            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>
        /// Gets the names of the sub-directories in a specified directory.
        /// </summary>
        /// <param name="directoryPath">The directory path to enumerate.</param>
        /// <returns>A javascript array of directory names.</returns>
        [JSFunction(Name = "getDirectories")]
        public ArrayInstance GetDirectories(string directoryPath)
        {
            StartDemoIfNotLicensed();
            // Returns full paths, not bare names, and only the top level; subfolders are not
            // searched.
            return MonJurassicUtils.ToJurassic(Engine, (IEnumerable) Directory.GetDirectories(directoryPath));
        }

        /// <summary>
        /// Gets the names of files in the specified directory.
        /// </summary>
        /// <param name="directoryPath">The directory to search.</param>
        /// <returns>A javascript array containing the names of files in the specified directory.</returns>
        [JSFunction(Name = "getFiles")]
        public ArrayInstance GetFiles(string directoryPath)
        {
            StartDemoIfNotLicensed();
            // Returns full file paths, not bare names, and only the given folder; subfolders are
            // not searched.
            return MonJurassicUtils.ToJurassic(Engine, (IEnumerable) Directory.GetFiles(directoryPath));
        }
    }
}
