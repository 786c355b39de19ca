/*
 * Turns an integer days-left value into a localized label for a one-way WPF binding. The value -2
 * maps to the registered label, -1 to the expired label and 1 to the singular label. Any other
 * number, including 0 and other negatives, is formatted into the plural label. Input that is not
 * an int yields a fixed English error string.
 */
using System.Windows;
using System.Windows.Data;
using System;
using System.Globalization;

namespace raltetia
{
    class DaysLeftBindingConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, 
        object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                int daysleft = (int)value;
                switch (daysleft)
                {
                    case -2:
                        return Properties.Resources.RegisteredDictionaryLabel;
                    case -1:
                        return Properties.Resources.ExpiredDictionaryLabel;
                    case 1:
                        return Properties.Resources.DayRemainingLabel;
                    default:
                        // For example, 7 yields DaysRemainingLabel with 7 in place of its first
                        // format item.
                        return string.Format(Properties.Resources.DaysRemainingLabel, daysleft);
                }
            }
            return "Error converting days left";
        }
        //No need to implement converting back on a one-way binding
        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
