namespace SELLATIA.MobileSDK.Chat
{
    /// <summary>
    /// Codes the service returns as strings. Compare them as exact text; several codes are shared
    /// by more than one name.
    /// </summary>
    public static class SELLATIAMobileChatErrorCodes
    {
        /**
         * Simple exception that all other exceptions derive from. Unless really necessary, favor
         * more specific exceptions. 
         */
        public const string UnknownException = "E0000000";


        /**
         * Use when an API call is incompatible with the current API version. 
         * Thrown by the rhythm-server only.
         * 
         * e.g.,
         * A mis-wired API client is attempting something supported by the API, but that 
         * is expressly enabled/disabled based on a flag in the payload.
         */
        public const string IllegalApiArgumentException = "E0000002";


        /**
         * The caller sent bad parameters (rather than a well-formed session token).
         * Please check the value of the request parameter that has thrown the exception.
         */
        public const string IllegalArgumentException = "E0000020";


        /**
         * Exception is thrown when a mandatory parameter is missing for the API
         */
        public const string MissingRequestParameterException = "E0000028";


        /**
         * This is thrown when the API request requires a combination of optional parameters to be sent. e.g.
         * Since cas 2.7, In a case update api call, it is required to send all the metadata and 
         * sub metadata along with the values for all the required metadata, sub-metadata.
         * Exception is thrown & when the Metadata & SubMetadata & Sub Metadata Values are not sent in JSON 
         * request. Error code & message are updated. 
         */
        public const string InvalidParameterCombinationException = "E0000063";


        /**
         * Represents a parsing error. The request payload did not parse into proper JSON, and as 
         * such could not be handled by request.
         */
        public const string ReaderException = "E0000003";


        /**
         * Thrown when case date attributes are not set properly. e.g. CreatedDate > MergedDate 
         */
        public const string InvalidDateException = "E0000030";


        /**
         * The base exception for resource not found errors. Derives from NotFoundException, where
         * all "not found" errors should be derived from.
         * 
         * Prefer more spefic instances when applicable, listed below, but use ResourceNotFoundException when
         * they are not.
         */
        public const string ResourceNotFoundException = "E0000007";


        /**
         * The base exception for resource exists errors. Derives from EntityExistsException.
         */
        public const string ResourceExistsException = "E0000012";


        /**
         * A "not found" type of error.
         */
        public const string NotFoundException = "E0000008";


        /**
         * This is thrown when a call to the Rhythm API fails. 
         */
        public const string InternalServerError = "E0000009";


        /**
         * Exception is thrown when a request is made to perform an update write function against a read only environment 
         */
        public const string ReadOnlyException = "E0000010";


        /**
         * Exception is thrown when the given session token is not valid.
         */
        public const string InvalidTokenException = "E0000611";


        /**
         * The given session token is no longer available, rendering it invalid.
         */
        public const string TokenNotFoundException = "E0000612";


        /**
         * The mime content type is not recognized by the server. Client should check the request header to insure
         * correct mime content type was provided.
         */
        public const string HttpMediaTypeNotSupportedException = "E0000021";


        /**
         * The HTTP Method specified is not recognized by the Rhythm API server.
         */
        public const string HttpRequestMethodNotSupportedException = "E0000022";


        /**
         * The HTTP media type same as that of HttpMediaTypeNotSupportedException. Client should check the request
         * header to insure correct mime content type was provided. This is to handle a generic errors.
         */
        public const string HttpConnectionException = "E0000021";


        /**
         * This is thrown when the API was unable to the process the request parameters or it's BODY.
         * Data validation failed.
         */
        public const string ApiValidationException = "E0000001";


        /**
         * An call of an API was made that is no longer supported in the current API version.
         */
        public const string ApiEndpointDeprecatedException = "E0000026";


        /**
         * The values in the header/parameter could not be interpreted.
         */
        public const string TooManyRequestsException = "E0000047";


        /**
         * Exception thrown when paging values such as $skip, $top exceed the maximum limits set by API
         */
        public const string InvalidPagingException = "E0000029";

        /**
         * Exception thrown when the API is not supported.
         */
        public const string UnsupportedOperation = "E0000060";

        /**
         * Thrown when profiles returns an error in getProfile API. 
         */
        public const string ProfileNotFoundException = "E0000200";

        /**
         * Thrown when outbound call failed.
         */
        public const string CreateProfileFailedException = "E0000201";
        /// <summary>
        /// Shares the profile-failure range with the two codes above it, 200 to 202.
        /// </summary>
        public const string UpdateProfileFailedException = "E0000202";


        /**
         * Thrown when agent is not available
         */
        public const string NoAgentAvailable = "E0001250";

        /**
         * Thrown when not able to connect to a conversation
         */
        public const string NoAbleToConnect = "E0001251";

        /**
         * Thrown when the contactID does not exist and connect to conversation was called
         */
        public const string ContactNotFound = "E0001252";

        /**
         * Thrown when pon agent ends chat
         */
        public const string ChatEndedByAgent = "E0001350";

        /**
         * Thrown when pon visitor ends chat
         */
        public const string ChatEndedByVisitor = "E0001351";

        /**
         * Thrown when pon chat times out
         */
        public const string ChatEndedByTimeout = "E0001352";

        /**
         * Thrown when chat session is invalid
         */
        public const string InvalidChatSessionException = "E0001353";

        /**
         * Contact ID not found on hub
         */
        public const string ErrorMessage_ContactNotFound = "CONTACT NOT FOUND.";

        /**
         * Thrown when the user's password has expired.
         */
        public const string PasswordExpiredException = "E0000064";
        /// <summary>
        /// Sits with the password codes, next to PasswordExpiredException.
        /// </summary>
        public const string PasswordPolicyViolationException = "E0000080";

        /**
         * Thrown when something goes wrong during incorrect login
         */
        public const string LoginDeniedException = "E0000085";
        /// <summary>
        /// The value is outside the 60 to 85 range of the nearby login codes, so do not infer the
        /// category from the number.
        /// </summary>
        public const string ResetPasswordFailedException = "E0000017";

        /**
         * Login failed - the username/password was rejected.
         */
        public const string AuthenticationException = "E0000004";

        /**
         * Session is expired or no longer valid.
         */
        public const string InvalidSessionException = "E0000005";

        /**
         * Session is valid but user doesn't have permission to access the requested resource.
         */
        public const string AccessDeniedException = "E0000006";

        /**
         * Thrown when location information is not available
         */
        public const string LocationNotAvailableException = "E0000800";

        /**
         * Thrown when location services are off/disabled
         */
        public const string LocationOffException = "E0000810";

        public const string FeatureNotEnabledException = "E0000015";

    }
}
