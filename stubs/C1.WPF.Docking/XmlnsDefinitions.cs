// Stand-in for the XAML namespace mapping of ComponentOne's WPF controls: the views' xmlns:c1 URI names C1.WPF.Docking.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Docking")]
