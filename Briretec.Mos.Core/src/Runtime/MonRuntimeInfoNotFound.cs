/*
 * A runtime-info result meaning "not found" in which every instance equals every other, so callers
 * can test a result with == or Equals against any instance instead of relying on reference
 * identity.
 */
namespace Briretec.Mos.Core.Runtime
{
    public sealed class MonRuntimeInfoNotFound : MonRuntimeInfo, System.IEquatable<MonRuntimeInfoNotFound>
    {
        public bool Equals(MonRuntimeInfoNotFound other)
        {
            if (other == null)
            {
                return false;
            }

            // The class is sealed, so a non-null argument always has this exact type and this
            // check never fails.
            if (this.GetType() != other.GetType())
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as MonRuntimeInfoNotFound);
        }

        public override int GetHashCode()
        {
            // A constant hash keeps GetHashCode consistent with all instances being equal.
            return 1;
        }

        public static bool operator ==(MonRuntimeInfoNotFound a, MonRuntimeInfoNotFound b)
        {
            // Two nulls compare equal and a null against an instance does not; otherwise Equals
            // decides.
            if (System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
            {
                return System.Object.ReferenceEquals(a, b);
            }

            return a.Equals(b);
        }

        public static bool operator !=(MonRuntimeInfoNotFound a, MonRuntimeInfoNotFound b)
        {
            if (System.Object.ReferenceEquals(a, null) || System.Object.ReferenceEquals(b, null))
            {
                return !System.Object.ReferenceEquals(a, b);
            }

            return !(a.Equals(b));
        }
    }
}
