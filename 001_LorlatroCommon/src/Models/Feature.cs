/*
 * Model for a featured item stored with sqlite-net: mapped columns hold the raw data, while
 * [Ignore] properties derive display strings and file locations from them. Day, month, date,
 * duration and size strings are computed on first read and cached in fields. File paths join the
 * IDevice folder for the FileType, the Id and a name built from the escaped Title, capped by
 * length.
 */
using System;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using CommonServiceLocator;
using SQLite;

namespace Lorlatro.Common.Models
{
    public class Feature : IDisplayable, IAnalyticsResource, IShareable, IDownloadable
    {
        public Feature()
        {
        }

        [Column("id")]
        public string Id { get; set; }

        /// <summary>
        /// The IDisplayable members forward to stored columns: DisplayTitle to Title, DisplayDate
        /// to DateString, SubTitle to Content, ThumbnailUrl to Thumbnail and ImageUrl to Image.
        /// </summary>
        [Ignore]
        public string DisplayTitle
        {
            get
            {
                return Title;
            }
        }

        [Ignore]
        public string DisplayDate
        {
            get
            {
                return DateString;
            }
        }

        [Ignore]
        public string SubTitle
        {
            get
            {
                return Content;
            }
        }

        [Ignore]
        public string ThumbnailUrl
        {
            get
            {
                return Thumbnail;
            }
        }

        [Ignore]
        public string ImageUrl
        {
            get
            {
                return Image;
            }
        }

        /// <summary>
        /// Ignored by the table, so Position lives only in memory for whichever list sets it.
        /// </summary>
        int position;
        [Ignore]
        public int Position
        {
            get { return position; }
            set { position = value; }
        }

        [Column("resourceType")]
        public string ResourceType { get; set; }

        /// <summary>
        /// With no Column attribute, sqlite-net maps Extra under its property name.
        /// </summary>
        public string Extra { get; set; }

        [Column("filetype")]
        public string FileType { get; set; }

        [Column("date")]
        public DateTime? Date { get; set; }

        [Column("featuretypeid")]
        public int FeatureTypeId { get; set; }

        [Column("title")]
        public string Title { get; set; }

        [Column("type")]
        public string Type { get; set; }

        [Column("assettypeid")]
        public string AssetTypeId { get; set; }

        [Column("collectionid")]
        public string CollectionId { get; set; }

        [Column("assetid")]
        public string AssetId { get; set; }

        [Column("thumbnail")]
        public string Thumbnail { get; set; }

        [Column("image")]
        public string Image { get; set; }

        /// <summary>
        /// Two-digit day, such as "05" for the fifth, cached once non-blank; a null Date resets the
        /// cache to an empty string.
        /// </summary>
        string dayString;
        [Ignore]
        public string DayString
        {
            get
            {
                if (Date == null)
                {
                    dayString = "";
                }
                else if (string.IsNullOrWhiteSpace(dayString))
                {
                    dayString = ((DateTime)Date).ToString("dd");
                }
                return dayString;
            }
        }

        string monthString;
        [Ignore]
        public string MonthString
        {
            get
            {
                if (Date == null)
                {
                    monthString = "";
                }
                else if (string.IsNullOrWhiteSpace(monthString))
                {
                    monthString = ((DateTime)Date).ToString("MMM");
                }
                return monthString;
            }
        }



        /// <summary>
        /// Short date pattern of the current culture, cached once set; unlike DayString it returns
        /// null, not an empty string, when Date is null.
        /// </summary>
        string dateString;
        [Ignore]
        public string DateString
        {
            get
            {
                if (string.IsNullOrEmpty(dateString))
                {
                    if (null != Date)
                    {
                        dateString = ((DateTime)Date).ToString("d");
                    }
                }
                return dateString;
            }
        }

