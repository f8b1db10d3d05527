// Stand-in for WPF's ImageSource (PresentationCore) under Mono: the type of the model's image properties; it holds no image.
namespace System.Windows.Media
{
    public abstract class ImageSource : Freezable
    {
    }
}
