using RalriNia.Model.ComponentModel;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace RalriNia.View.Themes
{
    /// <summary>
    /// Turns a MenuIcon (or an icon name) into its image, resources/icons/{Name}.png; null gives no image.
    /// </summary>
    public class IconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value is MenuIcon icon ? icon.Name : value as string;
            if (string.IsNullOrEmpty(name))
                return null;

            return new BitmapImage(new Uri($"pack://application:,,,/resources/icons/{name}.png"));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
