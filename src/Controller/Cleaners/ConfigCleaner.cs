/*
 * Defines the program's cleaning groups and the interface languages it offers. Each group's title,
 * description and icon names come from its short name, and each group carries the cleaner types it
 * runs. The localized texts are read when a ConfigCleaner is built, so they follow the UI culture
 * set at startup. GetGabageGroups turns the descriptors into fresh GarbageGroup objects for a
 * scan, in list order; the runner then finds the types again by Tag.
 */
using RalriNia.Controller.Cleaners.Browsers;
using RalriNia.Controller.Cleaners.Mails;
using RalriNia.Controller.Cleaners.ServiceGarbage;
using RalriNia.Controller.Cleaners.WinDownloads;
using RalriNia.Controller.Cleaners.WinRecycle;
using RalriNia.Controller.Services;
using RalriNia.Model;
using RalriNia.Model.ComponentModel;
using RalriNia.Model.Enums;
using RalriNia.Model.Garbage;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalriNia.Controller.Cleaners
{
    /// <summary>
    /// The program's groups, one for each EnumCleanerMenu value, and the interface languages.
    /// </summary>
    public class ConfigCleaner
    {
        /// <summary>
        /// Language code => the language's own name.
        /// </summary>
        public readonly Dictionary<string, string> dictAvailableUILangs = new Dictionary<string, string>
        {
            { "ru", "Русский" },
            { "en", "English" },
        };

        /// <summary>
        /// The descriptor of each group with the cleaner types it runs; the smart scan runs the
        /// other groups.
        /// </summary>
        public readonly List<GroupMenu> groupMenus = new List<GroupMenu>
        {
            GetGroupMenu(EnumCleanerMenu.SmartScan, "SmartScan"),
            GetGroupMenu(EnumCleanerMenu.WindowsTrash, "WinTrash", typeof(WindowsTrash), typeof(WinExplorer)),
            GetGroupMenu(EnumCleanerMenu.Browsers, "Browsers", typeof(GoogleChrome), typeof(MicrosoftEdge), typeof(Opera), typeof(YandexBrowser), typeof(FireFox)),
            GetGroupMenu(EnumCleanerMenu.Mails, "Mails", typeof(Thunderbird), typeof(WindowsMail)),
            GetGroupMenu(EnumCleanerMenu.Downloads, "Downloads", typeof(DownloadsFolder)),
            GetGroupMenu(EnumCleanerMenu.Recycle, "Recycle", typeof(Recycle)),
        };

        /// <summary>
        /// All keys come from name: for "Browsers" they are "BrowsersTitle", "BrowsersDesc",
        /// "BrowsersIcon" and "HoverBrowsersIcon", and a missing resource shows the key itself.
        /// SmartScan passes no types, so its list is empty.
        /// </summary>
        private static GroupMenu GetGroupMenu(EnumCleanerMenu tag, string name, params Type[] types)
        {
            return new GroupMenu()
            {
                Name = name,
                TitleName = LocService.GetString(name + "Title"),
                Description = LocService.GetString(name + "Desc"),
                Image = new MenuIcon() { Name = name + "Icon", Width = 24, Height = 24 },
                HoverImage = new MenuIcon() { Name = "Hover" + name + "Icon", Width = 24, Height = 24 },
                Tag = tag,
                types = types.ToList()
            };
        }

        /// <summary>
        /// Every call builds new GarbageGroup objects, so one scan's results never share nodes with
        /// another's. The cleaner types are left out; callers look them up in groupMenus by Tag.
        /// </summary>
        public List<GarbageGroup> GetGabageGroups()
        {
            return groupMenus.Select(x => new GarbageGroup()
            {
                Name = x.Name,
                TitleName = x.TitleName,
                Description = x.Description,
                Icon = x.Image,
                HoverIcon = x.HoverImage,
                Tag = x.Tag
            }).ToList();
        }
    }
}
