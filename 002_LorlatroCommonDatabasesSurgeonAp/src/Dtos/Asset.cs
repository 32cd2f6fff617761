/*
 * Asset maps a server asset record onto a row of the Assets table. Its JObject constructor reads
 * each field with type checks and fallbacks, and builds a stream URL and a download URL from a
 * base URL, a country and a default rendition id. AssetJsonConverter holds those three values so
 * that Json.NET deserialization creates each Asset through that constructor; writing is not
 * supported. UrlParameters supplies the fixed query values used when fetching assets.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;
using System.Collections.Generic;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("Assets")]
	public class Asset : BaseDto<string>
	{
		public string Id { get; set; }
		public string RenditionId { get; set; }
		public double FileSize { get; set; }
		public int Duration { get; set; }
		public string LiteratureNumber { get; set; }
		public string BaseSixtyFourId { get; set; }
		public string Hash { get; set; }
		/// <summary>
		/// Stored in column assetfiletypeid; the constructor compares it with the AssetTypeEnum
		/// audio code to choose which rendition goes into the built URLs.
		/// </summary>
		[Column("assetfiletypeid")]
		public string FileType { get; set; }
		public string Title { get; set; }
		[Column("fixedtitle")]
		public string FixedTitle { get; set; }
		public string LocaleId { get; set; }
		public DateTime RevisionDate { get; set; }
		[Column("ThumbnailJPG")]
		public string ThumbnailUrl { get; set; }
		[Column("ThumbnailLargeJPG")]
		public string ImageUrl { get; set; }
		[Column("thumbnailPNG")]
		public string ImageXLUrl { get; set; }
		[Column("downloadUrl")]
		public string DownloadUrl { get; set; }

		/// <summary>
		/// LocalUrl and DownloadStatus are not stored in the table, and the JSON constructor never
		/// sets them.
		/// </summary>
		[Ignore]
		public string LocalUrl { get; set; }

		[Ignore]
		public int DownloadStatus { get; set; }

		[Column("streamUrl")]
		public string StreamUrl { get; set; }
		[Column("url")]
		public string WebsiteUrl { get; set; }
		public string Content { get; set; }
		public double? Weight { get; set; }
		[Column("actualsizescale")]
		public double ActualSizeScale { get; set; } = 0.2;

		public Asset()
		{ }

		public Asset(JObject json, string baseUrl, string country, string defaultRenditionid)
		{
			try
			{
				Id = json["id"].Value<string>();
				Title = json["title"].Value<string>();
				FixedTitle = json["fixedtitle"].Value<string>();
				// A revisiondate that Json.NET did not parse as a Date token, or a missing one,
				// gives DateTime.MinValue.
				if (json["revisiondate"] != null && json["revisiondate"].Type == JTokenType.Date)
				{
					RevisionDate = json["revisiondate"].Value<DateTime>();
				}
				else
				{
					RevisionDate = DateTime.MinValue;
				}
				// Only an Integer token is read, and it is converted through its string form;
				// otherwise Duration stays 0.
				if (json["duration"] != null && !string.IsNullOrEmpty(json["duration"].Value<string>()) && json["duration"].Type == JTokenType.Integer)
				{
					Duration = Convert.ToInt32(json["duration"].Value<string>());
				}
				// Only a Float token is read, so an integer file size such as 1024 leaves FileSize
				// at 0.
				if (json["filesize"] != null && json["filesize"].Type == JTokenType.Float)
				{
					FileSize = json["filesize"].Value<double>();
				}
				if (json["actualsizescale"] != null && json["actualsizescale"].Type == JTokenType.Float)
				{
					ActualSizeScale = json["actualsizescale"].Value<double>();
				}

				double d;
				// A null or empty weight gives null, a parsable one such as "2.5" gives 2.5, and
				// any other text gives 0.
				if (json["weight"].ToString() == string.Empty)
				{
					Weight = null; 
				}
				else if (double.TryParse(json["weight"].ToString(), out d))
				{
					Weight = d;
				}
				else
				{
					Weight = 0; 
				}
				FileType = json["assetfiletypeid"].Value<string>();
				RenditionId = json["renditionid"].Value<string>();
				LiteratureNumber = json["literaturenumber"].Value<string>();
				BaseSixtyFourId = json["basesixtyfourid"].Value<string>();
				Hash = json["hash"].Value<string>();
				Content = json["content"].Value<string>();
				LocaleId = json["localeid"].Value<string>();
				WebsiteUrl = json["url"].Value<string>();
				JToken descriptor = "";
				// Keys "256", "512" and "1024" fill ThumbnailUrl, ImageUrl and ImageXLUrl; a size
				// that is absent leaves its property null.
				IDictionary<string, JToken> thumbnails = (JObject)json["thumbnails"];
				if (thumbnails != null)
				{
					if (thumbnails.TryGetValue("256", out descriptor))
					{
						ThumbnailUrl = (string)descriptor;
					}

					if (thumbnails.TryGetValue("512", out descriptor))
					{
						ImageUrl = (string)descriptor;
					}
					if (thumbnails.TryGetValue("1024", out descriptor))
					{
						ImageXLUrl = (string)descriptor;
					}
				}

				// The stream link differs from the download link only by quality=high. With Id
				// "A1" and country "US" it ends with
				// "assets/A1/download?cdn=false&quality=high&currentCountry=US".
				var temp = new System.Text.StringBuilder(baseUrl);
				temp.AppendFormat("assets/{0}/download?cdn=false&quality=high&currentCountry={1}",
					Id,
					country);
				// Audio assets keep their own RenditionId and all other types use
				// defaultRenditionid; for example FileType "vid" with RenditionId "r1" and default
				// "d" appends "&rendition=d". No rendition parameter is added when RenditionId is
				// empty.
				if (!string.IsNullOrEmpty(RenditionId))
				{
					temp.AppendFormat("&rendition={0}",
						FileType == Dtos.AssetTypeEnum.AKAssetFileTypeAudio ? RenditionId : defaultRenditionid);
				}
				StreamUrl = temp.ToString();
				temp.Clear();

				// Same link as StreamUrl but without quality=high, so the rendition rule above is
				// repeated here.
				temp = new System.Text.StringBuilder(baseUrl);
				temp.AppendFormat("assets/{0}/download?cdn=false&currentCountry={1}",
					Id,
					country);
				if (!string.IsNullOrEmpty(RenditionId))
				{
					temp.AppendFormat("&rendition={0}",
						FileType == Dtos.AssetTypeEnum.AKAssetFileTypeAudio ? RenditionId : defaultRenditionid);
				}
				DownloadUrl = temp.ToString();
				temp.Clear();
				temp = null;

			}
			catch (Exception ex)
			{
				// The error is logged and the Asset is returned partly filled: fields set before
				// the failure keep their values and later ones stay at their defaults.
				Helpers.Logging.Shared.Error(ex);
			}
		}

		public override string RequestJSONString()
		{
			return "assets";
		}

		/// <summary>
		/// A new set is built on each get; select names the fields the JSON constructor reads, and
		/// filetypes asks for six of the AssetTypeEnum codes.
		/// </summary>
		public UrlParameters UrlParameters
		{
			get
			{
				UrlParameters retVal = new UrlParameters();
				retVal.Add("renditionid", "h264-baseline-270-high");
				retVal.Add("dateformat", "RFC3339");
				retVal.Add("select", "data,filesize,hash,id,title,fixedtitle,content,assetfiletypeid,basesixtyfourid,duration,literaturenumber,localeid,renditionid,revisiondate,url,weight,thumbnails");
				retVal.Add("filetypes", "aud,doc,pdf,ppt,vid,xls");
				retVal.Add("v", "2");
				return retVal;
			}
		}
	}

	/// <summary>
	/// Lets Json.NET build Assets with the base URL, country and default rendition given at
	/// construction.
	/// </summary>
	public class AssetJsonConverter : JsonConverter
	{
		private string baseUrl;
		private string country;
		private string defaultRenditionid;

		public AssetJsonConverter(string baseUrl, string country, string defaultRenditionid)
		{
			this.baseUrl = baseUrl;
			this.country = country;
			this.defaultRenditionid = defaultRenditionid;
		}

		public override bool CanConvert(Type objectType)
		{
			// Accepts Asset and any type assignable to it.
			return typeof(Asset).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
		}

		public override object ReadJson(
						JsonReader reader,
						Type objectType,
						object existingValue,
						JsonSerializer serializer)
		{
			var json = JObject.Load(reader);
			return new Asset(json, baseUrl, country, defaultRenditionid);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Serializing an Asset through this converter throws.
			throw new NotSupportedException();
		}
	}
}
