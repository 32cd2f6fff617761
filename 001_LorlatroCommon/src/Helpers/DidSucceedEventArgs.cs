/*
 * Event arguments carrying an optional ApiException; success is defined only by Error being null,
 * so setting the public field later changes DidSucceed.
 */
using Lorlatro.Common.Models;
using System;

namespace Lorlatro.Common.Helpers
{
    public class DidSucceedEventArgs : EventArgs
    {
        public bool DidSucceed
        {
            get
            {
                return this.Error == null;
            }
        }
        public ApiException Error;

        public DidSucceedEventArgs(ApiException Error = null)
        {
            this.Error = Error;
        }
    }
}
