/*
 * Defines event-argument types whose data travels in public fields set by the sender, each
 * instance getting a new MessageId Guid. ContentBuildEventArgs, LogOutReceiverEventArgs and
 * FeatureBuildEventArgs extend BuildStatusMessageEventArgs, so they all carry Status and Message,
 * and CheckUserEventArgs extends BuildStatusEventArgs.
 */
using System;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Common.Helpers
{
	public class BaseEventArgs : EventArgs
	{
		public Guid MessageId = Guid.NewGuid();
	}

	public class ResourceStatusChangedEventArgs : BaseEventArgs
	{
		public string Id;
		public IDownloadable Item;
		public DownloadStatus DownloadStatus;
	}

	public class MessageEventArgs : BaseEventArgs
	{
		public string Message;
		public bool IsError;
		public int DisplayTime;
	}

	public class BuildStatusEventArgs : BaseEventArgs
	{
		public string Status;
	}

	public class BuildStatusMessageEventArgs : BaseEventArgs
	{
		public string Status;
		public string Message;
	}

	public class ContentBuildEventArgs : BuildStatusMessageEventArgs {}

	public class LogOutReceiverEventArgs : BuildStatusMessageEventArgs
	{
		public bool DisplayMessage { get; set; }
		public string Title { get; set; }
	}

	public class CheckUserEventArgs : BuildStatusEventArgs {}

	public class FilterChangedEventArgs : BaseEventArgs
	{
		public bool Changed;
		public AssetListFilters assetListFilters;
	}
    public class FeatureBuildEventArgs : BuildStatusMessageEventArgs
    {
        public bool NewContent;
    }
}
