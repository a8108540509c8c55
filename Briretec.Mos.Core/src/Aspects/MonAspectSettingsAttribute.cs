/*
 * Attribute carrying two aspect flags: BringsImportantChanges defaults to true, SkipWarning to
 * false.
 */
using System;

namespace Briretec.Mos.Core.Aspects
{
    public sealed class MonAspectSettingsAttribute : Attribute
    {
        public bool SkipWarning { get; set; }
        public bool BringsImportantChanges { get; set; } = true;

        public string[] RelatedProperties { get; set; }
    }
}
