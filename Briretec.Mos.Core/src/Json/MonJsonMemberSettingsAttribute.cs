/*
 * Property-only attribute that holds separate ignore flags and converter types for client-side and
 * server-side JSON serialization.
 */
using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Json
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class MonJsonMemberSettingsAttribute : Attribute
    {
        public bool IgnoreSerializationForClient { get; set; }

        public Type ClientConverter { get; set; }

        public bool IgnoreSerializationForServer { get; set; }

        public Type ServerConverter { get; set; }
    }
}
