/*
 * Record of a downloaded asset's id, hash, size and download time; it has no table attribute or
 * request path.
 */
using System;
using Lorlatro.Common.Dtos;
using Newtonsoft.Json;
using SQLite;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
	public class DownloadedAsset : BaseDto<string>
	{
		public string Id { get; set; }

		public string Hash { get; set; }

		public double FileSize { get; set; }

		public DateTime DateDownloaded { get; set; }

		public DownloadedAsset()
		{ }
	}
}
