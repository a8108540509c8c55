using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A path to an object by the ids and types of the objects on the way from the context, plus
    /// the stamp of the object itself, so that only the very same object is found.
    /// </summary>
    public sealed class MonStrongPath : IMonObjectPath, IEquatable<MonStrongPath>
    {
        [JsonConstructor]
        public MonStrongPath(IEnumerable<MonWeakPathPoint> points, MonObjectStamp stamp)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));

            Points = new ReadOnlyCollection<MonWeakPathPoint>(points.ToArray());
            Stamp = stamp;
        }

        [JsonProperty("points")]
        public IList<MonWeakPathPoint> Points { get; }

        [JsonProperty("stamp")]
        public MonObjectStamp Stamp { get; }

        /// <summary>
        /// Finds the object at this path starting from the given node (usually the context); null
        /// when no object is there or the one there has another stamp.
        /// </summary>
        public IMonTrackingObject FindIdenticalObject(IMonTrackingObject start)
        {
            return MonPathUtils.FindIdenticalObject(this, start);
        }

        public bool Equals(MonStrongPath other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Equals(Stamp, other.Stamp) && Points.SequenceEqual(other.Points);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonStrongPath);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Stamp);
            foreach (var point in Points)
                hash.Add(point);
            return hash.ToHashCode();
        }

        public static bool operator ==(MonStrongPath left, MonStrongPath right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(MonStrongPath left, MonStrongPath right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The ids of the points joined by the path separator, and the stamp, for messages.
        /// </summary>
        public string AsText()
        {
            return string.Join(MonPathUtils.OBJECT_PATH_SEPARATOR, Points.Select(p => p.Id)) + " (" + Stamp + ")";
        }

        public override string ToString()
        {
            return AsText();
        }
    }
}
