// Stand-in for WPF's WindowCollection (PresentationFramework) under Mono: the application's open windows; as no
// window is ever shown, it holds none.
using System.Collections;

namespace System.Windows
{
    public sealed class WindowCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() => new Window[0].GetEnumerator();
    }
}
