/*
 * Tests for the start page's content check and the plist settings reader, each run on a fresh HOME
 * so the settings begin empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Data;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.ViewModels;
using Xunit;

namespace SurgeonApp.Tests
{
    public class ViewModelTests : TestHome
    {
        [Fact]
        public void ContentIsValidOnlyWhenBuiltForThisVersionAndLocale()
        {
            // Null arguments are enough here, as only IsContentValid is read, and it follows
            // Settings.
            var startPage = new StartPageViewModel(null, null);
            // A matching version alone is not enough: with no build date set yet, the content
            // still counts as invalid.
            Settings.ContentBuildVersion = Settings.ContentVersion;
            Assert.False(startPage.IsContentValid);

            Settings.ContentBuildDate = DateTime.Now;
            Assert.True(startPage.IsContentValid);

            // A different build version makes it invalid again, even with the date set.
            Settings.ContentBuildVersion = "2.5";
            Assert.False(startPage.IsContentValid);
        }

        [Fact]
        public void SettingsPlistReadsNestedDictionariesAndArrays()
        {
            var path = Path.Combine(Home, "settings.xml");
            File.WriteAllText(path, @"<?xml version=""1.0"" encoding=""UTF-8""?>
<plist version=""1.0""><dict>
  <key>UserTypeByUserGroup</key>
  <array><dict><key>id</key><string>default</string><key>assettypefilters</key><dict><key>t1</key><integer>2</integer></dict></dict></array>
  <key>ratio</key><real>1.5</real>
  <key>enabled</key><true/>
</dict></plist>");

            var plist = new PList(path);

            var entry = plist["UserTypeByUserGroup"][0];
            Assert.Equal("default", entry["id"]);
            Assert.Equal(2, entry["assettypefilters"]["t1"]);
            // The real element is expected back as a float, hence 1.5f rather than 1.5.
            Assert.Equal(1.5f, plist["ratio"]);
            Assert.True(plist["enabled"]);
        }
    }
}
