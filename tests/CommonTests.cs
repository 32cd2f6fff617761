/*
 * Checks shared helpers that need no device: query-string building, Unix time conversion, and how
 * Settings clears and restores per-user values and judges built content valid. Each test starts
 * from the fresh HOME that TestHome gives, so Settings starts from its defaults, which the first
 * content check relies on.
 */
using System;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using Xunit;

namespace SurgeonApp.Tests
{
    public class CommonTests : TestHome
    {
        [Fact]
        public void QueryStringDropsEmptyValuesAndEncodesTheRest()
        {
            // The empty page value must vanish, and the comma and space in q must become %2C and
            // +, as the asserted string shows.
            var parameters = new UrlParameters { ["q"] = "knee, hip", ["page"] = "", ["perpage"] = "10" };

            Assert.Equal("assets?q=knee%2C+hip&perpage=10", parameters.ToQueryString("assets"));
        }

        [Fact]
        public void UnixTimeConvertsBothWays()
        {
            var date = new DateTime(2024, 3, 1, 12, 30, 0, DateTimeKind.Utc);

            Assert.Equal(1709296200L, date.ToUnixTime());
            Assert.Equal(date, 1709296200L.FromUnixTime());
        }

        [Fact]
        public void SignOutKeepsEachUsersPreferencesForTheirNextSignIn()
        {
            Settings.User = new User { id = "7", country = "US", username = "a@b.example" };
            Settings.VideoQuality = "h264-high-720";
            Settings.AuthenticationToken = "token";

            // Clearing drops the token and puts the quality back to another value, yet the user's
            // choice must return once the same user, with the same id, is set again.
            Settings.ClearUserSettings();
            Assert.Equal(string.Empty, Settings.AuthenticationToken);
            Assert.NotEqual("h264-high-720", Settings.VideoQuality);

            Settings.User = new User { id = "7", country = "US", username = "a@b.example" };
            Assert.Equal("h264-high-720", Settings.VideoQuality);
        }

        [Fact]
        public void ContentIsValidOnlyForTheCurrentVersionAndLocale()
        {
            Assert.False(Settings.IsContentValid());

            // Content is valid once the build version matches the current content version;
            // changing the locale afterwards invalidates it again, so validity depends on both.
            Settings.ContentBuildVersion = Settings.ContentVersion;
            Assert.True(Settings.IsContentValid());

            Settings.Locale = "de";
            Assert.False(Settings.IsContentValid());
        }
    }
}
