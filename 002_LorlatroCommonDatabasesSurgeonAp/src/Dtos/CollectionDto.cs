/*
 * Collection maps a server collection record onto the collections table, and keeps its member
 * asset ids and taxa ids in lists that are not stored there. The JObject constructor reads each
 * field with type checks and defaults. It turns the collectionassets and collectiontaxa arrays
 * into CollectionAsset and CollectionTaxa rows that carry the collection's Id.
 * CollectionJsonConverter routes Json.NET deserialization through that constructor and does not
 * support writing. UrlParameters asks the server to include assets and taxa so that those arrays
 * are present.
 */
using Newtonsoft.Json;
using Lorlatro.Common.Models;
using SQLite;
using Lorlatro.Common.Dtos;
using Lorlatro.Common.Databases.SurgeonApp.Dtos;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;
using System;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	[TableAttribute("collections")]
	public class Collection : BaseDto<string>
	{
		[Column("id")]
		public string Id { get; set; }

		[Column("title")]
		public string Title { get; set; }

		[Column("creationdate")]
		public DateTime CreationDate { get; set; }

		[Column("editdate")]
		public DateTime EditDate { get; set; }

		[Column("url")]
		public string Url { get; set; }

		[Column("thumbnail")]
		public string ThumbnailUrl { get; set; }

		[Column("image")]
		public string ImageUrl { get; set; }

		[Column("content")]
		public string Description { get; set; }

		[Column("weight")]
		public double? Weight { get; set; }

		[Column("shared")]
		public int Shared { get; set; }

		[Column("curated")]
		public int Curated { get; set; }

		/// <summary>
		/// Filled only by the JSON constructor; the stored row does not hold it, so it is null on
		/// rows read back from the table.
		/// </summary>
		[Ignore]
		public List<CollectionAsset> CollectionAssets { get; set; }

		[Ignore]
		public List<CollectionTaxa> CollectionTaxa { get; set; }

		public Collection()
		{ }

		public Collection(JObject json)
		{
			// Any failure is swallowed without logging, and the Collection is returned partly
			// filled.
			try
			{
				Id = json["id"].Value<string>();
				// The title comes from the collectiontitle key, not title.
				Title = json["collectiontitle"].Value<string>();
				if (json["creationdate"] != null && json["creationdate"].Type == JTokenType.Date)
				{
					CreationDate = json["creationdate"].Value<DateTime>();
				}
				else
				{
					CreationDate = DateTime.MinValue;
				}
				if (json["editdate"] != null && json["editdate"].Type == JTokenType.Date)
				{
					EditDate = json["editdate"].Value<DateTime>();
				}
				else
				{
					EditDate = DateTime.MinValue;
				}

				// A missing or non-string description gives an empty string rather than null.
				if (json["collectiondescription"] != null && json["collectiondescription"].Type == JTokenType.String)
				{
					Description = json["collectiondescription"].ToString();
				}
				else 
				{ 
					Description = string.Empty;
				}

				if (json["url"] != null && json["url"].Type == JTokenType.String)
				{
					Url = json["url"].Value<string>();
				}

				// Starts at 0, so a missing or non-numeric weight gives 0 rather than null; an
				// integer 3 gives 3.0.
				Weight = 0;
				if (json["weight"] != null)
				{
					if (json["weight"].Type == JTokenType.Integer)
					{
						Weight = json["weight"].Value<int>();
					}
					else if (json["weight"].Type == JTokenType.Float)
					{
						Weight = json["weight"].Value<double>();
					}
				}

				// An Integer token is converted through its string form; anything else gives 0.
				if (json["shared"] != null && json["shared"].Type == JTokenType.Integer)
				{
					Shared = Convert.ToInt32(json["shared"].Value<string>());
				}
				else
				{
					Shared = 0;
				}

				// Every Collection built from JSON is marked curated.
				Curated = 1;

				// An "image" that is not an object is read as no image.
				JObject images = json["image"] as JObject;
				JToken descriptor;

				// "large" fills ThumbnailUrl and "xlarge" fills ImageUrl; an empty image object
				// sets neither.
				if (images != null && images.HasValues)
				{
					descriptor = "";

					if (images.TryGetValue("large", out descriptor))
					{
						ThumbnailUrl = descriptor.ToString();
					}

					if (images.TryGetValue("xlarge", out descriptor))
					{
						ImageUrl = descriptor.ToString();
					}

				}


				CollectionAssets = new List<CollectionAsset>();
				// Each element becomes one CollectionAsset with this Id. A missing key or an
				// element that is not a plain value throws into the catch, which leaves
				// CollectionTaxa null.
				foreach (JValue jasset in JArray.Parse(json["collectionassets"].ToString()))
				{
					CollectionAsset newAsset = new CollectionAsset();
					newAsset.CollectionId = Id;
					newAsset.AssetId = jasset.ToString();

					CollectionAssets.Add(newAsset);
				}

				this.CollectionTaxa = new List<CollectionTaxa>();
				// The same rule applies to taxa, each element giving one CollectionTaxa with this
				// Id.
				foreach (JValue jtaxa in JArray.Parse(json["collectiontaxa"].ToString()))
				{
					CollectionTaxa newTaxa = new CollectionTaxa();
					newTaxa.CollectionId = Id;
					newTaxa.TaxaId = jtaxa.ToString();

					CollectionTaxa.Add(newTaxa);
				}

			}
			catch (Exception)
			{
			}
		}

		public override string RequestJSONString()
		{
			return "collections";
		}

		/// <summary>
		/// A new set is built on each get; includeassets and includetaxa make the server send the
		/// arrays that the constructor parses.
		/// </summary>
		public UrlParameters UrlParameters
		{

			get
			{
				UrlParameters retVal = new UrlParameters();
				retVal.Add("includeassets", "true");
				retVal.Add("includetaxa", "true");
				retVal.Add("dateformat", "RFC3339");
				return retVal;
			}
		}
	}

	public class CollectionJsonConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			// Accepts Collection and any type assignable to it.
			return typeof(Collection).GetTypeInfo().IsAssignableFrom(objectType.GetTypeInfo());
		}

		public override object ReadJson(
						JsonReader reader,
						Type objectType,
						object existingValue,
						JsonSerializer serializer)
		{
			var json = JObject.Load(reader);
			return new Collection(json);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// Serializing a Collection through this converter throws.
			throw new NotSupportedException();
		}
	}

}
