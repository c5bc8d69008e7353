using System;

namespace IxdaZo
{
    /// <summary>
    /// Values are cast straight from native Int16 results, so every number must match the native
    /// side. Never renumber.
    /// </summary>
    public enum CompletionCode
    {
        /// <summary>
        /// Only zero means success. Every other member is negative, including END_OF_FILE.
        /// </summary>
        SUCCESS = 0,
        FAIL = -1,
        FAIL_OUT_OF_MEMORY = -2,
        FAIL_PERMISSION_DENIED = -3,
        FAIL_OUT_OF_STORAGE_SPACE = -4,
        FAIL_FILE_DOES_EXIST = -5,
        FAIL_INTERRUPTED = -6,
        FAIL_INVALID_ARG = -7,
        FAIL_REACHED_LIMIT = -8,
        FAIL_NAME_TOO_LONG = -9,
        FAIL_PATH_DOES_NOT_EXIST = -10,
        FAIL_READ_ONLY = -11,
        FAIL_OVERFLOW = -12,
        /// <summary>
        /// END_OF_FILE sits among the failure codes. Check for it before treating any negative
        /// value as an error.
        /// </summary>
        END_OF_FILE = -13,
        FAIL_TEMPORARY = -14,
        FAIL_HOST_NOT_FOUND = -15,
        FAIL_ADDRESS_USED = -16,
        FAIL_ADDRESS_NOT_AVAILABLE = -17,
        FAIL_CONNECTION_REFUSED = -18,
        FAIL_HOST_UNREACHABLE = -19,
        FAIL_NETWORK_DOWN = -20,
        FAIL_TIMEOUT = -21,
        FAIL_CONNECTION_RESET = -22,
        FAIL_NOT_CONNECTED = -23,
        FAIL_LISTEN_DENIED = -24,
        FAIL_ABORTED = -25,
        FAIL_NOT_IMPLEMENTED = -26,
        FAIL_ALREADY_CONNECTED = -27,
        FAIL_NEED_MORE_DATA = -28,
        FAIL_FILE_CORRUPTED = -29,
        FAIL_FILE_TYPE_UNKNOWN = -30,
        FAIL_CERTIFICATE_UNTRUSTED = -31,
        FAIL_NEED_PASSWORD = -32,
        /// <summary>
        /// Generic codes run from 0 down to -33. Protocol blocks start at -1000 FTP, -2000 WebDAV,
        /// -3000 SSH, -4000 SFTP and -4001 SCP.
        /// </summary>
        FAIL_BUFFER_TOO_SMALL = -33,

        // ---> FTP error codes stats here <---
        /// An error occured (only valid for FTP)
        FTP_FAIL_BAD_REPLY = -1000,
        /// Log in failed (only valid for FTP)
        FTP_FAIL_LOGGIN_DENIED = -1001,
        /// A valid but undesired response has been guiven by the server (low level protocol error, only valid for FTP)
        FTP_FAIL_UNEXPECTED_REPLY = -1002,
        /// <summary>
        /// This is in the FTP-only block, like its neighbours from -1000 to -1019.
        /// </summary>
        FTP_FAIL_FILE_UNAVAILABLE = -1003,
        /// Server is shutting down (only valid for FTP)
        FTP_FAIL_SHUTTING_DOWN = -1004,
        /// An error occure while openning a data connection (only valid for FTP)
        FTP_FAIL_DATA_CONNECTION = -1005,
        /// passive conneciton does not come in time
        FTP_FAIL_ABORTED = -1006,
        /// FTP server side error
        FTP_FAIL_SERVER_ERROR = -1007,
        /// <summary>
        /// This is an FTP-only code and keeps its fixed native number.
        /// </summary>
        FTP_FAIL_SERVER_FULL = -1008,
        /// Syntax error of a command
        FTP_FAIL_SYNTAX_ERROR = -1009,
        /// FPT server think that we pass an invalid argument
        FTP_FAIL_INVALID_ARG = -1010,
        // FTP value not implemented or command unknow
        FTP_FAIL_NOT_IMPLEMENTED = -1011,
        // Not allowed in current state
        FTP_FAIL_BAD_SEQUENCE = -1012,
        // Current user is not loggued
        FTP_FAIL_NOT_LOGGED_IN = -1013,
        // Current user do not have an account on the FTP server
        FTP_FAIL_NO_ACCOUNT = -1014,
        // Client does not have permission for the requested op
        FTP_FAIL_PERMISSION_DENIED = -1015,
        // Server refused to accept our request
        FTP_FAIL = -1016,
        // Timeout
        FTP_FAIL_TIMEOUT = -1017,
        // Some files have been transfered, other not
        FTP_FAIL_SOME_FILE_NOT_TRANSFERED = -1018,       
        /// Active mode not possible when the control channel is locked over a secure channel
        FTP_FAIL_ACTIVE_MODE_CONFLICT = -1019, 
        // <--- WEBDAV error codes starts here --->
        // Method not allowed on the client side
        WEBDAV_FAIL_NOT_SUPPORTED = -2000, 
        // File moved... That's an error pass by callback...
        WEBDAV_FAIL_MOVED = -2001, 
        // File locked or read only...
        WEBDAV_FAIL_LOCKED = -2002,
        // <--- SSH error codes starts here --->
        SSH_FAIL_CONNECTION = -3000,
        /// <summary>
        /// SSH codes start at -3000. New SSH codes must stay below -3000 and above the -4000 block.
        /// </summary>
        SSH_FAIL_LOST_CONNETION = -3001,
        SSH_FAIL_OPERATION_NOT_SUPPORTED_BY_SERVER = -3002,
        SSH_FAIL_NO_MEDIA = -3003,

        // <--- SFTP error codes starts here --->
        SFTP_FAIL_NOT_SUPPORTED = -4000,
        // <--- SCP error codes starts here --->
        SCP_FAIL = -4001
    }

    /// <summary>
    /// A casted code may be any Int16 value, not only a declared member, because enum casts never
    /// validate.
    /// </summary>
    public delegate void CompletedHandler(Object sender, global::IxdaZo.CompletionCode code);
}
