/*
 * Gives this tree CustomTreeViewItem containers for its top-level items; an item that already is a
 * CustomTreeViewItem is shown as its own container.
 */
using System.Windows;
using System.Windows.Controls;

namespace RalriNia.View.Themes
{
    /// <summary>
    /// A TreeView whose top-level items are CustomTreeViewItem.
    /// </summary>
    public class CustomTreeView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CustomTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CustomTreeViewItem;
        }
    }
}
