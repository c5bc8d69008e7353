/* Stands in for the native IxdaZo protocol library: SFTP and SCP over libssh2. The worker thread of a
 * connection connects, checks the host key, authenticates, then runs the queued operations. SCP copies files
 * with libssh2's scp channel and lists, makes, moves and removes through commands run on the server. */
#include <arpa/inet.h>
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/stat.h>
#include <unistd.h>
#include "ixdazo.h"

static pthread_once_t init_once = PTHREAD_ONCE_INIT;
static void init_lib(void) { libssh2_init(0); }

/* ---- connection ---- */

int tcp_connect(const char *host, int port, int *code)
{
    struct addrinfo hints = { 0 }, *res, *ai;
    char service[16];
    int s = -1;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(service, sizeof service, "%d", port);
    if (getaddrinfo(host, service, &hints, &res) != 0)
    {
        *code = C_HOST_NOT_FOUND;
        return -1;
    }
    for (ai = res; ai; ai = ai->ai_next)
    {
        s = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (s >= 0 && connect(s, ai->ai_addr, ai->ai_addrlen) == 0)
            break;
        if (s >= 0)
            close(s);
        s = -1;
    }
    freeaddrinfo(res);
    if (s < 0)
        *code = C_CONNECTION_REFUSED;
    return s;
}

