/*
 * Declares the delegate signatures for product-registration and interface-language-change events,
 * each taking a sender and its own event args.
 */
using System.Windows;
using System.Windows.Controls;

namespace raltetia
{
    public delegate void ProductWasRegisteredHandler(object sender, ProductWasRegisteredEventArgs e);
    public delegate void InterfaceLanguageDidChangeHandler(object sender, InterfaceLangaugeChangedEventArgs e);
}
