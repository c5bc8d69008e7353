/* Stands in for the native IxdaZo protocol library: shared declarations of the replacement. */
#ifndef IXDAZO_H
#define IXDAZO_H

#include <pthread.h>
#include <stdint.h>
#include <libssh2.h>
#include <libssh2_sftp.h>

#define EXPORT __attribute__((visibility("default")))

typedef int64_t (*ixz_callback_t)(uint16_t instance, uint16_t method, int64_t arg);

/* callback methods (MethodId) */
enum { CB_NEED_STRING, CB_RELEASE_STRING, CB_NEED_VALUE, CB_RESULT, CB_DISCONNECTED, CB_LOG, CB_NEW_DATA,
       CB_SSL_STACK_VERIFY, CB_FILE_EXISTS, CB_SSH_SERVER_AUTHENTICATION, CB_SSL_CERTIFICATE_VERIFY, CB_CONNECTED,
       CB_TRANSFER_COMPLETED, CB_PROGRESS_2 };

/* string and value ids (StringId, ValueId) */
enum { S_USER = 1, S_HOST = 2, S_PASSWORD = 3, S_SSH_KEY_TEXT = 8, S_SSH_KEY_PATH = 9, S_SSH_KEY_PASSWORD = 10,
       S_SSH_KNOWNHOSTS_PATH = 12 };
enum { V_PORT = 1 };

/* completion codes (CompletionCode) */
enum { C_SUCCESS = 0, C_FAIL = -1, C_OUT_OF_MEMORY = -2, C_PERMISSION_DENIED = -3, C_FILE_DOES_EXIST = -5,
       C_PATH_DOES_NOT_EXIST = -10, C_HOST_NOT_FOUND = -15, C_CONNECTION_REFUSED = -18, C_NOT_CONNECTED = -23,
       C_ABORTED = -25, C_NOT_IMPLEMENTED = -26, C_CERTIFICATE_UNTRUSTED = -31, C_BUFFER_TOO_SMALL = -33,
       C_SSH_FAIL_CONNECTION = -3000, C_SSH_LOST_CONNECTION = -3001, C_SCP_FAIL = -4001 };

/* transfer types (ResultType) */
enum { R_EMPTY, R_LIST, R_RENAME, R_NEWDIR, R_DELETE, R_DOWNLOAD, R_UPLOAD, R_MOVE, R_COPY, R_ISCONNECTED,
       R_EMPTYTRASH, R_COMMAND };

/* the list item as the managed side reads it (SftpNativeAPI.Item) */
typedef struct
{
    char *name;
    int64_t size;
    int16_t year;
    int8_t month, day, hour, min, sec;
    uint8_t pad;
    uint8_t isDir;
} ixz_list_item;

typedef struct
{
    char *path;
    int16_t result;
    int16_t type; /* 0 file, 1 folder */
    uint8_t isRemote;
} ixz_item;

struct ixz_conn;

typedef struct ixz_transfer
{
    int16_t type, result;
    void *tag;
    void *buffer;
    uint32_t bufferSize;
    uint8_t mode;
    char *path, *arg;         /* operation arguments (copied) */
    ixz_item *items;
    uint32_t itemCount, cursor;
    ixz_list_item *list;
    uint32_t listCount, listCap;
    char *reply;
    int64_t size, progress;
    volatile int aborted;
    int inCallback, released;
    int overwriteAll;
    struct ixz_conn *conn;
    struct ixz_transfer *next;
} ixz_transfer;

typedef struct ixz_conn
{
    int isScp;
    uint16_t instance;
    ixz_callback_t cb;
    pthread_t thread;         /* runs the protocol; never enters managed code */
    int started;
    pthread_t cbThread;       /* makes the callbacks for it (managed code's signals would break its I/O) */
    int cbStarted, cbExit, reqState;
    uint16_t reqMethod;
    int64_t reqArg, reqResult;
    pthread_mutex_t cbMutex;
    pthread_cond_t cbCond;
    pthread_mutex_t mutex;
    pthread_cond_t cond;
    ixz_transfer *head, *tail;
    ixz_item *pending;
    uint32_t pendingCount;
    volatile int stop;
    int bufferSize;
    int showHidden;
    char *home;
    int sock;
    LIBSSH2_SESSION *ssh;
    LIBSSH2_SFTP *sftp;
    int options;              /* protocol options given to New (FTP: passive mode) */
} ixz_conn;

