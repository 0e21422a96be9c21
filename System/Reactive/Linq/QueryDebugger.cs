using System.Linq.Expressions;
using System.Runtime.CompilerServices;

using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq.ObservableImpl;

namespace System.Reactive.Linq
{
    /// <summary>
    /// Query services that return the base implementation unchanged.
    /// </summary>
    public class QueryDebugger : IQueryServices
    {
        /// <summary>
        /// Explicit implementation, so Extend is reachable only through an IQueryServices
        /// reference, not on QueryDebugger itself.
        /// </summary>
        T IQueryServices.Extend<T>(T baseImpl)
        {
            // Returns the same reference, so every query keeps its original behaviour with no
            // wrapping.
            return baseImpl;
        }
    }
}
