using System.Runtime.CompilerServices;

// The tests reach the auto-completion engine and the timing script, which are internal.
[assembly: InternalsVisibleTo("NetViewModem.Tests")]
