/*
 * Describes a downloadable or streamable asset that is stored in SQLite and shown in lists.
 * Column-mapped properties hold the raw data, and [Ignore] properties derive display text, titles,
 * dates, durations and sizes; several of these cache their string on first read. Local storage
 * paths come from an IDevice resolved from the service locator when the item is built. Each path
 * combines the device folder for the file type, the Id, and a file name escaped from the title.
 */
using System;
using System.IO;
using SQLite;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using Lorlatro.Common.Helpers;

namespace Lorlatro.Common.Models
{
	public class AssetItem : AssetListItem, IDisplayable, IItem, IDownloadedItem, IDownloadable, IAnalyticsResourceAsset
	{
		/// <summary>
		/// Resolved once per instance at construction, so the service locator must be configured
		/// before any AssetItem is created.
		/// </summary>
		IDevice device { get; } = ServiceLocator.Current.GetInstance<IDevice>();
		string title;
		string fixedTitle;
		string revisionDateString;
		string whatsNewDateString;
		string durationString;
		string fileSizeString;
		/// <summary>
		/// Starts at -1 until a position is assigned.
		/// </summary>
		int position = -1;
		
		[Ignore]
		public string Message => "asdfasdfasdf";
		[Ignore]
		public string DisplayTitle => Title;
        [Ignore]
        public string DisplayDate => RevisionDateString;        
        [Ignore]
        public string SubTitle => Content;
        [Ignore]
        public string ThumbnailUrl => Thumbnail;
        [Ignore]
        public string ImageUrl => ImageXLUrl;
        [Ignore]
		public int Position {
			get { return position; }
			set  { position = value; }
		}
        [Column("resourceType")]
		public string ResourceType { get; set; }
        public string Extra { get; set; }
        [Column("title")]
		public string Title { 
			get
			{
				// Falls back to the fixedTitle field, not the FixedTitle property, so
				// FeaturedTitle is never reached through Title.
				if (string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(fixedTitle))
				{
					return fixedTitle;
				}
				return title;
			}
			set 
			{ 
				if (title != value)
				{
					title = value;
				}
			}
		}
        [Column("FeaturedTitle")]
		public string FeaturedTitle { get; set; }
        [Column("fixedtitle")]
		public string FixedTitle { 
			get
			{
				// Example: an empty fixedTitle with FeaturedTitle "Spring" returns "Spring".
				if (string.IsNullOrEmpty(fixedTitle) && !string.IsNullOrEmpty(FeaturedTitle))
				{
					return FeaturedTitle;
				}
				return fixedTitle;
			}
			set
			{
				if (fixedTitle != value)
				{
					fixedTitle = value;
				}
			}
		}	
        [Column("literaturenumber")]
		public string LiteratureNumber { get; set; }
        [Column("content")]
		public string Content { get; set; }
        [Column("assettypes")]
		public string AssetTypes { get; set; }
        [Column("thumbnailJPG")]
		public string Thumbnail { get; set; }
        [Column("thumbnailPNG")]
		public string ImageXLUrl { get; set; }
        [Column("assetfiletypeid")]
		public string FileType { get; set; }
        [Ignore]
        public bool AudioVideoType
        {
            get
            {
                if (string.IsNullOrEmpty (FileType)) {
                    return false;
                } 

                // Case-insensitive, so "VID" and "Aud" both count.
                return FileType.ToLower().Equals("aud") || FileType.ToLower().Equals("vid");
            }
        }
        [Column("downloadUrl")]
		public string DownloadUrl { get; set; }
        [Column("url")]
		public string WebsiteUrl { get; set; }
        [Column("streamUrl")]
		public string StreamUrl { get; set; }
        [Column("revisiondate")]
		public DateTime RevisionDate { get; set; }
        [Ignore]
		public string RevisionDateString
		{
			get 
			{
				// Formatted once with the current culture's short date pattern and then cached, so
				// later changes to RevisionDate are not reflected.
				if (string.IsNullOrEmpty(revisionDateString))
				{
					revisionDateString = RevisionDate.ToString("d");
				}
				return revisionDateString;
			}
			protected set 
			{ 
				revisionDateString = value;
			}
		}
        [Column("FeaturedDate")]
		public DateTime FeaturedDate { get; set; }

