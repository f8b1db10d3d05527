// Stand-in for WPF's RenderOptions (PresentationCore) under Mono: the render mode asked for is held; nothing is rendered.
namespace System.Windows.Interop
{
    public enum RenderMode
    {
        Default,
        SoftwareOnly
    }
}

namespace System.Windows.Media
{
    public static class RenderOptions
    {
        public static Interop.RenderMode ProcessRenderMode { get; set; }
    }
}
