/*
 * Defines the enums and delegates that carry SSL certificate and SSH host-key verification
 * decisions, plus the integer identifiers for string and numeric connection settings. A verify
 * handler receives a reason code together with the certificate or fingerprint and returns a
 * response value. Both response enums give several names to the same number, so the name is
 * irrelevant and only the values 4, 5 and 6 matter.
 */
using System.Security.Cryptography.X509Certificates;

namespace IxdaZo
{
    public enum SslCertificateVerifyResponse
    {
        /// <summary>
        /// ONE_TIME and REMEMBER take the implicit values 5 and 6.
        /// </summary>
        SSL_CERTIFICATE_ABORT = 4,
        SSL_CERTIFICATE_ONE_TIME,
        SSL_CERTIFICATE_REMEMBER,
        /// <summary>
        /// These names alias existing values: DENY and UNKNOWN equal ABORT (4), CACHE equals
        /// ONE_TIME (5), and ALWAYS equals REMEMBER (6). Because of these duplicates, Enum.ToString
        /// on such a value may return any one of the names that share it.
        /// </summary>
        SSL_CERTIFICATE_DENY = 4, SSL_CERTIFICATE_UNKNOWN = 4, SSL_CERTIFICATE_CACHE = 5, SSL_CERTIFICATE_ALWAYS = 6
    }

    public enum SslCertificateVerifyCode
    {
        SSL_CERTIFICATE_HOST_CHANGED = 0x01,
        SSL_CERTIFICATE_NOT_KNOWN = 0x02
    }

    /// <summary>
    /// The handler returns its decision as a value of SslCertificateVerifyResponse.
    /// </summary>
    public delegate SslCertificateVerifyResponse SslCertificateVerifyHandler(object sender, SslCertificateVerifyCode code, System.Security.Cryptography.X509Certificates.X509Certificate certificate);

    /// <summary>
    /// Numbering starts at 1, so Expired through NotYetValid take the values 2 to 9, and 0 is not a
    /// named member.
    /// </summary>
    enum SslChainVerifyResponse
    {
        Trusted = 1,
        Expired,
        WrongHost,
        SelfSigned,
        UntrustedRoot,
        Revoked,
        Untrusted,
        Fail,
        NotYetValid,
    }

    public enum SshServerAuthenticationResponse
    {
        SSH_SERVER_AUTHENTICATION_ABORT = 4,
        SSH_SERVER_AUTHENTICATION_ONE_TIME,
        SSH_SERVER_AUTHENTICATION_REMEMBER,
        /// <summary>
        /// As with the SSL enum, these are aliases: DENY, DENIED and FINGERPRINT_UNKNOWN equal 4,
        /// CACHE and ACCEPTED equal 5, and ACCEPT_ALWAYS equals 6.
        /// </summary>
        SSH_DENY = 4, DENIED = 4, SSH_SERVER_FINGERPRINT_UNKNOWN = 4, SSH_SERVER_FINGERPRINT_CACHE = 5, ACCEPTED = 5, SSH_ACCEPT_ALWAYS = 6
    }

    public enum SshServerAuthenticationCode
    {
        SSH_SERVER_AUTHENTICATION_KEY_CHANGED = 0x01,
        SSH_SERVER_AUTHENTICATION_KEY_FOUND_OTHER = 0x02,
        /// <summary>
        /// The value 3 equals 0x01 | 0x02, so these codes cannot be combined as independent bit
        /// flags.
        /// </summary>
        SSH_SERVER_AUTHENTICATION_NOT_KNOWN = 0x03
    }

    /// <summary>
    /// The host key is passed only as a fingerprint string, not as raw key data.
    /// </summary>
    public delegate SshServerAuthenticationResponse SshServerAuthenticationHandler(object sender, SshServerAuthenticationCode code, string fingerprint);

