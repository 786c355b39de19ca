/*
 * Publishes two application events: a change of interface language, which carries the new culture,
 * and a product registration. Callers raise them through the On methods, which build the event
 * arguments and invoke subscribers.
 */
using System;
using System.Globalization;

namespace raltetia
{
    public class InterfaceLangaugeChangedEventArgs : EventArgs
    {
        public CultureInfo Culture { get; set; }
    }

    public class ProductWasRegisteredEventArgs : EventArgs {}

    public class ULEventCoordinator
    {
        public event InterfaceLanguageDidChangeHandler InterfaceLanguageDidChange;
        public event ProductWasRegisteredHandler ProductWasRegistered;

        public void OnInterfaceLanguageDidChange(Object sender, CultureInfo culture)
        {
            var e = new InterfaceLangaugeChangedEventArgs();
            e.Culture = culture;
            // With no subscribers the event is null, so it is raised only when at least one
            // handler is attached.
            if (InterfaceLanguageDidChange != null)
            {
                InterfaceLanguageDidChange(sender, e);
            }
        }
        public void OnProductWasRegistered(Object sender)
        {
            var e = new ProductWasRegisteredEventArgs();

            if (ProductWasRegistered != null)
            {
                ProductWasRegistered(sender, e);
            }
        }
    }
}