static void base64(const unsigned char *in, size_t n, char *out)
{
    static const char t[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t o = 0;
    for (size_t i = 0; i < n; i += 3)
    {
        uint32_t v = in[i] << 16 | (i + 1 < n ? in[i + 1] << 8 : 0) | (i + 2 < n ? in[i + 2] : 0);
        out[o++] = t[v >> 18 & 63];
        out[o++] = t[v >> 12 & 63];
        if (i + 1 < n) out[o++] = t[v >> 6 & 63];
        if (i + 2 < n) out[o++] = t[v & 63];
    }
    out[o] = 0;
}

/* Checks the server key against the known-hosts file; asks the managed side when it is unknown or changed. */
int check_host_key(ixz_conn *c, const char *host, int port)
{
    size_t len;
    int type, code = 3, response;
    const char *key = libssh2_session_hostkey(c->ssh, &len, &type);
    const unsigned char *hash = (const unsigned char *)libssh2_hostkey_hash(c->ssh, LIBSSH2_HOSTKEY_HASH_SHA256);
    char fingerprint[80] = "SHA256:";
    char *path = ixz_need_string(c, S_SSH_KNOWNHOSTS_PATH);
    int keyType = type == LIBSSH2_HOSTKEY_TYPE_RSA ? LIBSSH2_KNOWNHOST_KEY_SSHRSA
                : type == LIBSSH2_HOSTKEY_TYPE_DSS ? LIBSSH2_KNOWNHOST_KEY_SSHDSS
                : type == LIBSSH2_HOSTKEY_TYPE_ECDSA_256 ? LIBSSH2_KNOWNHOST_KEY_ECDSA_256
                : type == LIBSSH2_HOSTKEY_TYPE_ECDSA_384 ? LIBSSH2_KNOWNHOST_KEY_ECDSA_384
                : type == LIBSSH2_HOSTKEY_TYPE_ECDSA_521 ? LIBSSH2_KNOWNHOST_KEY_ECDSA_521
                : LIBSSH2_KNOWNHOST_KEY_ED25519;
    int mask = LIBSSH2_KNOWNHOST_TYPE_PLAIN | LIBSSH2_KNOWNHOST_KEYENC_RAW | keyType;
    LIBSSH2_KNOWNHOSTS *kh = libssh2_knownhost_init(c->ssh);
    if (!key || !hash || !kh)
    {
        free(path);
        return C_SSH_FAIL_CONNECTION;
    }
    base64(hash, 32, fingerprint + 7);
    if (path && *path)
    {
        libssh2_knownhost_readfile(kh, path, LIBSSH2_KNOWNHOST_FILE_OPENSSH);
        switch (libssh2_knownhost_checkp(kh, host, port, key, len, mask, NULL))
        {
        case LIBSSH2_KNOWNHOST_CHECK_MATCH: code = 0; break;
        case LIBSSH2_KNOWNHOST_CHECK_MISMATCH: code = 1; break;
        default: code = 3; break;
        }
    }
    if (code)
    {
        struct { char *fingerprint; uint16_t code; } args = { fingerprint, (uint16_t)code };
        response = (int)ixz_call(c, CB_SSH_SERVER_AUTHENTICATION, (int64_t)(intptr_t)&args);
        if (response != 5 && response != 6)
            code = -1;
        else if (response == 6 && path && *path)
        {
            char name[300];
            if (port == 22)
                snprintf(name, sizeof name, "%s", host);
            else
                snprintf(name, sizeof name, "[%s]:%d", host, port);
            libssh2_knownhost_addc(kh, name, NULL, key, len, NULL, 0, mask, NULL);
            libssh2_knownhost_writefile(kh, path, LIBSSH2_KNOWNHOST_FILE_OPENSSH);
        }
    }
    libssh2_knownhost_free(kh);
    free(path);
    return code < 0 ? C_CERTIFICATE_UNTRUSTED : C_SUCCESS;
}

static int authenticate(ixz_conn *c, const char *user)
{
    char *keyPath = ixz_need_string(c, S_SSH_KEY_PATH), *keyText = NULL, *phrase = NULL;
    int rc = -1;
    if (!keyPath || !*keyPath)
        keyText = ixz_need_string(c, S_SSH_KEY_TEXT);
    if ((keyPath && *keyPath) || (keyText && *keyText))
    {
        for (int attempt = 0; attempt < 2 && rc != 0; attempt++)
        {
            if (attempt)
                phrase = ixz_need_string(c, S_SSH_KEY_PASSWORD);
            if (keyPath && *keyPath)
                rc = libssh2_userauth_publickey_fromfile(c->ssh, user, NULL, keyPath, phrase ? phrase : "");
            else
                rc = libssh2_userauth_publickey_frommemory(c->ssh, user, strlen(user), NULL, 0, keyText,
                                                           strlen(keyText), phrase ? phrase : "");
        }
    }
    else
    {
        char *password = ixz_need_string(c, S_PASSWORD);
        rc = libssh2_userauth_password(c->ssh, user, password ? password : "");
        if (password)
        {
            memset(password, 0, strlen(password));
            free(password);
        }
    }
    if (phrase)
    {
        memset(phrase, 0, strlen(phrase));
        free(phrase);
    }
    free(keyPath);
    free(keyText);
    return rc == 0 ? C_SUCCESS : C_PERMISSION_DENIED;
}

static int run_command(ixz_conn *c, const char *command, char **out);

int open_session(ixz_conn *c)
{
    char *host = ixz_need_string(c, S_HOST), *user = ixz_need_string(c, S_USER);
    int port = (int)ixz_need_value(c, V_PORT), code = C_SUCCESS;
    if (port <= 0)
        port = 22;
    if (!host || !*host)
        code = C_HOST_NOT_FOUND;
    else if ((c->sock = tcp_connect(host, port, &code)) >= 0)
    {
        ixz_log(c, "Connected to %s:%d", host, port);
        c->ssh = libssh2_session_init();
        libssh2_session_set_blocking(c->ssh, 1);
        if (libssh2_session_handshake(c->ssh, c->sock) != 0)
        {
            char *message = NULL;
            libssh2_session_last_error(c->ssh, &message, NULL, 0);
            ixz_log(c, "SSH handshake failed: %s", message ? message : "");
            code = C_SSH_FAIL_CONNECTION;
        }
        else if ((code = check_host_key(c, host, port)) == C_SUCCESS &&
                 (code = authenticate(c, user ? user : "")) == C_SUCCESS)
        {
            ixz_log(c, "Authenticated as %s", user ? user : "");
            if (c->isScp > 1)
                ; /* a shell or a tunnel */
            else if (c->isScp)
            {
                char *pwd = NULL;
                if (run_command(c, "pwd", &pwd) == 0 && pwd)
                    pwd[strcspn(pwd, "\r\n")] = 0;
                c->home = pwd ? pwd : strdup("/");
            }
            else
            {
                char home[4096];
                c->sftp = libssh2_sftp_init(c->ssh);
                if (!c->sftp)
                    code = C_SSH_FAIL_CONNECTION;
                else if (libssh2_sftp_realpath(c->sftp, ".", home, sizeof home) > 0)
                    c->home = strdup(home);
                else
                    c->home = strdup("/");
            }
        }
    }
    free(host);
    free(user);
    return code;
}

void close_session(ixz_conn *c)
{
    if (c->sftp)
        libssh2_sftp_shutdown(c->sftp);
    if (c->ssh)
    {
        libssh2_session_disconnect(c->ssh, "bye");
        libssh2_session_free(c->ssh);
    }
    if (c->sock >= 0)
        close(c->sock);
    c->sftp = NULL;
    c->ssh = NULL;
    c->sock = -1;
}

/* ---- commands (SCP) ---- */

static int run_command(ixz_conn *c, const char *command, char **out)
{
    LIBSSH2_CHANNEL *ch = libssh2_channel_open_session(c->ssh);
    size_t n = 0, cap = 256;
    char *buf = malloc(cap), chunk[4096];
    ssize_t r;
    int status = -1;
    if (!ch)
    {
        free(buf);
        return -1;
    }
    if (libssh2_channel_exec(ch, command) == 0)
    {
        while ((r = libssh2_channel_read(ch, chunk, sizeof chunk)) > 0)
        {
            while (n + r + 1 > cap)
                buf = realloc(buf, cap *= 2);
            memcpy(buf + n, chunk, r);
            n += r;
        }
        while (libssh2_channel_read_stderr(ch, chunk, sizeof chunk) > 0)
            ;
        libssh2_channel_send_eof(ch);
        libssh2_channel_close(ch);
        libssh2_channel_wait_closed(ch);
        status = libssh2_channel_get_exit_status(ch);
    }
    libssh2_channel_free(ch);
    buf[n] = 0;
    if (out)
        *out = buf;
    else
        free(buf);
    return status;
}

static char *quote(const char *s)
{
    char *r = malloc(strlen(s) * 4 + 3), *o = r;
    *o++ = '\'';
    for (; *s; s++)
    {
        if (*s == '\'')
        {
            memcpy(o, "'\\''", 4);
            o += 4;
        }
        else
            *o++ = *s;
    }
    *o++ = '\'';
    *o = 0;
    return r;
}

static int command2(ixz_conn *c, const char *fmt, const char *a, const char *b)
{
    char *qa = quote(a), *qb = b ? quote(b) : NULL;
    char *cmd = malloc(strlen(fmt) + strlen(qa) + (qb ? strlen(qb) : 0) + 1);
    sprintf(cmd, fmt, qa, qb ? qb : "");
    int status = run_command(c, cmd, NULL);
    free(cmd);
    free(qa);
    free(qb);
    return status;
}

/* ---- remote file system, through SFTP or commands ---- */

static int sftp_code(ixz_conn *c)
{
    switch (libssh2_sftp_last_error(c->sftp))
    {
    case LIBSSH2_FX_NO_SUCH_FILE:
    case LIBSSH2_FX_NO_SUCH_PATH: return C_PATH_DOES_NOT_EXIST;
    case LIBSSH2_FX_PERMISSION_DENIED: return C_PERMISSION_DENIED;
    case LIBSSH2_FX_FILE_ALREADY_EXISTS: return C_FILE_DOES_EXIST;
    default: return C_FAIL;
    }
}

/* Fills t's list with the folder's entries, or with the file itself. */
static int remote_list(ixz_conn *c, ixz_transfer *t, const char *path)
{
    if (c->isScp)
    {
        char *out = NULL, *line, *save;
        char *q = quote(path);
        char *cmd = malloc(strlen(q) * 3 + 200);
        sprintf(cmd, "if [ -d %s ]; then find %s -mindepth 1 -maxdepth 1 -printf '%%y %%s %%T@ %%f\\n'; "
                     "else find %s -maxdepth 0 -printf '%%y %%s %%T@ %%f\\n'; fi", q, q, q);
        int status = run_command(c, cmd, &out);
        free(cmd);
        free(q);
        if (status != 0)
        {
            free(out);
            return C_PATH_DOES_NOT_EXIST;
        }
        for (line = strtok_r(out, "\n", &save); line; line = strtok_r(NULL, "\n", &save))
        {
            char kind;
            long long size;
            double when;
            int used = 0;
            if (sscanf(line, "%c %lld %lf %n", &kind, &size, &when, &used) == 3 && used &&
                (c->showHidden || line[used] != '.'))
                ixz_list_add(t, line[used] == 0 ? ixz_base(path) : line + used, size, kind == 'd', (int64_t)when);
        }
        free(out);
        return C_SUCCESS;
    }
    LIBSSH2_SFTP_ATTRIBUTES a;
    if (libssh2_sftp_stat(c->sftp, path, &a) != 0)
        return sftp_code(c);
    if (!LIBSSH2_SFTP_S_ISDIR(a.permissions))
    {
        ixz_list_add(t, ixz_base(path), (int64_t)a.filesize, 0, a.mtime);
        return C_SUCCESS;
    }
    LIBSSH2_SFTP_HANDLE *h = libssh2_sftp_opendir(c->sftp, path);
    char name[1024];
    if (!h)
        return sftp_code(c);
    while (libssh2_sftp_readdir(h, name, sizeof name, &a) > 0)
    {
        if (!strcmp(name, ".") || !strcmp(name, "..") || (!c->showHidden && name[0] == '.'))
            continue;
        ixz_list_add(t, name, (int64_t)a.filesize, LIBSSH2_SFTP_S_ISDIR(a.permissions), a.mtime);
    }
    libssh2_sftp_closedir(h);
    return C_SUCCESS;
}

static int remote_is_dir(ixz_conn *c, const char *path, int *isDir)
{
    if (c->isScp)
    {
        int status = command2(c, "test -d %s", path, NULL);
        *isDir = status == 0;
        return (status == 0 || command2(c, "test -e %s", path, NULL) == 0) ? C_SUCCESS : C_PATH_DOES_NOT_EXIST;
    }
    LIBSSH2_SFTP_ATTRIBUTES a;
    if (libssh2_sftp_stat(c->sftp, path, &a) != 0)
        return sftp_code(c);
    *isDir = LIBSSH2_SFTP_S_ISDIR(a.permissions);
    return C_SUCCESS;
}

static int remote_mkdir(ixz_conn *c, const char *path)
{
    if (c->isScp)
        return command2(c, "mkdir %s", path, NULL) == 0 ? C_SUCCESS : C_SCP_FAIL;
    return libssh2_sftp_mkdir(c->sftp, path, 0755) == 0 ? C_SUCCESS : sftp_code(c);
}

static int remote_rename(ixz_conn *c, const char *from, const char *to)
{
    if (c->isScp)
        return command2(c, "mv -f %s %s", from, to) == 0 ? C_SUCCESS : C_SCP_FAIL;
    return libssh2_sftp_rename_ex(c->sftp, from, strlen(from), to, strlen(to),
                                  LIBSSH2_SFTP_RENAME_OVERWRITE | LIBSSH2_SFTP_RENAME_ATOMIC | LIBSSH2_SFTP_RENAME_NATIVE) == 0
               ? C_SUCCESS : sftp_code(c);
}

static int remote_delete(ixz_conn *c, const char *path)
{
    int isDir = 0, code;
    if (c->isScp)
        return command2(c, "rm -rf -- %s", path, NULL) == 0 ? C_SUCCESS : C_SCP_FAIL;
    if ((code = remote_is_dir(c, path, &isDir)) != C_SUCCESS)
        return code;
    if (!isDir)
        return libssh2_sftp_unlink(c->sftp, path) == 0 ? C_SUCCESS : sftp_code(c);
    ixz_transfer sub = { 0 };
    int saved = c->showHidden;
    c->showHidden = 1;
    code = remote_list(c, &sub, path);
    c->showHidden = saved;
    for (uint32_t i = 0; i < sub.listCount; i++)
    {
        char *child = ixz_join(path, sub.list[i].name);
        if (code == C_SUCCESS)
            code = remote_delete(c, child);
        free(child);
        free(sub.list[i].name);
    }
    free(sub.list);
    if (code == C_SUCCESS && libssh2_sftp_rmdir(c->sftp, path) != 0)
        code = sftp_code(c);
    return code;
}

/* ---- file transfers ---- */

/* Streams data between a local file descriptor or memory and a remote file. */
typedef struct
{
    int fd;
    unsigned char *mem;
    uint32_t memSize;
} ixz_local;

static int transfer_file(ixz_conn *c, ixz_transfer *t, const char *remote, ixz_local *local, int upload, uint16_t index)
{
    size_t chunk = c->bufferSize > 0 ? (size_t)c->bufferSize : 32768;
    char *buf = malloc(chunk);
    int64_t done = 0, total = 0;
    int code = C_SUCCESS;
    LIBSSH2_SFTP_HANDLE *h = NULL;
    LIBSSH2_CHANNEL *ch = NULL;
    struct stat st;
    ssize_t r;

    if (upload)
        total = local->mem ? local->memSize : (fstat(local->fd, &st) == 0 ? st.st_size : 0);
    if (c->isScp)
    {
        libssh2_struct_stat sst;
        if (upload)
            ch = libssh2_scp_send64(c->ssh, remote, 0644, total, 0, 0);
        else if ((ch = libssh2_scp_recv2(c->ssh, remote, &sst)))
            total = sst.st_size;
        if (!ch)
        {
            char *message = NULL;
            libssh2_session_last_error(c->ssh, &message, NULL, 0);
            ixz_log(c, "SCP %s failed: %s", remote, message ? message : "");
            code = upload ? C_SCP_FAIL : C_PATH_DOES_NOT_EXIST;
        }
    }
    else
    {
        h = upload ? libssh2_sftp_open(c->sftp, remote, LIBSSH2_FXF_WRITE | LIBSSH2_FXF_CREAT | LIBSSH2_FXF_TRUNC, 0644)
                   : libssh2_sftp_open(c->sftp, remote, LIBSSH2_FXF_READ, 0);
        if (!h)
            code = sftp_code(c);
        else if (!upload)
        {
            LIBSSH2_SFTP_ATTRIBUTES a;
            if (libssh2_sftp_fstat(h, &a) == 0)
                total = (int64_t)a.filesize;
        }
    }
    t->size += total;
    if (!upload && local->mem && total > local->memSize)
        code = C_BUFFER_TOO_SMALL;
    while (code == C_SUCCESS && done < total)
    {
        size_t want = (size_t)(total - done) < chunk ? (size_t)(total - done) : chunk;
        if (t->aborted)
        {
            code = C_ABORTED;
            break;
        }
        if (upload)
        {
            if (local->mem)
                memcpy(buf, local->mem + done, want), r = (ssize_t)want;
            else
                r = read(local->fd, buf, want);
            if (r <= 0)
            {
                code = C_FAIL;
                break;
            }
            for (ssize_t off = 0; off < r && code == C_SUCCESS;)
            {
                ssize_t w = ch ? libssh2_channel_write(ch, buf + off, r - off) : libssh2_sftp_write(h, buf + off, r - off);
                if (w <= 0)
                    code = c->isScp ? C_SCP_FAIL : sftp_code(c);
                else
                    off += w;
            }
        }
        else
        {
            r = ch ? libssh2_channel_read(ch, buf, want) : libssh2_sftp_read(h, buf, want);
            if (r <= 0)
            {
                code = c->isScp ? C_SCP_FAIL : sftp_code(c);
                break;
            }
            if (local->mem)
                memcpy(local->mem + done, buf, r);
            else if (write(local->fd, buf, r) != r)
                code = C_FAIL;
        }
        if (code == C_SUCCESS)
        {
            done += r;
            t->progress += r;
            ixz_progress(t, index);
        }
    }
    if (ch)
    {
        if (upload)
        {
            libssh2_channel_send_eof(ch);
            libssh2_channel_wait_eof(ch);
        }
        libssh2_channel_close(ch);
        libssh2_channel_wait_closed(ch);
        libssh2_channel_free(ch);
    }
    if (h)
        libssh2_sftp_close(h);
    free(buf);
    return code;
}

/* Asks what to do when the target exists and the mode wants conflicts detected: 0 skip, 1 abort, 2 overwrite. */
static int on_conflict(ixz_transfer *t, const char *path)
{
    if (t->mode != 1 || t->overwriteAll)
        return 2;
    int64_t r = ixz_call(t->conn, CB_FILE_EXISTS, (int64_t)(intptr_t)path);
    if (r == 3)
        t->overwriteAll = 1;
    return r == 3 ? 2 : (int)r;
}

static int remote_exists(ixz_conn *c, const char *path)
{
    int isDir;
    return remote_is_dir(c, path, &isDir) == C_SUCCESS;
}

static int download(ixz_conn *c, ixz_transfer *t, const char *remote, const char *localDir, uint16_t index)
{
    int isDir = 0, code = remote_is_dir(c, remote, &isDir);
    char *local = ixz_join(localDir, ixz_base(remote));
    if (code == C_SUCCESS && isDir)
    {
        ixz_transfer sub = { 0 };
        if (mkdir(local, 0755) != 0 && errno != EEXIST)
            code = C_PERMISSION_DENIED;
        else
            code = remote_list(c, &sub, remote);
        for (uint32_t i = 0; i < sub.listCount; i++)
        {
            char *child = ixz_join(remote, sub.list[i].name);
            if (code == C_SUCCESS && !t->aborted)
                code = download(c, t, child, local, index);
            free(child);
            free(sub.list[i].name);
        }
        free(sub.list);
    }
    else if (code == C_SUCCESS)
    {
        int action = access(local, F_OK) == 0 ? on_conflict(t, local) : 2;
        if (action == 1)
            t->aborted = 1, code = C_ABORTED;
        else if (action == 2)
        {
            ixz_local l = { open(local, O_WRONLY | O_CREAT | O_TRUNC, 0644), NULL, 0 };
            code = l.fd < 0 ? C_PERMISSION_DENIED : transfer_file(c, t, remote, &l, 0, index);
            if (l.fd >= 0)
                close(l.fd);
        }
    }
    free(local);
    return code;
}

static int upload(ixz_conn *c, ixz_transfer *t, const char *local, const char *remoteDir, uint16_t index)
{
    struct stat st;
    int code = C_SUCCESS;
    char *remote = ixz_join(remoteDir, ixz_base(local));
    if (stat(local, &st) != 0)
        code = C_PATH_DOES_NOT_EXIST;
    else if (S_ISDIR(st.st_mode))
    {
        DIR *d = opendir(local);
        struct dirent *e;
        if (!remote_exists(c, remote))
            code = remote_mkdir(c, remote);
        while (d && code == C_SUCCESS && !t->aborted && (e = readdir(d)))
        {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
                continue;
            char *child = ixz_join(local, e->d_name);
            code = upload(c, t, child, remote, index);
            free(child);
        }
        if (d)
            closedir(d);
    }
    else
    {
        int action = remote_exists(c, remote) ? on_conflict(t, remote) : 2;
        if (action == 1)
            t->aborted = 1, code = C_ABORTED;
        else if (action == 2)
        {
            ixz_local l = { open(local, O_RDONLY), NULL, 0 };
            code = l.fd < 0 ? C_PERMISSION_DENIED : transfer_file(c, t, remote, &l, 1, index);
            if (l.fd >= 0)
                close(l.fd);
        }
    }
    free(remote);
    return code;
}

/* Copies on the server: a command for SCP; for SFTP the data goes through this client. */
static int remote_copy(ixz_conn *c, ixz_transfer *t, const char *from, const char *toDir)
{
    char *to = ixz_join(toDir, ixz_base(from));
    int isDir = 0, code;
    if (c->isScp)
        code = command2(c, "cp -rf -- %s %s", from, to) == 0 ? C_SUCCESS : C_SCP_FAIL;
    else if ((code = remote_is_dir(c, from, &isDir)) == C_SUCCESS && isDir)
    {
        ixz_transfer sub = { 0 };
        if (!remote_exists(c, to))
            code = remote_mkdir(c, to);
        if (code == C_SUCCESS)
            code = remote_list(c, &sub, from);
        for (uint32_t i = 0; i < sub.listCount; i++)
        {
            char *child = ixz_join(from, sub.list[i].name);
            if (code == C_SUCCESS)
                code = remote_copy(c, t, child, to);
            free(child);
            free(sub.list[i].name);
        }
        free(sub.list);
    }
    else if (code == C_SUCCESS)
    {
        LIBSSH2_SFTP_ATTRIBUTES a;
        unsigned char *mem = NULL;
        uint32_t size = 0;
        if (libssh2_sftp_stat(c->sftp, from, &a) == 0)
            size = (uint32_t)a.filesize;
        mem = malloc(size ? size : 1);
        ixz_local l = { -1, mem, size };
        code = transfer_file(c, t, from, &l, 0, 0);
        if (code == C_SUCCESS)
            code = transfer_file(c, t, to, &l, 1, 0);
        free(mem);
    }
    free(to);
    return code;
}

/* ---- the worker ---- */

static char *parent_of(const char *path)
{
    const char *b = ixz_base(path);
    size_t n = (size_t)(b - path);
    char *r = malloc(n + 2);
    if (n == 0)
        strcpy(r, ".");
    else
    {
        memcpy(r, path, n);
        r[n] = 0;
    }
    return r;
}

static void run_job(ixz_conn *c, ixz_transfer *t)
{
    int code = C_SUCCESS, isDir;
    switch (t->type)
    {
    case R_LIST:
        code = remote_list(c, t, t->path);
        break;
    case R_NEWDIR:
        code = remote_mkdir(c, t->path);
        break;
    case R_RENAME:
    {
        char *parent = parent_of(t->path), *to = ixz_join(parent, t->arg);
        isDir = 0;
        remote_is_dir(c, t->path, &isDir);
        code = remote_rename(c, t->path, to);
        ixz_item_set(t, t->path, (int16_t)code, (int16_t)isDir);
        free(parent);
        free(to);
        break;
    }
    case R_COMMAND:
        if (run_command(c, t->path, &t->reply) < 0)
            code = C_SCP_FAIL;
        break;
    case R_DOWNLOAD:
    case R_UPLOAD:
        if (t->buffer)
        {
            ixz_local l = { -1, t->buffer, t->bufferSize };
            code = transfer_file(c, t, t->path, &l, t->type == R_UPLOAD, 0);
            ixz_item_set(t, t->path, (int16_t)code, 0);
            break;
        }
        /* fall through */
    default:
        for (uint32_t i = 0; i < t->itemCount; i++)
        {
            const char *p = t->items[i].path;
            int r;
            isDir = 0;
            if (t->aborted)
                r = C_ABORTED;
            else if (t->type == R_UPLOAD)
            {
                struct stat st;
                isDir = stat(p, &st) == 0 && S_ISDIR(st.st_mode);
                r = upload(c, t, p, t->path, (uint16_t)i);
            }
            else
            {
                remote_is_dir(c, p, &isDir);
                if (t->type == R_DOWNLOAD)
                    r = download(c, t, p, t->path, (uint16_t)i);
                else if (t->type == R_DELETE)
                    r = remote_delete(c, p);
                else if (t->type == R_MOVE)
                {
                    char *to = ixz_join(t->path, ixz_base(p));
                    int exists = remote_exists(c, to), action = exists ? on_conflict(t, to) : 2;
                    r = action == 2 ? remote_rename(c, p, to) : action == 1 ? C_ABORTED : C_SUCCESS;
                    free(to);
                }
                else if (t->type == R_COPY)
                    r = remote_copy(c, t, p, t->path);
                else
                    r = C_NOT_IMPLEMENTED;
            }
            t->items[i].result = (int16_t)r;
            t->items[i].type = (int16_t)isDir;
            if (r != C_SUCCESS && code == C_SUCCESS)
                code = r;
        }
        break;
    }
    t->result = (int16_t)code;
    ixz_complete(t);
}

void *ixz_ssh_worker(void *arg)
{
    ixz_conn *c = arg;
    int code = open_session(c);
    if (code == C_SUCCESS)
    {
        ixz_call(c, CB_CONNECTED, 0);
        for (ixz_transfer *t; (t = ixz_next_job(c));)
            run_job(c, t);
    }
    else
        ixz_log(c, "Connection failed (%d)", code);
    close_session(c);
    ixz_call(c, CB_RESULT, code);
    ixz_call(c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(c);
    return NULL;
}

/* ---- exports ---- */

static void *conn_new(int isScp, uint16_t h, ixz_callback_t cb)
{
    pthread_once(&init_once, init_lib);
    return ixz_conn_new(isScp, h, cb, ixz_ssh_worker);
}

static int16_t conn_connect(ixz_conn *c)
{
    if (!c)
        return C_FAIL;
    if (c->started)
        return -27;
    return (int16_t)ixz_start(c, ixz_ssh_worker);
}

#define SSH_EXPORTS(P, IS_SCP)                                                                                   \
    EXPORT void *P##New(uint16_t h, ixz_callback_t cb) { return conn_new(IS_SCP, h, cb); }                      \
    EXPORT int16_t P##Connect(void *c) { return conn_connect(c); }                                            \
    EXPORT void P##Disconnect(void *c) { if (c) ixz_disconnect(c); }                                          \
    EXPORT void P##Release(void *c) { ixz_release(c); }                                                       \
    EXPORT void P##Abort(void *c, void *t) { if (c) ixz_abort(c, t); }                                        \
    EXPORT void *P##AddItem(void *c, void *path, uint8_t isRemote) { ixz_add_item(c, path, isRemote); return c; } \
    EXPORT void *P##Get(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_DOWNLOAD, dir, NULL, mode, 1, NULL, 0); }  \
    EXPORT void *P##Put(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_UPLOAD, dir, NULL, mode, 1, NULL, 0); }    \
    EXPORT void *P##Delete(void *c) { return ixz_op(c, R_DELETE, NULL, NULL, 0, 1, NULL, 0); }                         \
    EXPORT void *P##Move(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_MOVE, dir, NULL, mode, 1, NULL, 0); }     \
    EXPORT void *P##Copy(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_COPY, dir, NULL, mode, 1, NULL, 0); }     \
    EXPORT void *P##NewDir(void *c, void *path) { return ixz_op(c, R_NEWDIR, path, NULL, 0, 0, NULL, 0); }              \
    EXPORT void *P##QueryList(void *c, void *path) { return ixz_op(c, R_LIST, path, NULL, 0, 0, NULL, 0); }             \
    EXPORT void *P##Rename(void *c, void *path, void *name, uint8_t mode) { return ixz_op(c, R_RENAME, path, name, mode, 0, NULL, 0); } \
    EXPORT void *P##GetHomeDir(void *c) { return c ? ((ixz_conn *)c)->home : NULL; }                         \
    EXPORT void P##SetShowHidenFiles(void *c, uint8_t v) { if (c) ((ixz_conn *)c)->showHidden = v; }          \
    EXPORT void P##SetTransferBufferSize(void *c, int32_t n) { if (c && n > 0) ((ixz_conn *)c)->bufferSize = n; } \
    EXPORT void *P##PauseTransfer(void *c, void *t) { (void)c; (void)t; return NULL; }                        \
    EXPORT void *P##UnpauseTransfer(void *c, void *t) { (void)c; (void)t; return NULL; }                      \
    EXPORT void *P##Resume(void *c, void *t, uint8_t o) { (void)c; (void)t; (void)o; return NULL; }

SSH_EXPORTS(Sftp, 0)
SSH_EXPORTS(Scp, 1)

EXPORT void *SftpGetToMem(void *c, void *buf, uint32_t size, void *src) { return ixz_op(c, R_DOWNLOAD, src, NULL, 0, 0, buf, size); }
EXPORT void *SftpPutFromMem(void *c, void *dest, void *buf, uint32_t size) { return ixz_op(c, R_UPLOAD, dest, NULL, 0, 0, buf, size); }
EXPORT uint32_t SftpGetListItemCount(void *t) { return t ? ((ixz_transfer *)t)->listCount : 0; }
EXPORT uint32_t ScpGetListItemCount(void *t) { return t ? ((ixz_transfer *)t)->listCount : 0; }
EXPORT void *SftpGetListItem(void *t, uint32_t i)
{
    ixz_transfer *x = t;
    return (x && i < x->listCount) ? &x->list[i] : NULL;
}
EXPORT void *ScpExecuteCommand(void *c, void *cmd) { return ixz_op(c, R_COMMAND, cmd, NULL, 0, 0, NULL, 0); }
EXPORT void *ScpGetCommandReply(void *t) { return t ? ((ixz_transfer *)t)->reply : NULL; }
