using RalriNia.Controller.Utilities;
using RalriNia.Model;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using SortingComponent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RalriNia.View.Pages
{
    /// <summary>
    /// The tree of a scan's result with a check box on each node. It binds the live groups, whose
    /// check states may still change after it is built.
    /// </summary>
    public partial class PageResultDetails : Page
    {
        private List<GarbageGroup> garbageGroups;
        private bool IsSmartScan;
        private SortViewModel sortViewModel;
        /// <summary>
        /// The choice the check states follow; the scan sets the recommended values.
        /// </summary>
        private EnumMenuCheck menuCheck = EnumMenuCheck.Recommended;
        /// <summary>
        /// The check states the user set by hand, kept when another choice replaces them.
        /// </summary>
        private Dictionary<GarbageBase, bool?> userChoice = new Dictionary<GarbageBase, bool?>();

        /// <summary>
        /// True once the page has been shown; it is never reset.
        /// </summary>
        public bool PageIsLoaded { get; private set; }

        public PageResultDetails(List<GarbageGroup> garbageGroups, bool IsSmartScan)
        {
            InitializeComponent();
            this.garbageGroups = garbageGroups;
            this.IsSmartScan = IsSmartScan;
            TreeResult.ItemsSource = garbageGroups;

            sortViewModel = new SortViewModel()
            {
                SortGroups = new()
                {
                    new() { Title = "По размеру", SortField = SortField.TotalSize },
                    new() { Title = "По имени", SortField = SortField.Name },
                },
                SortOptions = new()
                {
                    new() { Title = "По убыванию", SortOrder = SortOrder.Descending },
                    new() { Title = "По возрастанию", SortOrder = SortOrder.Ascending },
                },
            };
            cbSortGroup.ItemsSource = sortViewModel.SortGroups;
            cbSortOption.ItemsSource = sortViewModel.SortOptions;
            cbSortGroup.SelectedIndex = 0;
            cbSortOption.SelectedIndex = 0;

            // Wired after the first selection, so that it changes no check state.
            cbMenuCheck.SelectedIndex = (int)menuCheck;
            cbMenuCheck.SelectionChanged += cbMenuCheck_SelectionChanged;

            Loaded += PageResultDetails_Loaded;
        }

        private void PageResultDetails_Loaded(object sender, RoutedEventArgs e)
        {
            PageIsLoaded = true;
            UpdateTotalSize();
        }

        private void UpdateTotalSize()
        {
            tbTotalSize.Text = new FileUtility().FormatFileSize(garbageGroups.Sum(x => x.TotalSize));
            // As on the results page, clearing is offered only while something is selected.
            btnClear.IsEnabled = garbageGroups.Sum(x => x.CountIsCheckedOrNullItems) > 0;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = (CheckBox)sender;
            var item = (GarbageBase)checkBox.DataContext;

            var garbageUtility = new GarbageUtility();
            garbageUtility.ChangeChildStatus(item, checkBox.IsChecked == true);
            garbageUtility.ChangeParentStatus(item);

            // Set first, so that the selection change below applies nothing.
            menuCheck = EnumMenuCheck.UserChoice;
            cbMenuCheck.SelectedIndex = (int)EnumMenuCheck.UserChoice;
            UpdateTotalSize();
        }

        private void cbMenuCheck_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var newMenuCheck = (EnumMenuCheck)cbMenuCheck.SelectedIndex;
            if (newMenuCheck == menuCheck)
                return;

            if (menuCheck == EnumMenuCheck.UserChoice)
                userChoice = GetAllItems(garbageGroups).ToDictionary(x => x, x => x.IsChecked);
            menuCheck = newMenuCheck;

            var garbageUtility = new GarbageUtility();
            switch (menuCheck)
            {
                case EnumMenuCheck.AllIsChecked:
                    garbageGroups.ForEach(x => garbageUtility.ChangeChildStatus(x, true));
                    break;
                case EnumMenuCheck.AllIsNotChecked:
                    garbageGroups.ForEach(x => garbageUtility.ChangeChildStatus(x, false));
                    break;
                case EnumMenuCheck.Recommended:
                    garbageUtility.SetItemsToRecommendedValues(garbageGroups, IsSmartScan);
                    break;
                case EnumMenuCheck.UserChoice:
                    foreach (var pair in userChoice)
                        pair.Key.IsChecked = pair.Value;
                    break;
            }
            UpdateTotalSize();
        }

        private IEnumerable<GarbageBase> GetAllItems(IEnumerable<GarbageBase> items)
        {
            return items.SelectMany(x => GetAllItems(x.GetChild ?? new List<GarbageBase>()).Prepend(x));
        }

        #region Sorting
        private void cbSort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            sortViewModel.SelectedGroup = (SortGroup)cbSortGroup.SelectedItem;
            sortViewModel.SelectedOption = (SortOption)cbSortOption.SelectedItem;
            if (sortViewModel.SelectedGroup != null && sortViewModel.SelectedOption != null)
                ApplySort(TreeResult);
        }

        /// <summary>
        /// The children of a node are sorted when it is expanded, as its items are shown then.
        /// </summary>
        private void TreeResult_Expanded(object sender, RoutedEventArgs e)
        {
            ApplySort((ItemsControl)e.OriginalSource);
        }

        /// <summary>
        /// Sorts the items of the level and of every level below that is already built.
        /// </summary>
        private void ApplySort(ItemsControl itemsControl)
        {
            if (itemsControl.ItemsSource == null)
                return;

            var view = (ListCollectionView)CollectionViewSource.GetDefaultView(itemsControl.ItemsSource);
            view.CustomSort = Comparer<object>.Create((x, y) => CompareItems((GarbageBase)x, (GarbageBase)y));

            foreach (var item in itemsControl.Items)
            {
                if (itemsControl.ItemContainerGenerator.ContainerFromItem(item) is ItemsControl container)
                    ApplySort(container);
            }
        }

        private int CompareItems(GarbageBase x, GarbageBase y)
        {
            var result = sortViewModel.SelectedGroup.SortField == SortField.TotalSize
                ? x.TotalSize.CompareTo(y.TotalSize)
                : string.Compare(x.TitleName ?? x.Name, y.TitleName ?? y.Name, StringComparison.CurrentCulture);

            return sortViewModel.SelectedOption.SortOrder == SortOrder.Ascending ? result : -result;
        }
        #endregion

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Back to the results or the finish page it came from; the main menu stays disabled.
            NavigationService?.GoBack();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            NavigationService?.Navigate(new PageClearing(garbageGroups, IsSmartScan));
        }
    }
}
