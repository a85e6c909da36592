// Stands in for Sharpnado.CollectionView.Maui: its XAML namespace URI, mapped onto the namespace
// of the CollectionView the app's XAML names.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://sharpnado.com", "Sharpnado.CollectionView.Maui")]
