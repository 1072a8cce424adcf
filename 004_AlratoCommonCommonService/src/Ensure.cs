// Guard clauses for arguments (Alrato.Common.Conditions).
using System;

namespace Alrato.Common.Conditions {

    public static class Ensure {
        /// <summary>Throws <see cref="ArgumentNullException"/> naming <paramref name="name"/> when value is null.</summary>
        public static void NotNull(object value, string name) {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }
}
