/*
 * Carries an API failure and turns it into text for the user. An ApiException holds either a ready
 * message or an ApiError, and Message picks the text in this order: an explicit message, then
 * known error codes mapped to localized strings, then a fallback message, then the error
 * description. Localized strings come from an IDevice, which is resolved from the service locator
 * on first use.
 */
using System;
using Newtonsoft.Json;

using CommonServiceLocator;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Helpers;

namespace Lorlatro.Common.Models
{
	public class ApiError
	{
        // Getter only properties would not serialize it.
		[JsonProperty("Error")]
		public string Error_Code { get; set; }
		[JsonProperty("Error_Description")]
		public string Error_Description { get; set; }

		public ApiError (string title, string message)
		{
			Error_Code = title;
			Error_Description = message;
		}
	}

	public class ApiException : Exception
	{
		ApiError apiError;
        IDevice _localization;
		/// <summary>
		/// Resolves IDevice from ServiceLocator.Current on first read, so the locator must be
		/// configured before a message is localized unless an IDevice was passed in.
		/// </summary>
		IDevice localization
		{
			get
			{
				if (_localization == null)
				{
        			_localization = ServiceLocator.Current.GetInstance<IDevice>();
				}
				return _localization;
			}
			set
			{
				_localization = value;
			}
		}
        string message;
		string fallbackMessage = string.Empty;

		/// <summary>
		/// Looks the key up at construction, so the stored text is already localized.
		/// </summary>
		public ApiException(string localizableString) : base("API Execption")
		{
			message = localization.GetString(localizableString);
		}

		/// <summary>
		/// Only message is kept; the title argument is not stored.
		/// </summary>
		public ApiException(string title, string message) : base("API Execption")
		{
			this.message = message;
		}

		public ApiException(IDevice localization, ApiError error, string fallbackMessage = "")
		{
			this.localization = localization;
			this.apiError = error;
			this.fallbackMessage = fallbackMessage;
		}

        public override string Message
        {
            get
            {
                if (!string.IsNullOrEmpty(message))
                {
                    return message;
                }
                if (apiError.Error_Code == null)
                {
                    return apiError.Error_Description;
                }
                // Example: Error_Code "invalid_grant" with no explicit message returns the
                // localized "INVALID_GRANT" string. Codes are compared case-sensitively.
                if (apiError.Error_Code.Equals("invalid_client"))
                {
                    return localization.GetString("INVALID_CLIENT");
                }
                if (apiError.Error_Code.Equals("invalid_grant"))
                {
                    return localization.GetString("INVALID_GRANT");
                }
                if (apiError.Error_Code.Equals("invalid_request"))
                {
                    return localization.GetString("INVALID_REQUEST");
                }
                if (apiError.Error_Code.Equals("invalid_user_state"))
                {
                    return localization.GetString("INVALID_USER_STATE");
                }
                // An unrecognized code uses fallbackMessage when one was supplied, otherwise the
                // raw description.
                if (!string.IsNullOrEmpty(fallbackMessage))
                {
                    return fallbackMessage;
                }
                return apiError.Error_Description;
            }
        }
    }
}
