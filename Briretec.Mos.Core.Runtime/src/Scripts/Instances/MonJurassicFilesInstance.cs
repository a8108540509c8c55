using System.Collections;
using System.Linq;
using Jurassic;
using Jurassic.Library;

namespace Briretec.Mos.Core.Runtime.Scripts.Instances
{
    /// <summary>
    /// Provides JS file I/O functions.
    /// </summary>
    public sealed class MonJurassicFilesInstance : MonJurassicLicensedInstance
    {
        /// <summary>
        /// Initialize new instance.
        /// </summary>
        /// <param name="target">The runtime object in which this instance is being accessed from.</param>
        /// <param name="engine">The JS script engine.</param>
        public MonJurassicFilesInstance(IMonRuntimeObject target, ScriptEngine engine) : base(target, engine)
        {            
            // Registers this type's JS functions so scripts can call the file helpers.
            PopulateFields();
            PopulateFunctions();
        }

        /// <summary>
        /// Determines whether a file exists
        /// </summary>
        /// <param name="filePath">The absolute path of the file.</param>
        /// <returns>True if the file exists; false otherwise.</returns>
        [JSFunction(Name = "exists")]
        public BooleanInstance Exists(string filePath)
        {
            // Every file helper starts the demo timer first, even a read-only existence check.
            StartDemoIfNotLicensed();
            // File.Exists returns false rather than throwing on a null, empty or inaccessible
            // path.
            return (BooleanInstance) MonJurassicUtils.ToJurassic(Engine, System.IO.File.Exists(filePath));
        }

        /// <summary>
        /// Deletes the file at the specified path.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to delete.</param>
        [JSFunction(Name = "delete")]
        public void Delete(string filePath)
        {
            StartDemoIfNotLicensed();
            // File.Delete does not throw if the file is already gone, but it does throw if the
            // folder is missing.
            System.IO.File.Delete(filePath);
        }

        /// <summary>
        /// Reads the contents to the specified file.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to read.</param>
        /// <returns>The contents of the file as string.</returns>
        [JSFunction(Name = "readText")]
        public string ReadText(string filePath)
        {
            StartDemoIfNotLicensed();
            // Reads the whole file into memory; the encoding is detected, with UTF-8 as the
            // default.
            return System.IO.File.ReadAllText(filePath);
        }

        /// <summary>
        /// Reads the lines to the specified file.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to read lines from.</param>
        /// <returns>All the lines in the file as a <see cref="ArrayInstance"/>.</returns>
        [JSFunction(Name = "readLines")]
        public ArrayInstance ReadLines(string filePath)
        {
            StartDemoIfNotLicensed();
            // Line breaks of \n, \r or \r\n all split lines; the terminators are not included.
            return MonJurassicUtils.ToJurassic(Engine, (IEnumerable) System.IO.File.ReadAllLines(filePath));
        }

        /// <summary>
        /// Writes the text to a file.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to write to.</param>
        /// <param name="text">The text to write to the file.</param>
        [JSFunction(Name = "writeText")]
        public void WriteText(string filePath, string text)
        {
            StartDemoIfNotLicensed();
            // Overwrites any existing file, or creates it; the parent folder must already exist.
            System.IO.File.WriteAllText(filePath, text);
        }

        /// <summary>
        /// Writes lines to a file.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to write to.</param>
        /// <param name="lines">The lines to write to the file.</param>
        [JSFunction(Name = "writeLines")]
        public void WriteLines(string filePath, ArrayInstance lines)
        {
            StartDemoIfNotLicensed();
            object[] lines2 = MonJurassicUtils.FromJurassic(lines);
            // Each element is written in its string form; a null element throws a
            // NullReferenceException.
            System.IO.File.WriteAllLines(filePath, lines2.Select(x => x.ToString().ToString()).ToArray());
        }

        /// <summary>
        /// Gets the date and time the specified file was last written to.
        /// </summary>
        /// <param name="filePath">The absolute path of the file.</param>
        /// <returns>The datetime the file was last written to.</returns>
        [JSFunction(Name = "getLastWriteTime")]
        public DateInstance GetLastWriteTime(string filePath)
        {
            StartDemoIfNotLicensed();
            // Local time; a file that does not exist returns 1601-01-01 in local time rather than
            // throwing.
            var dt = System.IO.File.GetLastWriteTime(filePath);
            return (DateInstance) MonJurassicUtils.ToJurassic(Engine, dt);
        }
    }
}
