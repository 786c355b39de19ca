/*
 * Picks a data template for an UpdateInfo item from its install state. Templates are looked up by
 * key in the resources of the window that holds the container.
 */
using System.Windows;
using System.Windows.Controls;
namespace raltetia.Updater
{
    class DictionaryInstallTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null && item is UpdateInfo)
            {
                UpdateInfo selectedItem = item as UpdateInfo;
                Window window = Window.GetWindow(container);

                // IsInstalled is checked first, so an item that is also CurrentlyInstalling still
                // gets DownloadedTemplate. The download flags are never consulted.
                if (selectedItem.IsInstalled)
                {
                    return window.FindResource("DownloadedTemplate") as DataTemplate;
                }
                else if (selectedItem.CurrentlyInstalling)
                {
                    return window.FindResource("DownloadingTemplate") as DataTemplate;
                }
                else
                {
                    return window.FindResource("NotDownloadedTemplate") as DataTemplate;
                }
            }

            // Returning null for any item that is not an UpdateInfo leaves WPF to fall back on its
            // default template choice.
            return null;
        }
    }
}
