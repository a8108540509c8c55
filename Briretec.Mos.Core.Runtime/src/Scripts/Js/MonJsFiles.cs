/*
 * Lets scripts test, read, write and delete files and read a file's last write time through
 * System.IO.File. There is one File call per method and no state between calls.
 */
using System;
using System.IO;
using System.Linq;
using Briretec.Mos.Core.Scripts.Runtime;
using Briretec.Mos.Core.Scripts.Runtime.Js;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
	/// <summary>
	/// Used for limited file access from JS.
	/// </summary>
	/// <seealso cref="Briretec.Mos.Core.Scripts.Runtime.Js.MonJsDependingObject" />
	[MonJsLicensedMember("scripts", "ODBC-IO-Process")]
    public sealed class MonJsFiles : MonJsDependingObject
    {
        public MonJsFiles(IMonRuntimeObject target) : base(target)
        {
        }

        public bool Exists(string filePath)
        {
            return File.Exists(filePath);
        }

        public void Delete(string filePath)
        {
            File.Delete(filePath);
        }

        public string ReadText(string filePath)
        {
            return File.ReadAllText(filePath);
        }

        public string[] ReadLines(string filePath)
        {
            return File.ReadAllLines(filePath);
        }

        /// <summary>
        /// Overwrites any existing file and creates it if absent.
        /// </summary>
        public void WriteText(string filePath, string text)
        {
            File.WriteAllText(filePath, text);
        }

        public void WriteLines(string filePath, Array lines)
        {
            // Each element is written as its ToString() text, one per line. The Select is lazy, so
            // the conversion runs while WriteAllLines writes. A null array stays null and is
            // passed on to WriteAllLines as is.
            var asStr = lines?.Cast<object>().Select(x => x.ToString());
            File.WriteAllLines(filePath, asStr);
        }

        public DateTime GetLastWriteTime(string filePath)
        {
            // File.GetLastWriteTime returns local time with Kind Local, which the next line
            // converts.
            var ret = File.GetLastWriteTime(filePath);
            // The instant is converted to UTC and labelled Utc, so the numbers and the Kind agree.
            ret = DateTime.SpecifyKind(ret.ToUniversalTime(), DateTimeKind.Utc);
            return ret;
        }
	}
}
