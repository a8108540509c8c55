/*
 * Maps a runtime value status category to a line-protocol tag whose key is the dsst constant and
 * whose value is one of three fixed words, so each written line can carry the source's status. The
 * translation runs inside the base constructor call, so an unknown category throws
 * ArgumentOutOfRangeException before any tag exists.
 */
using System;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.Runtime.Influx.Driver.LP
{
    public sealed class MonInfluxDataSourceStatusTag: MonInfluxLpTag
    {
        public const string GOOD = "good";
        public const string BAD = "bad";
        public const string UNCERTAIN = "uncertain";

        public const string TIME_SERIES_DATA_SOURCE_STATUS_TAG = "dsst";

        private static string TranslateStatus(MonRuntimeValueStatusCategory category)
        {
            switch (category)
            {
                case MonRuntimeValueStatusCategory.Good:
                    return GOOD;
                case MonRuntimeValueStatusCategory.Bad:
                    return BAD;
                case MonRuntimeValueStatusCategory.Uncertain:
                    return UNCERTAIN;
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, null);
            }
        }


        public MonInfluxDataSourceStatusTag(MonRuntimeValueStatusCategory statusCategory) : base(
            TIME_SERIES_DATA_SOURCE_STATUS_TAG,
            TranslateStatus(statusCategory)
            ) { }
    }
}
