/*
 * Tree view item keyed to its own default style, whose Style comes from a shared resource.
 */
using System.CodeDom;
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Themes
{
    public class CustomTreeViewItem : TreeViewItem
    {
        static CustomTreeViewItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomTreeViewItem), new FrameworkPropertyMetadata(typeof(CustomTreeViewItem)));
        }
        public CustomTreeViewItem()
        {
            // A dynamic reference, so replacing the resource later restyles existing items.
            this.SetResourceReference(FrameworkElement.StyleProperty, "CustomTreeViewStyle");
        }
    }
}
