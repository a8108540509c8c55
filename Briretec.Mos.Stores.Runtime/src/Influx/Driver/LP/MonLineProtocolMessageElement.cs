/*
 * Writes the line-protocol lines for one group of points that share a measurement and a set of
 * persistent tags. ToMessage builds the prefix from the escaped measurement and the valid
 * persistent tags once, then walks the samples by index, appending for each the tags from the
 * matching VariableTags entry, a space and the point's own text. VariableTags, when present, is
 * read in step with Samples, so entry i belongs to sample i.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public class MonLineProtocolMessageElement
    {
        /// <summary>
        /// tag-set1 = tag_key1=tag_value1,tag_key2=tag_value2,...,t_keyN=tag_valueN
        /// </summary>
        public const string SET_ELEMENT_SEPARATOR = ",";


        /// <summary>
        /// measurement,tag-set1=
        /// </summary>
        public const string LINE_PREFIX_FORMAT = "{0}" + SET_ELEMENT_SEPARATOR + "{1}";

        /// <summary>
        /// field-key-value1, tag-set1
        /// </summary>
        public const string TAG_FIELD_SEPARATOR = " ";

        public const string INFLUX_NEW_LINE = "\n";

        public IList<MonInfluxLpTag> PersistentTags { get; }

        public IList<IEnumerable<MonInfluxLpTag>> VariableTags { get; }

        public IList<MonInfluxLpPoint> Samples { get; }
        
        /// <summary>
        /// Persistent tags and samples are required; variable tags may be null, in which case no
        /// line gets per-sample tags.
        /// </summary>
        public MonLineProtocolMessageElement([NotNull] IList<MonInfluxLpTag> persistentTags, [CanBeNull]IList<IEnumerable<MonInfluxLpTag>> variableTags, [NotNull] IList<MonInfluxLpPoint> samples)
        {
            PersistentTags = persistentTags ?? throw new System.ArgumentNullException(nameof(persistentTags));
            VariableTags = variableTags;
            Samples = samples ?? throw new System.ArgumentNullException(nameof(samples));
        }

        /// <summary>
        /// measurement,host=abc,userId=1234 value.2020-01-01=10.2f,value.2020-01-02=9.8f 1234567890000000000\n 
        /// </summary>
        /// <param name="escapedMeasurement"></param>
        /// <returns></returns>
        public StringBuilder ToMessage(string escapedMeasurement)
        {
            // Tags that report themselves invalid are dropped before joining.
            var persistentTagsAsString = string.Join(
                SET_ELEMENT_SEPARATOR,
                PersistentTags
                    .Where(x => x.IsValid)
                    .Select(x => x.AsString())
                    );

            // With no valid persistent tags the prefix is the measurement alone.
            var prefix = persistentTagsAsString.Length == 0
                ? escapedMeasurement
                : string.Format(LINE_PREFIX_FORMAT, escapedMeasurement, persistentTagsAsString);

            var first = true;

            StringBuilder lp = new StringBuilder();
            for (int i = 0; i < Samples.Count; i++)
            {
                var sampleTry = Samples[i];

                string variableTagsAsString = null;

                // A null list or a null entry leaves the variable part null, and string
                // concatenation treats that null as empty.
                if (VariableTags?[i] != null)
                {
                    // is checked as well for exception robustness
                    var variableTagsArray = 
                        VariableTags[i]
                        .Where(x=>x.IsValid)
                        .ToList();

                    // The leading separator attaches these tags after the prefix; for example,
                    // prefix m,a=1 and tags b=2 and c=3 give m,a=1,b=2,c=3.
                    variableTagsAsString = SET_ELEMENT_SEPARATOR + string.Join(SET_ELEMENT_SEPARATOR,
                        variableTagsArray.Select(x => x.AsString())
                    );
                }

                // A newline is written only between samples, so the result has no trailing
                // newline.
                if (first)
                {
                    lp.Append(prefix + variableTagsAsString + TAG_FIELD_SEPARATOR + sampleTry.AsString());
                }
                else
                {
                    lp.Append(INFLUX_NEW_LINE + prefix + variableTagsAsString + TAG_FIELD_SEPARATOR + sampleTry.AsString());
                }

                first = false;

            }

            return lp;
        }
    }
}