        string durationString;
        [Ignore]
        public string DurationString
        {
            get
            {
                if (string.IsNullOrWhiteSpace(durationString))
                {
                    // Duration is in milliseconds and integer division drops the remainder.
                    // Example: 3725000 gives 3725 seconds, 62 minutes, so the hour form prints
                    // 1:02:05; 125500 gives 125 seconds and prints 2:05.
                    var totalSeconds = Duration / 1000;
                    var ts = new TimeSpan(0, 0, totalSeconds);
                    if (ts.TotalMinutes >= 60)
                    {
                        durationString = ts.ToString("h\\:mm\\:ss");
                    }
                    else
                    {
                        durationString = ts.ToString("m\\:ss");
                    }
                }
                return durationString;
            }
        }



        string fileSizeString;
        [Ignore]
        public string FileSizeString
        {
            get
            {
                // Caches Converter.ToReadableFileSize of FileSize once it returns a non-empty
                // string.
                if (string.IsNullOrEmpty(fileSizeString))
                {
                    fileSizeString = Converter.ToReadableFileSize(FileSize);
                }
                return fileSizeString;
            }
        }

        FeatureItemType _featureItemType;
        [Ignore]
        public FeatureItemType FeatureItemType
        {
            get
            {
                // _featureItemType is never assigned here, so it stays None and every read re-runs
                // the switch; Type must match exactly, and null or an unknown value returns None.
                if (_featureItemType == FeatureItemType.None)
                {
                    switch (Type)
                    {
                        case Constants.FeatureType_Asset:
                            return FeatureItemType.Asset;
                        case Constants.FeatureType_Collection:
                            return FeatureItemType.Collection;
                        case Constants.FeatureType_Taxonomy:
                            return FeatureItemType.Taxonomy;
                    }
                }
                return _featureItemType;
            }
        }


        public bool IsAudio()
        {
            // Exact, case-sensitive comparisons with the same codes as the Constants asset file
            // types; a null FileType gives false.
            return "aud" == FileType;
        }

        public bool IsDocument()
        {
            return "doc" == FileType;
        }

        public bool IsVideo()
        {
            return "vid" == FileType;
        }

        [Column("content")]
        public string Content { get; set; }

        [Column("taxonid")]
        public string TaxonId { get; set; }

        [Column("duration")]
        public int Duration { get; set; }

        [Column("filesize")]
        public double FileSize { get; set; }

        [Column("itemcount")]
        public int ItemCount { get; set; }

        [Column("presenter")]
        public string Presenter { get; set; }

        [Ignore]
        public string Message { get { return ""; } }

        [Column("hash")]
        public string Hash { get; set; }

        [Column("streamUrl")]
        public string StreamUrl { get; set; }

        /// <summary>
        /// Path.Combine throws on a null part, so Id must be set first. Arguments run left to
        /// right, so StorageLocation is read before FileName can default FileType.
        /// </summary>
        [Ignore]
        public string LocalUrl { get { return System.IO.Path.Combine(StorageLocation, Id, FileName); } }

        [Ignore]
        public string StorageLocation
        {
            // Asks the device on every read, so a changed FileType changes the folder.
            get { return device.LocationForType(FileType); }
        }

        [Ignore]
        string FileExtension
        {
            // Only "vid" maps to .mp4; every other value, including null, gives .pdf.
            get { return FileType == "vid" ? ".mp4" : ".pdf"; }
        }

        [Ignore]
        public string FileName
        {
            get
            {
                try
                {
                    var escapedTitle = System.Uri.EscapeDataString(String.IsNullOrEmpty(Title) ? "" : Title);
                    // This getter writes: a null FileType becomes "pdf" before the length check
                    // reads StorageLocation and FileExtension.
                    FileType = FileType ?? "pdf";
                    // Caps the joined lengths of folder, Id, title and extension at 250 by cutting
                    // the title. Example: folder 60, Id 36 and extension 4 leave 150 characters of
                    // title.
                    if ((StorageLocation + Id + escapedTitle + FileExtension).Length > 250)
                    {
                        escapedTitle = escapedTitle.Substring(0, 250 - (StorageLocation + Id + FileExtension).Length);
                    }
                    return escapedTitle + FileExtension;
                }
                catch (Exception)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Resolved when each Feature is constructed, so the service locator must already provide
        /// IDevice, including when rows are read from the table.
        /// </summary>
        IDevice device { get; } = ServiceLocator.Current.GetInstance<IDevice>();
    }
}
