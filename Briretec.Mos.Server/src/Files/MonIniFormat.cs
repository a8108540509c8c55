/*
 * Reads and writes a simple INI text format by reflecting over an object's public properties.
 * Reading has two stages: GetDescriptors turns each 'key=value' line into a descriptor tagged with
 * the current section, then Deserialize matches descriptors to properties by name, ignoring case,
 * and converts the text with TryParseValue. Writing reverses this: Serialize builds one descriptor
 * per property from its attributes and value, then emits section banners, '#' comment lines and
 * 'key=value' lines, with ConvertToText formatting each value. The attribute classes only
 * influence writing, and reading relies on fixed boolean aliases.
 */
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
namespace Briretec.Mos.Server.Files
{
    /// <summary>
    /// Each instance is written as its own '# ' line above the key; reading skips those lines, so
    /// the text is never read back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class MonIniCommentAttribute : Attribute
    {
        public MonIniCommentAttribute(string comment)
        {
            Comment = comment;
        }

        public string Comment { get; set; }
    }

    /// <summary>
    /// Only sets the words written for a boolean; reading does not look at these words and accepts
    /// only TrueAliases and FalseAliases.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MonIniBooleanSynonym : Attribute
    {
        public MonIniBooleanSynonym()
        {
        }

        public MonIniBooleanSynonym(string trueWord, string falseWord)
        {
            if (string.IsNullOrWhiteSpace(trueWord))
            {
                throw new ArgumentException(nameof(trueWord));
            }
            if (string.IsNullOrWhiteSpace(falseWord))
            {
                throw new ArgumentException(nameof(falseWord));
            }
            // The comparison ignores case, so a pair such as On and ON is rejected.
            if (string.Equals(trueWord, falseWord, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new ArgumentException("True and false words can't be the same");
            }

            TrueWord = trueWord;
            FalseWord = falseWord;
        }

        /// <summary>
        /// These initializers give Yes and No when the parameterless constructor is used; the
        /// two-word constructor replaces both.
        /// </summary>
        public string TrueWord { get; } = "Yes";
        public string FalseWord { get; } = "No";
    }

    /// <summary>
    /// When built by GetDescriptors, Value holds the trimmed text, and the boolean words and
    /// Comments stay null. When built by Serialize, Value holds the raw property value and Comments
    /// is a list, which may be empty.
    /// </summary>
    public class MonIniPropertyDescriptor
    {
        public MonIniPropertyDescriptor()
        {
        }

        public string Section { get; set; }
        public string Name { get; set; }
        public object Value { get; set; }
        public string TrueWord { get; set; }
        public string FalseWord { get; set; }
        public List<string> Comments { get; set; }
    }
    /// <summary>
    /// HasDifferences is true when at least one public property of T found no key in the input; a
    /// key that is present but has an unparsable value does not set it.
    /// </summary>
    public class MonIniDeserializationResult<T>
    {
        public MonIniDeserializationResult(bool hasDifferences, T instance)
        {
            HasDifferences = hasDifferences;
            Instance = instance;
        }

        public bool HasDifferences { get; }

        public T Instance { get; }
    }

    public class MonIniSerializer
    {
        // INI FILE FORMAT
        //------------------------
        // - This parser is based on a simpler version of https://en.wikipedia.org/wiki/INI_file
        // - Spaces at the beginning and at the end of lines are not taken into account
        // - Lines with a length of zero are ignored
        // - Lines starting with prefix (#) are ignored
        // - For boolean type both TRUE/ON/YES and FALSE/OFF/NO can be used
        // - PROPERTY_ATTRIBUTES:
        //      - MonIniCommentAttribute : Comment - Automatically translates commented text to comment (prefixed with #) - supports multiple comments
        //      - MonIniBooleanSynonym: TrueWord/FalseWord - synonyms for boolean properties used when writing values
        //

        #region Public Members

        public const string SectionPrefix = "[";
        public const string SectionPostfix = "]";
        public const string CommentPrefix = "#";
        public const string KeyValueDelimiter = "=";
        public const string DefaultSection = "General";
        public const string DefaultTrueWord = "true";
        public const string DefaultFalseWord = "false";
        public const string PropertyWordSeparator = "_";
        /// <summary>
        /// Used for section brackets and boolean aliases; Deserialize matches key names with
        /// StringComparer.OrdinalIgnoreCase instead.
        /// </summary>
        public const StringComparison StringComparision = StringComparison.OrdinalIgnoreCase;
        public static readonly CultureInfo Culture = CultureInfo.InvariantCulture;
        public static readonly string[] TrueAliases = new string[] { DefaultTrueWord, "on", "yes" };
        public static readonly string[] FalseAliases = new string[] { DefaultFalseWord, "off", "no" };
        #endregion

        #region Private Members

        /// <summary>
        /// Keys are kept as written, and the only check is that a key is not blank. The exception
        /// escapes Deserialize, so a line like '=5' aborts the whole read.
        /// </summary>
        private static string MapFromFile(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(nameof(key));
            }

            return key;
        }
        /// <summary>
        /// The section starts as General, so keys before any header get that section. Disposing the
        /// reader also disposes the input stream.
        /// </summary>
        private static List<MonIniPropertyDescriptor> GetDescriptors(Stream input)
        {
            List<MonIniPropertyDescriptor> descriptors = new List<MonIniPropertyDescriptor>();

            string section = DefaultSection;

            using (StreamReader sr = new StreamReader(input))
            {
                string inputLine = sr.ReadLine();

                while (inputLine != null)
                {
                    // Empty lines fall through to the split below, yield one part and are dropped,
                    // with no special case needed.
                    string processedLine = inputLine.Trim();

                    // ignore comments
                    if (!processedLine.StartsWith(CommentPrefix))
                    {
                        // handle section
                        if (processedLine.StartsWith(SectionPrefix))
                        {
                            // If the text between the brackets is blank, the previous section
                            // stays in effect.
                            var currentSection = MonStringUtils.GetStringInBetween(SectionPrefix, SectionPostfix, StringComparision, processedLine, includeBegin: false, includeEnd: false);
                            if (!string.IsNullOrWhiteSpace(currentSection))
                            {
                                section = currentSection;
                            }
                        }
                        else
                        {
                            // Only lines that split into exactly two parts become descriptors.
                            // 'port=8080' gives key 'port' and value '8080', while a line without
                            // '=' or a line such as 'a=b=c' gives one or three parts and is
                            // skipped.
                            var items = processedLine.Split(KeyValueDelimiter, StringSplitOptions.None);

                            if (items.Length == 2)
                            {
                                string key = MapFromFile(items[0].Trim());
                                string value = items[1].Trim();

                                MonIniPropertyDescriptor descriptor = new MonIniPropertyDescriptor
                                {
                                    Section = section,
                                    Name = key,
                                    Value = value
                                };

                                // Duplicate keys are all kept in file order, and Deserialize takes
                                // the first match.
                                descriptors.Add(descriptor);
                            }
                        }
                    }
                    inputLine = sr.ReadLine();
                }
            }

            return descriptors;
        }

        private static bool TryParseValue(string value, System.Type type, out object result)
        {
            // Nullable properties are parsed as their underlying type, so an int? property accepts
            // the same text as an int.
            var underlyingType = Nullable.GetUnderlyingType(type) ?? type;

            // string
            if (underlyingType == typeof(string))
            {
                result = value;
                return true;
            }

            // integer
            if (underlyingType == typeof(int) && int.TryParse(value, NumberStyles.Integer, Culture, out var intResult))
            {
                result = intResult;
                return true;
            }

            // uint
            if (underlyingType == typeof(uint) && uint.TryParse(value, NumberStyles.Integer, Culture, out var uintResult))
            {
                result = uintResult;
                return true;
            }

            // boolean
            if (underlyingType == typeof(bool))
            {
                // The match ignores case, so 'YES', 'On' and 'true' all give true; any other word
                // makes this method return false, and the property keeps its initializer value.
                if (TrueAliases.Any(x => string.Equals(x, value, StringComparision)))
                {
                    result = true;
                    return true;
                }

                if (FalseAliases.Any(x => string.Equals(x, value, StringComparision)))
                {
                    result = false;
                    return true;
                }

                result = null;
                return false;
            }

            // guid
            if (underlyingType == typeof(Guid) && Guid.TryParse(value, out var guidResult))
            {
                result = guidResult;
                return true;
            }

            // version
            if (underlyingType == typeof(Version) && Version.TryParse(value, out var versionResult))
            {
                result = versionResult;
                return true;
            }

            // Any type not listed above, or a failed parse of a listed type, ends here and the
            // property is left untouched.
            result = null;
            return false;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Activator creates T with its own initializers, so every property that is not found or
        /// not parsable keeps its default. Section names play no part in matching: a key under any
        /// header sets the property of the same name, and input keys that match no property are
        /// ignored.
        /// </summary>
        public static MonIniDeserializationResult<T> Deserialize<T>(Stream input) where T : class, new()
        {
            T instance = Activator.CreateInstance<T>();
            System.Type type = instance.GetType();
            bool hasDifferences = false;

            List<MonIniPropertyDescriptor> descriptors = GetDescriptors(input);
            foreach (PropertyInfo pi in type.GetProperties())
            {
                // The case-insensitive comparison lets a key such as 'port' set the property Port.
                MonIniPropertyDescriptor descriptor = descriptors.Find(d => StringComparer.OrdinalIgnoreCase.Equals(d.Name, pi.Name));

                // A missing key marks a difference, but the loop goes on so the remaining
                // properties are still read.
                if (descriptor == null)
                {
                    hasDifferences = true;
                    continue;
                }

                if (TryParseValue(descriptor.Value.ToString(), pi.PropertyType, out var value))
                {
                    // GetSetMethod(true) also returns private setters; a property with no setter
                    // at all is skipped even if its key is present.
                    if (pi.GetSetMethod(true) != null)
                    {
                        pi.SetValue(instance, value);
                    }
                }
            }
            return new MonIniDeserializationResult<T>(hasDifferences, instance);
        }

        public static MonIniDeserializationResult<T> Deserialize<T>(string filePath) where T : class, new()
        {
            // FileMode.Open throws if the file does not exist; this method does not fall back to
            // defaults.
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return Deserialize<T>(fs);
            }
        }

        public static string ConvertToText(MonIniPropertyDescriptor property)
        {
            if (property == null)
            {
                throw new ArgumentNullException(nameof(property));
            }

            object value = property.Value;
            // Descriptors without a synonym attribute carry null words, so their booleans fall
            // back to 'true' and 'false'. With the parameterless attribute, EnableCompression =
            // false is written as 'No'.
            string trueWord = property.TrueWord ?? DefaultTrueWord;
            string falseWord = property.FalseWord ?? DefaultFalseWord;
            
            switch (value)
            {
                case int intValue:
                    return intValue.ToString(Culture);
                case uint uintValue:
                    return uintValue.ToString(Culture);
                case bool boolValue:
                    return boolValue ? trueWord : falseWord;
                // A null string does not match this pattern; it reaches the default branch, which
                // writes an empty value.
                case string stringValue:
                    return stringValue;
                case Guid guidValue:
                    // Per http://en.wikipedia.org/wiki/Globally_unique_identifier#Text_encoding, 
                    // the "canonical" representation of a GUID is in 8-4-4-4-12 format
                    return guidValue.ToString("D");
                default:
                    // Covers null and any type without a case above, such as Version, which is
                    // written with its ToString.
                    return value?.ToString() ?? string.Empty;
            }
        }

        public static string MapFromPropertyInfo(PropertyInfo pi)
        {
            // Reading compares names ignoring case, so a key written from this mapping still
            // matches its property as long as the mapping changes only letter case.
            return MonStringUtils.ToLowerFirstChar(pi.Name);
        }

        /// <summary>
        /// Descriptors are collected first, in the order GetProperties returns the properties, and
        /// then written in one pass.
        /// </summary>
        public static void Serialize(object obj, Stream target)
        {
            List<MonIniPropertyDescriptor> descriptors = new List<MonIniPropertyDescriptor>();

            Type type = obj.GetType();
            string section = DefaultSection;

            foreach (var property in type.GetProperties())
            {
                MonIniSectionAttribute sectionAttribute = null;
                // section is carried over to later properties, so one attribute covers a run of
                // properties until the next attribute.
                if (property.IsDefined(typeof(MonIniSectionAttribute)))
                {
                    sectionAttribute = property.GetCustomAttribute<MonIniSectionAttribute>();
                    section = sectionAttribute.Name;
                }

                MonIniPropertyDescriptor descriptor = new MonIniPropertyDescriptor();
                List<string> comments = new List<string>();

                if (property.IsDefined(typeof(MonIniCommentAttribute)))
                {
                    var attributes = property.GetCustomAttributes<MonIniCommentAttribute>();
                    comments.AddRange(attributes.Select(attribute => attribute.Comment));
                }

                if (property.IsDefined(typeof(MonIniBooleanSynonym)))
                {
                    MonIniBooleanSynonym attribute = property.GetCustomAttribute<MonIniBooleanSynonym>();
                    descriptor.TrueWord = attribute.TrueWord;
                    descriptor.FalseWord = attribute.FalseWord;
                }

                // When the attribute is present, both operands are equal; otherwise the
                // carried-over section is used.
                descriptor.Section = sectionAttribute?.Name ?? section;
                descriptor.Name = MapFromPropertyInfo(property);
                descriptor.Value = property.GetValue(obj, null);
                descriptor.Comments = comments;
                descriptors.Add(descriptor);

            }

            // leaveOpen keeps the target stream open after the writer flushes on dispose, which
            // CreateDefaultLines relies on to rewind and read back.
            using (StreamWriter writer = new StreamWriter(target, Encoding.UTF8, bufferSize: -1, leaveOpen: true))
            {
                string currentSection = null;
                foreach (var descriptor in descriptors)
                {
                    // A header is written whenever the section changes between consecutive
                    // properties, so a section name that reappears after another section gets a
                    // second header. currentSection starts as null, so the first property always
                    // gets a header, without the two leading blank lines.
                    if (descriptor.Section != currentSection)
                    {
                        if (!string.IsNullOrEmpty(currentSection))
                        {
                            writer.WriteLine();
                            writer.WriteLine();
                        }
                        writer.WriteLine("#------------------------------------------------------------------------------");
                        writer.WriteLine("# " + descriptor.Section);
                        writer.WriteLine("#------------------------------------------------------------------------------");
                        currentSection = descriptor.Section;
                    }

                    if (descriptor.Comments.Any())
                    {
                        foreach (string comment in descriptor.Comments)
                        {
                            writer.WriteLine("# " + comment);
                        }
                    }
                    writer.WriteLine(descriptor.Name + KeyValueDelimiter + ConvertToText(descriptor));
                }
            }
        }

        public static void Serialize(object obj, string filePath)
        {
            // FileMode.Create truncates an existing file, so the whole file is rewritten from the
            // object's current values.
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                Serialize(obj, fs);
            }
        }
        #endregion
    }
}