/* core.c */
char *ixz_strdup(const char *s);
char *ixz_need_string(ixz_conn *c, uint16_t id);
int64_t ixz_need_value(ixz_conn *c, uint16_t id);
void ixz_log(ixz_conn *c, const char *fmt, ...);
int64_t ixz_call(ixz_conn *c, uint16_t method, int64_t arg);
void ixz_progress(ixz_transfer *t, uint16_t index);
ixz_conn *ixz_conn_new(int isScp, uint16_t instance, ixz_callback_t cb, void *(*worker)(void *));
ixz_transfer *ixz_op(ixz_conn *c, int16_t type, const char *path, const char *arg, uint8_t mode, int takeItems,
                     void *buffer, uint32_t bufferSize);
ixz_transfer *ixz_next_job(ixz_conn *c);
void ixz_complete(ixz_transfer *t);
void ixz_add_item(ixz_conn *c, const char *path, uint8_t isRemote);
void ixz_item_set(ixz_transfer *t, const char *path, int16_t result, int16_t type);
ixz_list_item *ixz_list_add(ixz_transfer *t, const char *name, int64_t size, int isDir, int64_t mtime);
void ixz_disconnect(ixz_conn *c);
void ixz_release(ixz_conn *c);
int ixz_start(ixz_conn *c, void *(*worker)(void *));
void ixz_end_callbacks(ixz_conn *c);
void ixz_abort(ixz_conn *c, ixz_transfer *t);
char *ixz_join(const char *dir, const char *name);
const char *ixz_base(const char *path);

/* ssh.c */
void *ixz_ssh_worker(void *arg);

/* ftp.c: FTP/FTPS over libcurl, and the libcurl helpers that TFTP and WebDAV share */
#include <curl/curl.h>
enum { S_ACCOUNT = 4, S_SSL_KNOWNHOSTS_PATH = 13, S_WEBDAV_RESOURCE_PATH = 15 };
enum { V_USE_SSL = 5, V_FTP_SSL_IS_IMPLICIT = 6, V_FTP_SECURE_CONTROL_CHANNEL = 7, V_FTP_SECURE_DATA_CHANNEL = 8,
       V_TFTP_TIMEOUT = 14, V_TFTP_WINDOWSIZE = 16 };
enum { C_FTP_LOGIN_DENIED = -1001 };

/* one transfer's data between libcurl and memory or a local file */
typedef struct
{
    ixz_transfer *t;
    unsigned char *mem;
    uint32_t memSize;
    int fd;
    int64_t done;
    int tooSmall;
    uint16_t index;
    int64_t reported;
} ixz_io;

void ixz_curl_init(void);
void ixz_curl_io(CURL *h, ixz_io *io, int upload);
int ixz_curl_code(CURLcode rc);
int ixz_cert_accept(ixz_conn *c, CURL *h, const char *host, int port);
int ixz_conflict(ixz_transfer *t, const char *path);
char *ixz_url_path(const char *path);
void *ixz_ftp_worker(void *arg);

/* tftp.c */
void *ixz_tftp_worker(void *arg);

/* webdav.c */
void *ixz_webdav_worker(void *arg);

/* terminal.c: the terminal of the SSH and telnet clients, over libvterm */
#include <vterm.h>

typedef struct { uint32_t ch; uint8_t fg, bg, flags; } ixz_cell;
typedef struct { ixz_cell *cells; int count; char *text; uint8_t *attrs; int bytes; } ixz_line;
typedef struct { uint32_t *text, *upper; int length; uint8_t isComplete, fg, bg, underline; } ixz_word;

typedef struct ixz_term
{
    pthread_mutex_t mutex;    /* held from TerminalLockText to TerminalUnlockText */
    VTerm *vt;
    VTermScreen *screen;
    int rows, cols, resized, cursorRow, cursorCol, cursorVisible;
    ixz_line *sb;             /* scrollback, oldest first */
    int sbCount, sbCap, sbMax;
    ixz_line *snap;           /* the text as last locked */
    int snapCount, outPos, lockedCursorRow, lockedCursorCol;
    ixz_word *words;
    int wordCount;
    pthread_mutex_t outMutex; /* bytes queued for the server */
    char *outBuf;
    size_t outLen, outCap;
    int wake[2];
} ixz_term;

ixz_term *ixz_term_new(int sbMax);
void ixz_term_free(ixz_term *t);
void ixz_term_input(ixz_term *t, const char *data, size_t len);
void ixz_term_queue(ixz_term *t, const char *data, size_t len);
char *ixz_term_take(ixz_term *t, size_t *len, int *resized, int *rows, int *cols);
void ixz_term_wake(ixz_term *t);

/* a terminal connection (SSH shell, telnet) */
typedef struct { ixz_conn c; ixz_term *term; } ixz_shell;

/* ssh.c, for the shell and the tunnel (isScp 2: no file system) */
int tcp_connect(const char *host, int port, int *code);
int check_host_key(ixz_conn *c, const char *host, int port);
int open_session(ixz_conn *c);
void close_session(ixz_conn *c);

#endif
