/*
 * Converts a size in bytes into display text by handing it to FileUtility.FormatFileSize.
 */
using RalriNia.Controller.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalriNia.View.Themes
{
    /// <summary>
    /// Shows a size in bytes as FileUtility.FormatFileSize writes it.
    /// </summary>
    public class FileSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed long; a boxed int or a null fails this cast.
            return new FileUtility().FormatFileSize((long)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: formatted text is never turned back into bytes.
            throw new NotSupportedException();
        }
    }
}
