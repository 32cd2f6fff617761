/*
 * String-to-string dictionary of URL parameters, with case-sensitive keys by default.
 */
using System;
using System.Collections.Generic;

namespace Lorlatro.Common.Models
{
    public class UrlParameters : Dictionary<String, String>
    {
        public UrlParameters()
        {
        }
    }
}
