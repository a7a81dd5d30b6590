/*
 * Builds the start screen for one cleaner category before a scan. The constructor picks a title, a
 * localized description, a list of option cards and an animation for the selected group's tag. It
 * then binds them to the header text, the options item control and both animation elements.
 * Starting the scan navigates to PageScaning with the same group and disables the main menu, which
 * the results page turns back on when the user returns to start. OptionContent is the item type
 * for the option cards.
 */
using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using static RalriNia.Controller.Services.LocService;

namespace RalriNia.View.Pages
{
    /// <summary>
    /// Логика взаимодействия для PageStart.xaml
    /// </summary>
    public partial class PageStart : Page
    {
        /// <summary>
        /// Kept so that the start button can pass the same group on to the scanning page.
        /// </summary>
        private GarbageGroup selectedGarbageGroup;

        public PageStart(GarbageGroup selectedGarbageGroup)
        {
            InitializeComponent();
            Unloaded += Page_Unloaded;
            this.selectedGarbageGroup = selectedGarbageGroup;

            // These defaults remain when the tag matches no case: empty texts, no option cards and
            // a default animation.
            string title = "";
            string description = "";
            AnimationStruct animation = new();
            List<OptionContent> options = new();

            // Five tags are handled here. Every case takes the title from the group itself, and
            // only the description, option texts, icons and animation differ between them.
            switch (selectedGarbageGroup.Tag)
            {
                case EnumCleanerMenu.WindowsTrash:
                    title = selectedGarbageGroup.TitleName;
                    description = GetString("WinTrashStartDesc");

                    // Three option cards; the localization keys follow the pattern category
                    // prefix, StartOpt, card number, then Name or Desc.
                    options = new()
                    {
                        new()
                        {
                            // Every icon in this switch uses the same 50 by 81 size; only the icon
                            // name changes.
                            OptionName = GetString("WinTrashStartOpt1Name"),
                            OptionDescription = GetString("WinTrashStartOpt1Desc"),
                            Icon = new() { Name = "ThumbsUp", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("WinTrashStartOpt2Name"),
                            OptionDescription = GetString("WinTrashStartOpt2Desc"),
                            Icon = new() { Name = "ClearJournal", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("WinTrashStartOpt3Name"),
                            OptionDescription = GetString("WinTrashStartOpt3Desc"),
                            Icon = new() { Name = "ClearError", Width=50, Height = 81 }
                        }
                    };

                    // The animation is loaded from an application resource by pack URI; the width
                    // stays 236 in every case while the height follows the asset, here 297.
                    animation = new()
                    {
                        Name = "pack://application:,,,/resources/assets/systemTrash.json",
                        Width = 236,
                        Height = 297,
                    };
                    break;
                case EnumCleanerMenu.Browsers:
                    title = selectedGarbageGroup.TitleName;
                    description = GetString("BrowsersStartDesc");
                    // Browsers also shows three cards, covering history, cache and cookies by icon
                    // name.
                    options = new()
                    {
                        new()
                        {
                            OptionName = GetString("BrowsersStartOpt1Name"),
                            OptionDescription = GetString("BrowsersStartOpt1Desc"),
                            Icon = new() { Name = "BrowserHistory", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("BrowsersStartOpt2Name"),
                            OptionDescription = GetString("BrowsersStartOpt2Desc"),
                            Icon = new() { Name = "CacheTrash", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("BrowsersStartOpt3Name"),
                            OptionDescription = GetString("BrowsersStartOpt3Desc"),
                            Icon = new() { Name = "CookieTrash", Width=50, Height = 81 }
                        }
                    };

                    // Square animation, 236 by 236.
                    animation = new()
                    {
                        Name = "pack://application:,,,/resources/assets/browsers.json",
                        Width = 236,
                        Height = 236,
                    };
                    break;
                case EnumCleanerMenu.Mails:
                    title = selectedGarbageGroup.TitleName;
                    description = GetString("MailsStartDesc");
                    // Mails shows only two option cards, not three.
                    options = new()
                    {
                        new()
                        {
                            OptionName = GetString("MailsStartOpt1Name"),
                            OptionDescription = GetString("MailsStartOpt1Desc"),
                            Icon = new() { Name = "SpaceSaving", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("MailsStartOpt2Name"),
                            OptionDescription = GetString("MailsStartOpt2Desc"),
                            Icon = new() { Name = "ThumbsUp", Width=50, Height = 81 }
                        },
                    };
                    // Animation size 236 by 256.
                    animation = new()
                    {
                        Name = "pack://application:,,,/resources/assets/mail.json",
                        Width = 236,
                        Height = 256,
                    };
                    break;
                case EnumCleanerMenu.Downloads:
                    title = selectedGarbageGroup.TitleName;
                    description = GetString("DownloadsStartDesc");
                    // Downloads shows three cards, reusing SpaceSaving and adding two icons used
                    // nowhere else in this switch.
                    options = new()
                    {
                        new()
                        {
                            OptionName = GetString("DownloadsStartOpt1Name"),
                            OptionDescription = GetString("DownloadsStartOpt1Desc"),
                            Icon = new() { Name = "SpaceSaving", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("DownloadsStartOpt2Name"),
                            OptionDescription = GetString("DownloadsStartOpt2Desc"),
                            Icon = new() { Name = "DataSecurity", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("DownloadsStartOpt3Name"),
                            OptionDescription = GetString("DownloadsStartOpt3Desc"),
                            Icon = new() { Name = "DataOrdering", Width=50, Height = 81 }
                        },
                    };

                    // Tallest animation of the five cases, at height 329.
                    animation = new()
                    {
                        Name = "pack://application:,,,/resources/assets/downloads.json",
                        Width = 236,
                        Height = 329,
                    };
                    break;
                case EnumCleanerMenu.Recycle:
                    title = selectedGarbageGroup.TitleName;
                    description = GetString("RecycleStartDesc");
                    // Two cards, reusing the icon names SpaceSaving and DataOrdering that the
                    // downloads case also uses.
                    options = new()
                    {
                        new()
                        {
                            OptionName = GetString("RecycleStartOpt1Name"),
                            OptionDescription = GetString("RecycleStartOpt1Desc"),
                            Icon = new() { Name = "SpaceSaving", Width=50, Height = 81 }
                        },
                        new()
                        {
                            OptionName = GetString("RecycleStartOpt2Name"),
                            OptionDescription = GetString("RecycleStartOpt2Desc"),
                            Icon = new() { Name = "DataOrdering", Width=50, Height = 81 }
                        },
                    };

                    // Same 236 by 297 size as the WindowsTrash case, but with a different asset.
                    animation = new()
                    {
                        Name = "pack://application:,,,/resources/assets/trash.json",
                        Width = 236,
                        Height = 297,
                    };
                    break;
            }

            // Assigned after the switch, so every tag, handled or not, sets these controls.
            tbHeader.Text = title;
            tbDescription.Text = description;
            // The item control renders one card per OptionContent; an empty list renders none.
            ControlOptionsContent.ItemsSource = options;
            // LottieAnimation and GridLottieAnimation get the same object, so both can bind to its
            // name and size.
            LottieAnimation.DataContext = animation;
            GridLottieAnimation.DataContext = animation;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the animation when the page leaves the navigation frame.
            LottieAnimation.StopAnimation();
        }

        private void btnStartClearing_Click(object sender, RoutedEventArgs e)
        {
            // Without a navigation host nothing happens, and the main menu stays enabled.
            if (NavigationService != null)
            {
                NavigationService.Navigate(new PageScaning(selectedGarbageGroup));
                MainWindow _mainWindow = (MainWindow)Window.GetWindow(this);
                // The menu is disabled after navigation is requested; PageScanningResults
                // re-enables it when the user goes back to start.
                _mainWindow.MainMenuSetEnableValue(false);
            }
        }
    }

    /// <summary>
    /// One option card: an icon with its name and size, plus a localized title and description, all
    /// filled in by the PageStart constructor.
    /// </summary>
    public class OptionContent
    {
        public MenuIcon Icon { get; set; }
        public string OptionName { get; set; }
        public string OptionDescription { get; set; }
    }
}
