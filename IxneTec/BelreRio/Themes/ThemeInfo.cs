using System.Windows;

// The default styles of ToDoListItem and NotesStationaryItem (which override DefaultStyleKey)
// are in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