        [Ignore]
		public string FeaturedDateString
		{
			get 
			{
				if (string.IsNullOrEmpty(whatsNewDateString))
				{
					whatsNewDateString = FeaturedDate.ToString("d");
				}
				return whatsNewDateString;
			}
		}

        [Column("duration")]
		public int Duration { get; set; }
        [Ignore]
		public string DurationString
		{
			get
			{
				// Cached after the first read, so a later change to Duration does not update the
				// string.
				if(string.IsNullOrWhiteSpace(durationString))
				{
                    // Duration holds milliseconds and this variable holds whole seconds. Example:
                    // 3,725,000 gives 3725 seconds, which is 62 minutes, so the result is
                    // "1:02:05"; 125,000 gives "2:05".
                    int totalMilliseconds = Duration/1000;
                    var t = new TimeSpan(0, 0, totalMilliseconds);
                    if (t.TotalMinutes >= 60)
                    {
                        durationString = t.ToString(@"h\:mm\:ss");
                    }
                    else
                    {
                        durationString = t.ToString(@"m\:ss");
                    }
				}
				return durationString;
			}
		}
        [Column("filesize")]
		public double FileSize { get; set; }
        [Ignore]
		public string FileSizeString
		{
			get
			{
				if (string.IsNullOrEmpty(fileSizeString))
				{
					// Cached like the other strings; the formatting comes from
					// Converter.ToReadableFileSize.
					fileSizeString = Converter.ToReadableFileSize(FileSize);
				}
				return fileSizeString;
			}
		}
        [Column("firstname")]
		public string FirstName { get; set; }
        [Column("lastname")]
		public string LastName { get; set; }
        [Column("suffix")]
		public string Suffix { get; set; }
        [Column("prefix")]
		public string Prefix { get; set; }
        [Ignore]
		public string PresenterString
		{
			get
			{
				// Missing parts leave empty gaps; for example, no suffix gives "First Last " with
				// a trailing space.
				return string.Format("{0} {1} {2}", FirstName, LastName, Suffix);
			}
		}
        [Column("hash")]
		public string Hash { get; set; }
        [Ignore]
		public DateTime DateDownloaded { get; set; }
        [Ignore]
		public DownloadStatus DownloadStatus { get; set; }
        [Ignore]
		public bool IsFavorite { get; set; }

        [Ignore]
		public string LocalUrl
		{
			get
			{
				// Joins the device folder, the Id and FileName into the full local path.
				return Path.Combine(StorageLocation, Id, FileName);
			}
		}
        [Ignore]
		public string StorageLocation
		{
			get
			{
				return device.LocationForType(FileType);
			}
		}
        [Ignore]
		public string FileName
		{
			get
			{
				string fileName = "";
				// A whitespace-only Title falls back to FixedTitle, which may in turn fall back to
				// FeaturedTitle.
				if (string.IsNullOrWhiteSpace(Title))
				{
					fileName = Uri.EscapeDataString(FixedTitle);
				}
				else
				{
					fileName = Uri.EscapeDataString(Title);
				}
				// Keeps folder, Id, name and extension within 250 characters by trimming only the
				// name. Example: a folder of 100 characters, an Id of 10 and ".pdf" at 4 leave 136
				// characters for the name.
				var length = (StorageLocation + Id + fileName + FileExtension).Length;
                if (length > 250)
                {
                    fileName = fileName.Substring(0, 250 - (StorageLocation + Id + FileExtension).Length);
                }
				return fileName + FileExtension;
			}
		}

		public string GetStreamPath(string authenticationToken)
		{
		    var authToken = string.Format("access_token={0}", authenticationToken);
            var uriBuilder = new UriBuilder(StreamUrl);
            // UriBuilder.Query includes the leading '?', so it is stripped before appending, and a
            // query of just "?" counts as empty. Example: "?a=1" becomes "a=1&access_token=T".
            if (uriBuilder.Query != null && uriBuilder.Query.Length > 1)
            {
                uriBuilder.Query = uriBuilder.Query.Substring(1) + "&" + authToken;
            }
            else
            {
                uriBuilder.Query = authToken;
            }

            return uriBuilder.ToString();
		}

		string FileExtension
		{
			get
			{
				// Exact, case-sensitive match: only "vid" gives ".mp4", and every other type,
				// including "aud", gets ".pdf".
				if (FileType == "vid")
				{
					return ".mp4";
				}
				return ".pdf";
			}
		}
	}
}
