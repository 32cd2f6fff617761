/*
 * Feature maps an entry from the features request onto the WhatsNew table, and
 * FeatureJsonConverter makes Json.NET build it through the JObject constructor. The constructor
 * prefers displaytitle over title and gives a date that is not a Date token the value MinValue. It
 * reads the large and xlarge image URLs only when images is an object, and it swallows every
 * failure, returning a partly filled Feature.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("WhatsNew")]
	public class Feature : BaseDto<int>
	{
        public int Id { get; set; }
	    public string Type { get; set; }
        
		public DateTime Date { get; set; }
        
		public string FeatureTypeId { get; set; }
		public string Title { get; set; }
		public string Assetid { get; set; }
		public string CollectionId { get; set; }
		public string AssetTypeId { get; set; }
		public string Thumbnail { get; set; }
		public string Image { get; set; }
		public string SortOrder { get; set; }


		/// <summary>
		/// The taxonid field is requested but not read by the constructor; the images field becomes
		/// Thumbnail and Image.
		/// </summary>
		public override string RequestJSONString()
		{ return "features?select=id,date,featuretypeid,type,title,displaytitle,assetid,collectionid,taxonid,assettypeid,sortorder,images&dateformat=RFC3339&returndescriptions=false&"; }

		public Feature()
		{
		}

		public Feature(JObject json)
		{
			try
			{
				Id = json["id"].Value<int>();
				// When neither displaytitle nor title is a string, Title stays null.
				if (json["displaytitle"] != null && json["displaytitle"].Type == JTokenType.String)
				{
					Title = json["displaytitle"].Value<string>();
				}
				else if (json["title"] != null && json["title"].Type == JTokenType.String)
				{
					Title = json["title"].Value<string>();
				}
				if (json["date"] != null && json["date"].Type == JTokenType.Date)
				{
					Date = json["date"].Value<DateTime>();
				}
				else
				{
					Date = DateTime.MinValue;
				}

				CollectionId = json["collectionid"].Value<string>();
				Assetid = json["assetid"].Value<string>();
				Type = json["type"].Value<string>();
				FeatureTypeId = json["featuretypeid"].Value<string>();
				AssetTypeId = json["assettypeid"].Value<string>();
				// The sort order is kept as a string, not parsed as a number.
				SortOrder = json["sortorder"].Value<string>();

				// An images array, such as an empty [], ends construction with both image URLs
				// null. A missing images key throws into the outer catch after the other fields
				// are set.
				if (json["images"].Type == JTokenType.Array)
					return;

				// An images value that is not an object, such as a string, fails the cast and is
				// ignored here.
				try
				{
					JObject images = (JObject)json["images"];
					if (images != null && images.HasValues)
					{
						JToken descriptor = "";

						if (images.TryGetValue("large", out descriptor))
						{
							Thumbnail = (string)descriptor;
						}

						if (images.TryGetValue("xlarge", out descriptor))
						{
							Image = (string)descriptor;
						}
					}
				}
				catch (Exception)
				{

				}
			}
			catch (Exception)
			{

			}
		}

	}

	public class FeatureJsonConverter : JsonConverter
	{
		public FeatureJsonConverter()
		{

		}

		public override bool CanConvert(Type objectType)
		{
			// Accepts Feature and any type assignable to it.
			return typeof(Feature).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
		}

		public override object ReadJson(
						JsonReader reader,
						Type objectType,
						object existingValue,
						JsonSerializer serializer)
		{
			var json = JObject.Load(reader);
			return new Feature(json);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Serializing a Feature through this converter throws.
			throw new NotSupportedException();
		}
	}
}
