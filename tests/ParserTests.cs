/*
 * Checks how the Asset, Feature and Collection types read their properties from JSON objects. Each
 * test parses a literal JSON object, passes it to a constructor and asserts on the properties that
 * result. AssetJson builds one asset row with a chosen file type, so the first test can compare a
 * video row with an audio row given the same base URL, country and rendition.
 */
using System.Linq;
using Lorlatro.Common.Databases.SurgeonApp.Dtos;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SurgeonApp.Tests
{
    /// <summary>The content rows as the content build reads them from the server's JSON.</summary>
    public class ParserTests
    {
        /// <summary>
        /// The "256" thumbnail becomes ThumbnailUrl and the "512" thumbnail becomes ImageUrl, as
        /// the asserts below show.
        /// </summary>
        static JObject AssetJson(string fileType) => JObject.Parse($@"{{
            ""id"": ""a1"", ""title"": ""Knee"", ""fixedtitle"": ""Knee"", ""revisiondate"": ""2024-01-02T00:00:00Z"",
            ""duration"": 61, ""filesize"": 1.5, ""weight"": ""2"", ""assetfiletypeid"": ""{fileType}"", ""renditionid"": ""own-rendition"",
            ""literaturenumber"": ""LN1"", ""basesixtyfourid"": ""YTE="", ""hash"": ""h"", ""content"": ""c"", ""localeid"": ""en"",
            ""url"": ""http://site/a1"", ""thumbnails"": {{ ""256"": ""t.png"", ""512"": ""i.png"" }} }}");

        [Fact]
        public void AssetLinksCarryTheChosenRenditionExceptForAudio()
        {
            var video = new Asset(AssetJson("vid"), "http://api/", "US", "h264-high-720");
            var audio = new Asset(AssetJson("aud"), "http://api/", "US", "h264-high-720");

            // The video stream link adds quality=high and uses the rendition passed to the
            // constructor.
            Assert.Equal("http://api/assets/a1/download?cdn=false&quality=high&currentCountry=US&rendition=h264-high-720", video.StreamUrl);
            // The audio link has no quality parameter and uses the row's own renditionid instead
            // of the one passed in.
            Assert.Equal("http://api/assets/a1/download?cdn=false&currentCountry=US&rendition=own-rendition", audio.DownloadUrl);
            Assert.Equal(61, video.Duration);
            Assert.Equal("t.png", video.ThumbnailUrl);
            Assert.Equal("i.png", video.ImageUrl);
        }

        [Fact]
        public void FeatureTitleFallsBackToTheTitleWhenNoDisplayTitle()
        {
            var feature = new Feature(JObject.Parse(@"{ ""id"": 3, ""title"": ""Plain"", ""collectionid"": null, ""assetid"": ""a1"",
                ""type"": ""asset"", ""featuretypeid"": ""1"", ""assettypeid"": ""t"", ""sortorder"": ""1"", ""images"": [] }"));

            Assert.Equal(3, feature.Id);
            // The row has no display-title field, so Title falls back to "title".
            Assert.Equal("Plain", feature.Title);
            Assert.Equal("a1", feature.Assetid);
        }

        [Fact]
        public void CollectionLinksItsAssetsAndTaxa()
        {
            var collection = new Collection(JObject.Parse(@"{ ""id"": ""c1"", ""collectiontitle"": ""Hips"", ""weight"": 1.5,
                ""collectionassets"": [""a1"", ""a2""], ""collectiontaxa"": [""x1""] }"));

            Assert.Equal("Hips", collection.Title);
            Assert.Equal(new[] { "a1", "a2" }, collection.CollectionAssets.Select(a => a.AssetId));
            // Every link carries the owning collection's id, here "c1".
            Assert.All(collection.CollectionAssets, a => Assert.Equal("c1", a.CollectionId));
            Assert.Equal("x1", collection.CollectionTaxa.Single().TaxaId);

            // This row has an empty image array and no weight, and its asset and taxa links must
            // still be read.
            var withoutImage = new Collection(JObject.Parse(@"{ ""id"": ""c2"", ""collectiontitle"": ""Knees"", ""image"": [],
                ""collectionassets"": [""a3""], ""collectiontaxa"": [""x2""] }"));
            Assert.Equal("a3", withoutImage.CollectionAssets.Single().AssetId);
            Assert.Equal("x2", withoutImage.CollectionTaxa.Single().TaxaId);
        }
    }
}