    /// <summary>
    /// The explicit numbers run consecutively from 1 to 38. A new entry needs an unused number,
    /// because the number, not the member's position, is what identifies the setting.
    /// </summary>
    internal enum StringId
    {
        ID_STRING_USER = 1,
        ID_STRING_HOST = 2,
        ID_STRING_PASSWORD = 3,
        ID_STRING_ACCOUNT = 4,
        ID_STRING_PROXY_HOST = 5,
        ID_STRING_PROXY_USER = 6,
        ID_STRING_PROXY_PASSWORD = 7,
        ID_STRING_SSH_KEY_TEXT = 8,
        ID_STRING_SSH_KEY_PATH = 9,
        ID_STRING_SSH_KEY_PASSWORD = 10,
        ID_STRING_LOCAL_HOST = 11,
        ID_STRING_SSH_KNOWNHOSTS_PATH = 12,
        ID_STRING_SSL_CERTIFICATE_KNOWNHOSTS_PATH = 13,
        ID_STRING_DEBUG_LOG_PATH = 14,
        ID_STRING_WEBDAV_RESOURCE_PATH = 15,
        ID_STRING_CLIENT_ID = 16,
        ID_STRING_GD_AUTH_REDIRECT_URI = 17,
        ID_STRING_GD_AUTH_CODE = 18,
        ID_STRING_CLIENT_SECRET = 19,
        ID_STRING_GD_REFRESH_TOKEN = 20,
        ID_STRING_CODE_VERIFIER = 21,
        ID_STRING_PROXY_SSH_KEY_TEXT = 22,
        ID_STRING_PROXY_SSH_KEY_PATH = 23,
        ID_STRING_PROXY_SSH_KEY_PASSWORD = 24,
        ID_STRING_SSH_TUNNELS = 25,
        ID_STRING_TELNET_PROXY_CONNECT_COMMAND = 26,
        ID_STRING_PROXY_EXCLUSION = 27,
        ID_STRING_JUMP_HOST = 28,
        ID_STRING_JUMP_SSH_KEY_TEXT = 29,
        ID_STRING_JUMP_SSH_KEY_PATH = 30,
        ID_STRING_JUMP_SSH_KEY_PASSWORD = 31,
        ID_STRING_JUMP_USER = 32,
        ID_STRING_JUMP_PASSWORD = 33,
        ID_STRING_X11_AUTHENTICATION = 34,
        ID_STRING_X11_AUTHORITY_FILE = 35,
        ID_STRING_X11_DISPLAY = 36,
        ID_STRING_TELNET_EXPECTED_PASSWORD_PROMPT = 37,
        ID_STRING_TELNET_EXPECTED_USER_PROMPT = 38,
    }

    /// <summary>
    /// This numbering is separate from StringId and runs from 1 to 28, so the same integer names
    /// different settings depending on which enum it belongs to.
    /// </summary>
    internal enum ValueId
    {
        ID_VALUE_PORT = 1,
        ID_VALUE_PROXY_PORT = 2,
        ID_VALUE_PROXY_TYPE = 3,
        ID_VALUE_PROXY_RESOLVE_HINT = 4,
        ID_VALUE_USE_SSL = 5,
        ID_VALUE_FTP_SSL_IS_IMPLICIT = 6,
        ID_VALUE_FTP_SECURE_CONTROL_CHANNEL = 7,
        ID_VALUE_FTP_SECURE_DATA_CHANNEL = 8,
        ID_VALUE_SSL_DISABLE_TLS = 9,
        ID_VALUE_SSL_ENABLE_SSL_V3 = 10,
        ID_VALUE_VERBOSE_LEVEL = 11,
        ID_VALUE_NO_COMMAND_REPLY_LOG = 12,
        ID_VALUE_USE_AGENT = 13,
        ID_VALUE_TFTP_TIMEOUT = 14,
        ID_VALUE_LOCAL_PORT = 15,
        ID_VALUE_TFTP_WINDOWSIZE = 16,
        ID_VALUE_TERMINAL_VIRTUAL_LINE_END = 17,
        ID_VALUE_TERMINAL_VIRTUAL_LINE_WRAP = 18,
        ID_VALUE_TERMINAL_LINE_COUNT_MAX = 19,
        ID_VALUE_SSH_TUNNELS_ONLY = 20,
        ID_VALUE_SSH_AGENT_FORWARDING = 21,
        ID_VALUE_PROXY_EXCLUDE_LOCAL = 22,
        ID_VALUE_INTERNET_PROTOCOL = 23,
        ID_VALUE_JUMP_PORT = 24,
        ID_VALUE_TCP_KEEP_ALIVE = 25,
        ID_VALUE_PING_INTERVAL = 26,
        ID_VALUE_X11_FORWARDING = 27,
        ID_VALUE_IS_POORMAN_GRAPHIC = 28,
    }
}
