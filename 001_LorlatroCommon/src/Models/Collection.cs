/*
 * A collection of assets that is stored in SQLite and shown through the same display interfaces as
 * assets. Display properties map onto stored columns. The display date is formatted from EditDate
 * once and cached, and the asset list is created on first access so callers never get null from
 * it.
 */
using System;
using SQLite;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Helpers;
using System.Collections.Generic;

namespace Lorlatro.Common.Models
{
    public class Collection : IDisplayable, IItem, IDownloadable, IAnalyticsResource, IShareable
    {
        private int position;
        string editdateString;
        IList<CollectionAsset> collectionAssets;

        [Column("id")]
        public string Id { get; set; }
        [Ignore]
        public string DisplayTitle => Title;
        [Ignore]
        public string DisplayDate
        {
            get
            {
                // Formatted with the current culture's short date pattern on first read, so later
                // changes to EditDate are not reflected.
                if (string.IsNullOrEmpty(editdateString))
                {
                    editdateString = EditDate.ToString("d");
                }
                return editdateString;
            }
        }
        [Ignore]
        public string SubTitle => Content;
        [Ignore]
        public string ThumbnailUrl => Thumbnail;
        [Ignore]
        public string ImageUrl => Image;
        [Ignore]
        public int Position {
            get { return position; }
            set { position = value; }
        }
        [Column("resourceType")]
        public string ResourceType { get; set; }
        public string Extra { get; set; }
        /// <summary>
        /// Defaults to "Collection" unless set; it is not stored because the property is ignored.
        /// </summary>
        string fileType = "Collection";
        [Ignore]
        public string FileType
        {
            get { return fileType;}
            set { fileType = value; }
        }

        [Column("content")]
        public string Content { get; set; }
        [Column("creationdate")]
        public DateTime CreationDate { get; set; }
        [Column("editdate")]
        public DateTime EditDate { get; set; }
        [Column("thumbnail")]
        public string Thumbnail { get; set; }
        [Column("image")]
        public string Image { get; set; }
        [Column("title")]
        public string Title { get; set; }
        [Column("url")]
        public string Url { get; set; }
        /// <summary>
        /// Stored separately from CollectionAssets; nothing in this class keeps the two in step.
        /// </summary>
        [Column("itemcount")]
        public int ItemCount { get; set; }
        [Ignore]
        public IList<CollectionAsset> CollectionAssets
        {
            get
            {
                // Created on first read, so the getter never returns null, and a null assigned
                // through the setter is replaced with an empty list on the next read.
                if (collectionAssets == null) {
                    collectionAssets = new List<CollectionAsset>();
                }
                return collectionAssets;
            }
            set
            {
                collectionAssets = value;
            }
        }
        [Ignore]
        public string Hash
        {
            get { return "asdf"; }
        }
        [Ignore]
        public string FileName
        {
            get { return "asdf"; }
        }
        [Ignore]
        public double FileSize
        {
            get { return 74;}
        }
        [Ignore]
        public string StreamUrl
        {
            get { return "asdf"; }
        }
        [Ignore]
        public string LocalUrl
        {
            get { return "asdf"; }
        }
		[Ignore]
		public string Message
		{
			get { return "asdfasdf"; }
		}
    }
}
