using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A path to an object by the ids and types of the objects on the way from the context. It
    /// finds the object, or another object that took its place under the same ids.
    /// </summary>
    public sealed class MonWeakPath : IMonObjectPath, IEquatable<MonWeakPath>
    {
        [JsonConstructor]
        public MonWeakPath(IEnumerable<MonWeakPathPoint> points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));

            Points = new ReadOnlyCollection<MonWeakPathPoint>(points.ToArray());
        }

        public MonWeakPath(params MonWeakPathPoint[] points)
            : this((IEnumerable<MonWeakPathPoint>)points)
        {
        }

        [JsonProperty("points")]
        public IList<MonWeakPathPoint> Points { get; }

        /// <summary>
        /// Finds the object at this path, starting from the given node (usually the context); null
        /// when there is none.
        /// </summary>
        public T FindSimilarObject<T>(IMonTrackingObject start) where T : IMonTrackingObject
        {
            return MonPathUtils.FindSimilarObject<T>(this, start);
        }

        public bool Equals(MonWeakPath other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Points.SequenceEqual(other.Points);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonWeakPath);
        }

        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var point in Points)
                hash.Add(point);
            return hash.ToHashCode();
        }

        public static bool operator ==(MonWeakPath left, MonWeakPath right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(MonWeakPath left, MonWeakPath right)
        {
            return !(left == right);
        }

        /// <summary>
        /// The ids of the points joined by the path separator, for messages.
        /// </summary>
        public string AsText()
        {
            return string.Join(MonPathUtils.OBJECT_PATH_SEPARATOR, Points.Select(p => p.Id));
        }

        public override string ToString()
        {
            return AsText();
        }
    }
}
