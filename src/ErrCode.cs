/// <summary>
/// Holds one integer error space in which HTTP statuses keep their own numbers and custom codes
/// start at 1001, grouped by hundreds into system, app version, authentication, account, logs and
/// legacy licence. Since the highest HTTP member is 505, an HTTP status cast to ErrCode never lands
/// on a custom code.
/// </summary>
public enum ErrCode
{
    NONE = 0,
    /// <summary>
    /// NONE and UNKNOWN sit below 200, so neither can be mistaken for an HTTP status.
    /// </summary>
    UNKNOWN = 1,

    ///////////////////////////////////////////////////////////
    // https://www.w3.org/Protocols/rfc2616/rfc2616-sec6.html
    ///////////////////////////////////////////////////////////

    // Successful 2xx
    HTTP_OK = 200,
    HTTP_CREATED = 201,
    HTTP_ACCEPTED = 202,
    HTTP_NON_AUTHORITATIVE_INFORMATION = 203,
    HTTP_NO_CONTENT = 204,
    HTTP_RESET_CONTENT = 205,
    HTTP_PARTIAL_CONTENT = 206,

    // Redirection 3xx
    HTTP_MULTIPLE_CHOICES = 300,
    HTTP_MOVED_PERMANENTLY = 301,
    HTTP_FOUND = 302,
    /// <summary>
    /// 303 and 306 have no member, so casting either status gives an unnamed ErrCode value.
    /// </summary>
    HTTP_NOT_MODIFIED = 304,
    HTTP_USE_PROXY = 305,
    HTTP_TEMPORARY_REDIRECT = 307,

    // Client Error 4xx
    HTTP_BAD_REQUEST = 400,
    HTTP_UNAUTHORIZED = 401,
    HTTP_FORBIDDEN = 403,
    HTTP_NOT_FOUND = 404,
    HTTP_METHOD_NOT_ALLOWED = 405,
    HTTP_NOT_ACCEPTABLE = 406,
    HTTP_PROXY_AUTHENTICATION_REQUIRED = 407,
    HTTP_REQUEST_TIMEOUT = 408,
    HTTP_CONFLICT = 409,
    HTTP_GONE = 410,
    HTTP_LENGTH_REQUIRED = 411,
    HTTP_PRECONDITION_FAILED = 412,
    HTTP_REQUEST_ENTITY_TOO_LARGE = 413,
    HTTP_REQUEST_URI_TOO_LONG = 414,
    HTTP_UNSUPPORTED_MEDIA_TYPE = 415,
    HTTP_REQUESTED_RANGE_NOT_SATISFIABLE = 416,
    HTTP_EXPECTATION_FAILED = 417,

    // Server Error 5xx
    HTTP_INTERNAL_SERVER_ERROR = 500,
    HTTP_NOT_IMPLEMENTED = 501,
    HTTP_BAD_GATEWAY = 502,
    HTTP_SERVICE_UNAVAILABLE = 503,
    HTTP_GATEWAY_TIMEOUT = 504,
    HTTP_HTTP_VERSION_NOT_SUPPORTED = 505,

    ///////////////////////////////////////////////////////////
    // Custom
    ///////////////////////////////////////////////////////////
    //1000~ #: System Error

    SYS_PARAMS_NOT_ENOUGH = 1001,
    SYS_MSG_TYPE_INVALID = 1002,
    SYS_ERR_CODE_INVALID = 1003,
    SYS_MASTER_DATA_INFO_NOT_FOUND = 1004,

    //1100~ #: App Error
    APP_REQUIRED = 1101,
    APP_VERSION_REQUIRED = 1102,
    APP_NOT_SUPPORTED = 1103,
    APP_VERSION_TOO_OLD = 1104,
    APP_VERSION_TOO_NEW = 1105,

    // for AuthenticateKey
    AUTH_REQUEST_EXPIRED = 1201,
    AUTH_INVALID = 1202,

    //1300~ #: Business Error(Do not confilct with HTTP codes)
    ACCOUNT_EMAIL_INVALID = 1301,
    ACCOUNT_PASSWD_INVALID = 1302,
    ACCOUNT_GET_GEO_INFO_FAILED = 1303,

    LOGS_PUT_ITEM_FAILED = 1401,

    // Legacy ObteNex licence registration
    LEGACY_OBTENEX_TOO_MANY_DEVICES = 1501,

    /// <summary>
    /// END at 9999 is the largest value, and codes added below it keep it the maximum.
    /// </summary>
    END = 9999
}
