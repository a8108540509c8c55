/*
 * Lets scripts check, create, delete and list directories. Each method passes the script's path
 * straight to System.IO.Directory and keeps no state. The class carries a licensed-member
 * attribute.
 */
using System.IO;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
	/// <summary>
	/// Used to expose directory access.
	/// </summary>
	/// <seealso cref="Briretec.Mos.Core.Scripts.Runtime.Js.MonJsDependingObject" />
	[MonJsLicensedMember("scripts", "ODBC-IO-Process")]
    public sealed class MonJsDirectories : MonJsDependingObject
    {
        public MonJsDirectories(IMonRuntimeObject target) : base(target)
        {
        }

        public bool Exists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        public void Delete(string directoryPath)
        {
            // The true flag deletes recursively, so all files and subdirectories inside go as
            // well.
            Directory.Delete(directoryPath, true);
        }

        public void Create(string directoryPath)
        {
            // Creating a directory that already exists is not an error, and missing parent
            // directories are created too.
            Directory.CreateDirectory(directoryPath);
        }

        public string[] GetDirectories(string directoryPath)
        {
            // Lists only the immediate subdirectories, not a recursive tree; each entry is
            // prefixed with the path as given.
            return Directory.GetDirectories(directoryPath);
        }

        public string[] GetFiles(string directoryPath)
        {
            return Directory.GetFiles(directoryPath);
        }
    }
}
