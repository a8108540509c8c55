/*
 * Provides static helpers for resolving and trimming paths, copying directory trees, writing files
 * through a temporary copy, cleaning file names, and GZip-compressing strings and streams. All
 * three ThrowOrSafetySave overloads encode their content as UTF-8 and pass a writer delegate to
 * one private routine. That routine writes into a hidden ".temp" folder beside the target and then
 * copies the result over the target, so an exception from the writer leaves the target as it was.
 * The Zip and Unzip methods come in matching pairs: the byte-array forms work on UTF-8 text, and
 * the stream forms leave the caller's stream open and return a MemoryStream rewound to position 0.
 * The static constructor reads the application base directory once and keeps it for
 * EntryDirectory.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Common.Utils
{
    public class MonFileUtils
    {
        static MonFileUtils()
        {
            // This is read once when the type initialises, and EntryDirectory returns the cached
            // value, while the instance ApplicationPath property reads AppDomain again on every
            // call.
            _entryDirectory = AppDomain.CurrentDomain.BaseDirectory;
        }

        #region Public Static Methods

        /// <summary>
        /// If path is already absolute it is returned unchanged; otherwise it is resolved against
        /// baseFolder by URI rules, so ".." segments collapse, e.g. baseFolder "C:\data" and path
        /// "sub/../a.txt" give "C:\data\a.txt".
        /// </summary>
        public static string ToAbsolutePath(string baseFolder, string path)
        {
            // An empty string counts as missing here and raises ArgumentNullException, just as
            // null does.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            if (string.IsNullOrEmpty(baseFolder))
                throw new ArgumentNullException(nameof(baseFolder));

            var uri = new Uri(path, UriKind.RelativeOrAbsolute);

            if (uri.IsAbsoluteUri)
                return path;

            // The appended "/" makes the base end in a separator; without it URI resolution would
            // replace the last folder instead of descending into it, turning "C:\data" + "a.txt"
            // into "C:\a.txt".
            var result = new Uri(new Uri(baseFolder + "/", UriKind.Absolute), path);

            return result.LocalPath;
        }

        /// <summary>
        /// Returns baseFolder expressed relative to basePath, despite the parameter names; both
        /// must be absolute, because new Uri(string) throws UriFormatException for relative text.
        /// Example: basePath "C:\a" and baseFolder "C:\a\b\c.txt" give "b\c.txt".
        /// </summary>
        public static string ToRelativePath(string basePath, string baseFolder)
        {
            var folderUri = new Uri(baseFolder);
            // Without the trailing separator MakeRelativeUri treats the last segment of basePath
            // as a file and measures from its parent, so "C:\a" would yield "a\b\c.txt".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                basePath += Path.DirectorySeparatorChar;
            }

            var baseUri = new Uri(basePath);

            // MakeRelativeUri returns forward slashes and percent-escapes, so the result is
            // converted back to platform separators and unescaped, turning "%20" back into a
            // space.
            return Uri.UnescapeDataString(baseUri.MakeRelativeUri(folderUri).ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Trailing separators are trimmed only when GetDirectoryName finds a parent, so "C:\logs\"
        /// becomes "C:\logs" but a root such as "C:\" or "/" keeps its separator; a null path comes
        /// back as null.
        /// </summary>
        public static string RemoveLastFolderSeparatorFromFolderPath(string path)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (Path.GetDirectoryName(path) != null)// is not a drive
            {
                path = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }

            return path;
        }

        /// <summary>
        /// Copies the files of the source folder into the destination, creating the destination if
        /// needed, and recurses into subfolders only when copySubDirs is set. With replaceIfExist
        /// false, an existing destination file makes CopyTo throw, and files copied before it
        /// remain in place.
        /// </summary>
        public static void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs, bool replaceIfExist)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);

            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);

            // The subfolder list is taken before the destination is created, so a destination that
            // does not yet exist inside the source is not among the folders recursed into.
            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                var temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, replaceIfExist);
            }

            // If copying subdirectories, copy them and their contents to new location.
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dirs)
                {
                    string temppath = Path.Combine(destDirName, subdir.Name);
                    CopyDirectory(subdir.FullName, temppath, copySubDirs, replaceIfExist);
                }
            }
        }

        #endregion



        /// <summary>
        /// Returns the absolute path to the application
        /// </summary>
        public string ApplicationPath => AppDomain.CurrentDomain.BaseDirectory;

        #region Safety save

        /// <summary>
        /// This is the name of the hidden folder, created next to each target file, that holds
        /// writes still in progress.
        /// </summary>
        private const string TMP_FOLDER_NAME = ".temp";

        /// <summary>
        /// Writes through saveAction into a temporary file, then copies that file over filePath
        /// with overwrite enabled, so the target is replaced only after the write has finished
        /// without an exception. For a bare name such as "a.txt", GetDirectoryName returns an empty
        /// string and the temp folder becomes ".temp" under the current directory.
        /// </summary>
        private static void ThrowOrSafetySave(string filePath, Action<string> saveAction)
        {
            if (saveAction == null)
                throw new ArgumentNullException(nameof(saveAction));
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException(nameof(filePath));

            var dir = Path.Combine(Path.GetDirectoryName(filePath), TMP_FOLDER_NAME);

            if (!Directory.Exists(dir))
            {
                // Assigning Attributes replaces any other attributes, but this runs only on
                // creation, so an existing ".temp" folder keeps whatever attributes it has.
                Directory.CreateDirectory(dir).Attributes = FileAttributes.Directory | FileAttributes.Hidden;
            }

            // The target's file name plus a random suffix keeps concurrent saves of the same file
            // from sharing one temp file.
            var tempFilePath = Path.Combine(dir, Path.GetFileName(filePath) + Path.GetRandomFileName());
            try
            {
                saveAction(tempFilePath);
                // A copy rather than a move is used, so the temp file still exists afterwards and
                // the finally block removes it.
                File.Copy(tempFilePath, filePath, true);
            }
            finally
            {
                // This runs on success and on failure; a delete error is swallowed so that the
                // caller sees the save's own outcome rather than a cleanup error.
                if (File.Exists(tempFilePath))
                {
                    try
                    {
                        File.Delete(tempFilePath);
                    }
                    catch
                    {
                        // should be cleaned up later
                    }
                }
            }
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, FileShare.None keeps other handles out
        /// during the write, and WriteThrough asks the OS to send the data to disk rather than hold
        /// it in cache.
        /// </summary>
        private static void FlushBytes(string filePath, byte[] bytes)
        {
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None, 8, FileOptions.WriteThrough))
            {
                stream.Write(bytes, 0, bytes.Length);
                stream.Flush();
            }
        }

        /// <summary>
        /// The builder is converted to a string only when the writer runs, and
        /// Encoding.UTF8.GetBytes emits no byte-order mark.
        /// </summary>
        public static void ThrowOrSafetySave(string filePath, StringBuilder sb)
        {
            if (sb == null)
                throw new ArgumentNullException(nameof(sb));

            ThrowOrSafetySave(filePath, tempFilePath => {
                var bytes = Encoding.UTF8.GetBytes(sb.ToString());
                FlushBytes(tempFilePath, bytes);
            });
        }

        public static void ThrowOrSafetySave(string filePath, string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            ThrowOrSafetySave(filePath, tempFilePath =>
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                FlushBytes(tempFilePath, bytes);
            });
        }

        /// <summary>
        /// Lines are joined with Environment.NewLine and no newline follows the last one; an empty
        /// array produces an empty file.
        /// </summary>
        public static void ThrowOrSafetySave(string filePath, string[] lines)
        {
            if (lines == null)
                throw new ArgumentNullException(nameof(lines));

            ThrowOrSafetySave(filePath, tempFilePath =>
            {
                var bytes = Encoding.UTF8.GetBytes(string.Join(Environment.NewLine, lines));
                FlushBytes(tempFilePath, bytes);
            });
        }

        #endregion

        /// <summary>
        /// Each character that Path.GetInvalidFileNameChars reports for the current platform is
        /// replaced with '_'; str must not be null.
        /// </summary>
        public static string MakeValidFileName(string str)
        {
            var result = str;
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                result = result.Replace(c, '_');
            }
            return result;
        }

        #region Zip/Unzip

        /// <summary>
        /// Zip a string.
        /// </summary>
        /// <param name="str">String value to compress</param>
        public static byte[] Zip(string str)
        {
            // The inner GZipStream must be disposed before ToArray so that it writes its final
            // block and footer; this is why ToArray sits outside the inner using.
            using (var strStream = new MemoryStream(Encoding.UTF8.GetBytes(str)))
            using (var outputStream = new MemoryStream())
            {
                using (var zipStream = new GZipStream(outputStream, CompressionMode.Compress))
                {
                    strStream.CopyTo(zipStream);
                }
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Compresses an input <see cref="Stream"/> using the Gzip algorithm. The returned <see cref="Stream"/> offset is seek to 0.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <returns>The compressed data.</returns>
        public static MemoryStream Zip(Stream input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            var output = new MemoryStream();
            // leaveOpen is true, so disposing the GZip stream flushes the compressed data without
            // closing output; input is read from its current position.
            using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
            {
                input.CopyTo(gzip);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        /// <summary>
        /// Decompress a zipped string.
        /// </summary>
        /// <param name="bytes">String byte array to decompress</param>
        public static string Unzip(byte[] bytes)
        {
            // Expects GZip data such as the output of Zip(string); the decompressed bytes are
            // decoded as UTF-8, and non-GZip input makes GZipStream throw InvalidDataException.
            using (var zipStream = new MemoryStream(bytes))
            using (var outputStream = new MemoryStream())
            {
                using (var gzip = new GZipStream(zipStream, CompressionMode.Decompress))
                {
                    gzip.CopyTo(outputStream);
                }
                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }

        /// <summary>
        /// Decompresses an input <see cref="Stream"/> using the Gzip algorithm. The returned <see cref="Stream"/> offset is seek to 0.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <returns>The decompressed data.</returns>
        public static MemoryStream Unzip(Stream input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            var output = new MemoryStream();
            // leaveOpen is true, so the caller's input stream stays open; decompression starts at
            // its current position.
            using (var gzip = new GZipStream(input, CompressionMode.Decompress, true))
            {
                gzip.CopyTo(output);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        /// <summary>
        /// This matches Unzip(byte[]), but the copy is awaited with the standard 81920-byte CopyTo
        /// buffer and can be cancelled; ConfigureAwait(false) avoids resuming on a captured
        /// context.
        /// </summary>
        public static async Task<string> UnzipAsync(byte[] bytes, CancellationToken cancellationToken)
        {
            using (var zipStream = new MemoryStream(bytes))
            using (var outputStream = new MemoryStream())
            {
                using (var gzip = new GZipStream(zipStream, CompressionMode.Decompress))
                {
                    await gzip.CopyToAsync(outputStream, 81920, cancellationToken).ConfigureAwait(false);
                }
                return Encoding.UTF8.GetString(outputStream.ToArray());
            }
        }

        /// <summary>
        /// Decompresses an input <see cref="Stream"/> using the Gzip algorithm. The returned <see cref="Stream"/> offset is seek to 0.
        /// </summary>
        /// <param name="input">The input stream.</param>
        /// <param name="cancellationToken"></param>
        /// <returns>The decompressed data.</returns>
        public static async Task<MemoryStream> UnzipAsync(Stream input, CancellationToken cancellationToken)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            var output = new MemoryStream();
            using (var gzip = new GZipStream(input, CompressionMode.Decompress, true))
            {
                await gzip.CopyToAsync(output, 81920, cancellationToken).ConfigureAwait(false);
            }
            output.Seek(0, SeekOrigin.Begin);
            return output;
        }

        #endregion

        /// <summary>
        /// Makes the file path valid by replacing all invalid chars with specified string.
        /// </summary>
        public static string ReplaceIllegalFilePathChars(string input, string replace_string = "_")
        {
            // Unlike MakeValidFileName, this covers both invalid file-name and invalid path
            // characters and can replace each one with a string of any length; null or "" removes
            // them. Characters that appear in both sets simply get a second pass that finds
            // nothing, e.g. "a/b" with "-" becomes "a-b".
            if (input == null)
                throw new ArgumentNullException(nameof(input));

            var replace_chars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

            int i = 0;
            while (i < replace_chars.Length)
            {
                char c = replace_chars[i];
                input = input.Replace(c.ToString(), replace_string);

                i++;
            }

            return input;
        }

        /// <summary>
        /// Deletes file if one exists. Otherwise does nothing.
        /// </summary>
        /// <param name="filePath">A file path.</param>
        public static void DeleteIfExists(string filePath)
        {
            // File.Exists returns false for null, malformed paths and directories, so those inputs
            // silently do nothing.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// On macOS, CommonApplicationData is mapped to the fixed "/usr/local"; every other folder,
        /// and every other platform, falls through to Environment.GetFolderPath.
        /// </summary>
        public static string GetFolderPathEx(Environment.SpecialFolder specialFolder)
        {
            if (specialFolder == Environment.SpecialFolder.CommonApplicationData && RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                return "/usr/local";
            return Environment.GetFolderPath(specialFolder);
        }

        /// <summary>
        /// This is assigned only in the static constructor.
        /// </summary>
        private static readonly string _entryDirectory;
        public static string EntryDirectory => _entryDirectory;
        public const int BYTES_PER_KB = 1024;
    }
}
