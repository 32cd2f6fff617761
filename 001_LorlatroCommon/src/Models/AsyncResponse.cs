/*
 * Wraps the result of an API call: a response object or an ApiException, plus an extra string.
 * HasError is true only when Error is set, and the pageable form adds an optional total count.
 */
namespace Lorlatro.Common.Models
{
	public class AsyncResponse<T>
	{
		public T ResponseObject { get; set; }
		public ApiException Error { get; set; }
		public string Extra { get; set; }

		public AsyncResponse() { }

		public AsyncResponse(ApiException Error)
		{
			this.Error = Error;
		}

		public bool HasError
		{
			get
			{
				return Error != null;
			}
		}
	}

	public class PagableListAsyncResponse<T> : AsyncResponse<T>
	{
        public PagableListAsyncResponse()
        { }

		public PagableListAsyncResponse(ApiException Error) : base(Error)
		{
		}

		public int? Count { get; set; }
	}
}
