/*
 * Chooses one of three DataTemplates for an UpdateInfo item, looked up by key through the window
 * that contains the item's container. The downloaded state takes precedence over downloading, and
 * every other state gets the not-downloaded template.
 */
using System.Windows;
using System.Windows.Controls;

namespace raltetia
{
    public class UpdateDisplaySelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if(item != null && item is UpdateInfo)
            {
                UpdateInfo updateInfo = item as UpdateInfo;
                Window window = System.Windows.Window.GetWindow(container);
                if(updateInfo.IsDownloaded)
                {
                    return window.FindResource("DownloadedTemplate") as DataTemplate;
                }
                else if(updateInfo.CurrentlyDownloading)
                {
                    return window.FindResource("DownloadingTemplate") as DataTemplate;
                }
                else
                {
                    return window.FindResource("NotDownloadedTemplate") as DataTemplate;
                }
            }
            // Items that are not UpdateInfo get null, which leaves WPF's default template choice
            // in place.
            return null;
        }
    }
}
