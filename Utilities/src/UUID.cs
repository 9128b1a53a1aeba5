using System;

namespace Utilities
{
    /// <summary>
    /// A 128-bit identifier compared by value. It is a class, so an unset UUID is null: that is
    /// what callers mean by <c>uuid == default</c>.
    /// </summary>
    public class UUID : IEquatable<UUID>
    {
        private readonly Guid _value;

        /// <summary>
        /// A new random identifier.
        /// </summary>
        public UUID()
        {
            _value = Guid.NewGuid();
        }

        /// <summary>
        /// Reads the text written by ToString (hex digits, with or without dashes or braces);
        /// other text throws FormatException.
        /// </summary>
        public UUID(string value)
        {
            if (value == null) throw new ArgumentNullException("value");
            _value = Guid.Parse(value.Trim());
        }

        public static UUID Random()
        {
            return new UUID();
        }

        public bool Equals(UUID other)
        {
            return !ReferenceEquals(other, null) && _value == other._value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UUID);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public static bool operator ==(UUID left, UUID right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(UUID left, UUID right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Lower-case hex in 8-4-4-4-12 groups.
        /// </summary>
        public override string ToString()
        {
            return _value.ToString("D");
        }
    }
}
