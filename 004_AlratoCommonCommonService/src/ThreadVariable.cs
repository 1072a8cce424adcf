// A value per thread that is set for a scope: using (variable.Use(value)) { ... variable.CurrentOrDefault ... }.
using System;
using System.Threading;

namespace Alrato.Common {

    public class ThreadVariable<T> {
        private readonly ThreadLocal<T> current = new ThreadLocal<T>();

        /// <summary>The value set on this thread by the innermost Use, or default(T) outside every Use.</summary>
        public T CurrentOrDefault {
            get { return current.Value; }
        }

        /// <summary>Sets the value on this thread until the result is disposed, which restores the value before.</summary>
        public IDisposable Use(T value) {
            var scope = new Scope(this, current.Value);
            current.Value = value;
            return scope;
        }

        private sealed class Scope : IDisposable {
            private readonly ThreadVariable<T> variable;
            private readonly T previous;
            private bool disposed;

            public Scope(ThreadVariable<T> variable, T previous) {
                this.variable = variable;
                this.previous = previous;
            }

            public void Dispose() {
                if (disposed)
                    return;
                disposed = true;
                variable.current.Value = previous;
            }
        }
    }
}
