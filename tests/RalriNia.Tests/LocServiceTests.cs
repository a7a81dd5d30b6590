/*
 * Checks the localized strings: a group title follows the UI culture, and every resource key the
 * source asks for exists in the Russian neutral resources and in English. The key list comes from
 * a regex over the src folder's .cs files for GetString calls with a literal key, plus the Title
 * and Desc keys that ConfigCleaner builds from each group's name.
 */
using RalriNia.Controller.Cleaners;
using RalriNia.Controller.Services;
using RalriNia.Model.Enums;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Xunit;

namespace RalriNia.Tests
{
    public class LocServiceTests
    {
        [Theory]
        [InlineData("ru", "Корзина")]
        [InlineData("en", "Recycle Bin")]
        public void GroupTitleIsInTheUICultureLanguage(string lang, string title)
        {
            // The culture is restored in finally so later tests do not inherit it.
            CultureInfo saved = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(lang);

                var recycle = new ConfigCleaner().GetGabageGroups().Single(x => x.Tag == EnumCleanerMenu.Recycle);

                Assert.Equal(title, recycle.TitleName);
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
            }
        }

        [Theory]
        [InlineData("")] // the neutral resources: Russian
        [InlineData("en")]
        public void EveryKeyTheCodeAsksForIsInTheLanguage(string lang)
        {
            // Climbs up from the test output folder until it reaches the one that holds
            // src/RalriNia.csproj.
            string src = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(src, "src", "RalriNia.csproj")))
                src = Path.GetDirectoryName(src.TrimEnd(Path.DirectorySeparatorChar));
            src = Path.Combine(src, "src");

            // Only keys passed as string literals are found; keys built at runtime are added by
            // the Concat below.
            var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"GetString\(""([^""]+)""\)"))
                .Select(match => match.Groups[1].Value)
                // ConfigCleaner asks for the group's name + "Title" and + "Desc".
                .Concat(new ConfigCleaner().GetGabageGroups().SelectMany(x => new[] { x.Name + "Title", x.Name + "Desc" }))
                .Distinct().ToList();

            // tryParents is false, so a key missing in English fails here instead of falling back
            // to the Russian neutral set.
            var resources = new ResourceManager("RalriNia.Localization.Strings", typeof(LocService).Assembly)
                .GetResourceSet(new CultureInfo(lang), true, false);

            // Guards against the regex silently matching nothing, which would let the check below
            // pass on an empty list.
            Assert.True(keys.Count > 70);
            // The key is passed as the message, so a failure names the missing key.
            Assert.All(keys, key => Assert.False(string.IsNullOrEmpty(resources.GetString(key)), key));
        }
    }
}
