/*
 * Holds the server's settings as plain properties whose initializers are the defaults, so a new
 * instance is already a complete default configuration. MonIniSerializer reads and writes it by
 * reflection. When writing, a MonIniSection attribute groups the properties that follow it under a
 * header, MonIniComment text becomes '#' lines, and MonIniBooleanSynonym changes how booleans are
 * written. When reading, keys are matched to property names without regard to case or section, and
 * a missing or unparsable key leaves the default in place. The obsolete helpers route lines or
 * files through the same serializer.
 */
using Briretec.Mos.Core.DataModel;
using Briretec.Mos.Core.Interaction;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Briretec.Mos.Server.Files
{
    public class MonIniFile : IMonDispatcherSettings
    {
        private const bool DEFAULT_ENABLE_COMPRESSION = false;
        private const bool DEFAULT_ENABLE_REMOTE_CONNECTION = true;
        public const string INVARIANT_SERVER_CULTURE = "Invariant";
        public const string LOCAL_SERVER_CULTURE = "Local";

        // Default values
        public const string DEFAULT_SERVER_CULTURE = LOCAL_SERVER_CULTURE;
        public const string DEFAULT_BACKLOG_PATH = "";
        public const bool DEFAULT_SAFE_MODE = false;
        
        public const int DEFAULT_EXPENSIVE_TASK_LIMIT = 15;
        public const int DEFAULT_EXPENSIVE_BATCH_SIZE = 1;
        /// <summary>
        /// Evaluates to 10,000; the cheap queue default below evaluates to 200,000.
        /// </summary>
        public const int DEFAULT_EXPENSIVE_QUEUE_SIZE = 1000 * 10;

        public const int DEFAULT_CHEAP_TASK_LIMIT = 15;
        public const int DEFAULT_CHEAP_BATCH_SIZE = 500;
        public const int DEFAULT_CHEAP_QUEUE_SIZE = 1000 * 200;

        public const int DEFAULT_TIMER_BATCH_SIZE = 1000;
        /// <summary>
        /// Evaluates to 60 * 1000 = 60,000.
        /// </summary>
        public const uint DEFAULT_DISPATCHER_INIT_INTERVAL = 60 * 1000;
        public const bool DEFAULT_REVISE_PERF_SETTINGS = true;
        public const int DefaultJintMaxStatements = 2000;
        public const int DefaultJintMaxRecursionDepth = 1000;
        public const int DefaultScribanLoopLimit = 2000;
        public const int DefaultScribanRecursiveLimit = 1000;
        public const int DefaultBackgroundTaskQueueMaxSize = 10;
        public const string FILE_NAME = "server.ini";

        /// <summary>
        /// No section attribute comes before this property or the next one, so the serializer
        /// writes both under its default section, General.
        /// </summary>
        public string ServerCulture { get; set; } = DEFAULT_SERVER_CULTURE;

        public int ChangeLogMaxSize { get; set; } = MonChangelog.DefaultMaxRecordCount;

        /// <summary>
        /// The section applies to this property and to every following property until the next
        /// section attribute, because the serializer carries the last section name forward.
        /// </summary>
        [MonIniSection("Listener")]
        public int Port { get; set; } = MonInteractionUtils.DEFAULT_PORT;

        /// <summary>
        /// With the parameterless synonym attribute the value is written as Yes or No; reading
        /// accepts those words as well as true/false and on/off, ignoring case.
        /// </summary>
        [MonIniBooleanSynonym]
        [MonIniComment("Binds the configurator listener to 127.0.0.1")]
        public bool EnableRemoteConnection { get; set; } = DEFAULT_ENABLE_REMOTE_CONNECTION;

        public int BackgroundTaskQueueMaxSize { get; set; } = DefaultBackgroundTaskQueueMaxSize;

        /// <summary>
        /// Reading ignores section headers, so this key is found by its name wherever it appears in
        /// the file.
        /// </summary>
        [MonIniSection("General")]
        public Guid ServerUid { get; set; }
        public string BacklogPath { get; set; } = DEFAULT_BACKLOG_PATH;
        public bool DetailLog { get; set; }
        
        public bool ReissueServerCert { get;set; }

        [MonIniBooleanSynonym]
        public bool EnableCompression { get; set; }

        [MonIniComment("The maximum number of statements in an expression")]
        public int JintMaxStatements { get; set; } = DefaultJintMaxStatements;

        [MonIniComment("Maximum recursion depth in an expression")]
        public int JintMaxRecursionDepth { get; set; } = DefaultJintMaxRecursionDepth;

        [MonIniComment("Maximum number of loop iterations for a template generator")]
        public int ScribanLoopLimit { get; set; } = DefaultScribanLoopLimit;

        [MonIniComment("Maximum recursion depth for a template generator")]
        public int ScribanRecursiveLimit { get; set; } = DefaultScribanRecursiveLimit;

        [MonIniSection("Runtime")]
        public bool SafeMode { get; set; } = DEFAULT_SAFE_MODE;

        [MonIniSection("Performance")]
        public int ExpensiveTaskLimit { get; set; } = DEFAULT_EXPENSIVE_TASK_LIMIT;

        public int ExpensiveBatchSize { get; set; } = DEFAULT_EXPENSIVE_BATCH_SIZE;

        public int ExpensiveQueueSize { get; set; } = DEFAULT_EXPENSIVE_QUEUE_SIZE;

        public int CheapTaskLimit { get; set; } = DEFAULT_CHEAP_TASK_LIMIT;

        public int CheapBatchSize { get; set; } = DEFAULT_CHEAP_BATCH_SIZE;

        public int CheapQueueSize { get; set; } = DEFAULT_CHEAP_QUEUE_SIZE;

        public int TimerBatchSize { get; set; } = DEFAULT_TIMER_BATCH_SIZE;

        public uint DispatcherInitInterval { get; set; } = DEFAULT_DISPATCHER_INIT_INTERVAL;

        public bool RevisePerfSettings { get; set; } = DEFAULT_REVISE_PERF_SETTINGS;

        public static MonIniFile CreateDefault()
        {
            return new MonIniFile();
        }

        [Obsolete("For legacy tests")]
        public static MonIniFile Parse(string[] lines)
        {
            // Encoding.UTF8 makes the writer emit a byte order mark, which the serializer's
            // StreamReader detects and skips.
            using (MemoryStream ms = new MemoryStream())
            using (StreamWriter sw = new StreamWriter(ms, Encoding.UTF8, bufferSize: 1024, leaveOpen: true))
            {
                foreach (var line in lines)
                {
                    sw.WriteLine(line);
                }

                // The flush pushes the buffered lines into the memory stream, and the rewind lets
                // the deserializer start at the first byte; without either it would see no keys
                // and return all defaults.
                sw.Flush();
                ms.Position = 0;
                // Only the instance is returned, and the HasDifferences flag is dropped.
                return MonIniSerializer.Deserialize<MonIniFile>(ms).Instance;
            }
        }

        [Obsolete("For legacy tests")]
        public static string[] CreateDefaultLines()
        {
            MonIniFile iniFile = CreateDefault();
            // Serialize leaves the stream open so it can be rewound and read back here; the
            // resulting lines include the '#' banners, comment lines and blank separators, not
            // only key=value pairs.
            using (MemoryStream ms = new MemoryStream())
            {
                MonIniSerializer.Serialize(iniFile, ms);
                ms.Position = 0;
                List<string> lines = new List<string>();
                using (StreamReader sr = new StreamReader(ms, Encoding.UTF8))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }
                return lines.ToArray();
            }
        }

        [Obsolete("For legacy tests")]
        public void SaveAsFile(string filePath)
        {
            // Overwrites any existing file at the path.
            MonIniSerializer.Serialize(this, filePath);
        }
    }
}
