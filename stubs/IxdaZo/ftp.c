/* Stands in for the native IxdaZo protocol library: FTP and FTPS over libcurl, and the libcurl helpers that the
 * TFTP and WebDAV parts share. The worker thread of a connection logs in (checking the server certificate with the
 * system store, else asking the managed side), then runs the queued operations on the same control connection. */
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include "ixdazo.h"

/* ---- libcurl helpers ---- */

static pthread_once_t curl_once = PTHREAD_ONCE_INIT;
static void curl_init_once(void) { curl_global_init(CURL_GLOBAL_DEFAULT); }
void ixz_curl_init(void) { pthread_once(&curl_once, curl_init_once); }

static size_t io_write(char *data, size_t size, size_t n, void *arg)
{
    ixz_io *io = arg;
    size_t len = size * n;
    if (io->mem)
    {
        if (io->done + (int64_t)len > io->memSize)
        {
            io->tooSmall = 1;
            return 0;
        }
        memcpy(io->mem + io->done, data, len);
    }
    else if (io->fd >= 0 && write(io->fd, data, len) != (ssize_t)len)
        return 0;
    io->done += (int64_t)len;
    io->t->progress += (int64_t)len;
    return len;
}

static size_t io_read(char *data, size_t size, size_t n, void *arg)
{
    ixz_io *io = arg;
    size_t len = size * n;
    if (io->mem)
    {
        if ((int64_t)len > io->memSize - io->done)
            len = (size_t)(io->memSize - io->done);
        memcpy(data, io->mem + io->done, len);
    }
    else
    {
        ssize_t r = read(io->fd, data, len);
        if (r < 0)
            return CURL_READFUNC_ABORT;
        len = (size_t)r;
    }
    io->done += (int64_t)len;
    io->t->progress += (int64_t)len;
    return len;
}

static int io_progress(void *arg, curl_off_t dlTotal, curl_off_t dlNow, curl_off_t ulTotal, curl_off_t ulNow)
{
    ixz_io *io = arg;
    (void)dlTotal; (void)dlNow; (void)ulTotal; (void)ulNow;
    if (io->t->aborted)
        return 1;
    if (io->t->progress != io->reported)
    {
        io->reported = io->t->progress;
        ixz_progress(io->t, io->index);
    }
    return 0;
}

static int io_seek(void *arg, curl_off_t offset, int origin)
{
    ixz_io *io = arg;
    if (origin != SEEK_SET || (!io->mem && lseek(io->fd, (off_t)offset, SEEK_SET) < 0))
        return CURL_SEEKFUNC_CANTSEEK;
    io->t->progress -= io->done - (int64_t)offset;
    io->done = (int64_t)offset;
    return CURL_SEEKFUNC_OK;
}

/* Sends the data of a transfer to or from memory or a file descriptor, and counts it in the transfer. */
void ixz_curl_io(CURL *h, ixz_io *io, int upload)
{
    if (upload)
    {
        curl_easy_setopt(h, CURLOPT_UPLOAD, 1L);
        curl_easy_setopt(h, CURLOPT_READFUNCTION, io_read);
        curl_easy_setopt(h, CURLOPT_READDATA, io);
        curl_easy_setopt(h, CURLOPT_SEEKFUNCTION, io_seek);
        curl_easy_setopt(h, CURLOPT_SEEKDATA, io);
    }
    else
    {
        curl_easy_setopt(h, CURLOPT_WRITEFUNCTION, io_write);
        curl_easy_setopt(h, CURLOPT_WRITEDATA, io);
    }
    curl_easy_setopt(h, CURLOPT_NOPROGRESS, 0L);
    curl_easy_setopt(h, CURLOPT_XFERINFOFUNCTION, io_progress);
    curl_easy_setopt(h, CURLOPT_XFERINFODATA, io);
}

int ixz_curl_code(CURLcode rc)
{
    switch (rc)
    {
    case CURLE_OK: return C_SUCCESS;
    case CURLE_COULDNT_RESOLVE_HOST: return C_HOST_NOT_FOUND;
    case CURLE_COULDNT_CONNECT: return C_CONNECTION_REFUSED;
    case CURLE_OPERATION_TIMEDOUT: return -21;
    case CURLE_LOGIN_DENIED: return C_FTP_LOGIN_DENIED;
    case CURLE_ABORTED_BY_CALLBACK: return C_ABORTED;
    case CURLE_WRITE_ERROR: return C_BUFFER_TOO_SMALL;
    case CURLE_REMOTE_FILE_NOT_FOUND:
    case CURLE_REMOTE_ACCESS_DENIED:
    case CURLE_FTP_COULDNT_RETR_FILE:
    case CURLE_TFTP_NOTFOUND: return C_PATH_DOES_NOT_EXIST;
    case CURLE_TFTP_PERM: return C_PERMISSION_DENIED;
    case CURLE_PEER_FAILED_VERIFICATION: return C_CERTIFICATE_UNTRUSTED;
    default: return C_FAIL;
    }
}

static int base64_value(int ch)
{
    const char *t = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    const char *p = ch ? strchr(t, ch) : NULL;
    return p ? (int)(p - t) : -1;
}

/* After a handshake made without verification and with CURLOPT_CERTINFO, shows the server certificate to the
 * managed side (unless the SSL known-hosts file already holds it) and returns whether it is accepted. */
int ixz_cert_accept(ixz_conn *c, CURL *h, const char *host, int port)
{
    struct curl_certinfo *info = NULL;
    const char *pem = NULL;
    if (curl_easy_getinfo(h, CURLINFO_CERTINFO, &info) != CURLE_OK || !info || info->num_of_certs < 1)
        return 0;
    for (struct curl_slist *s = info->certinfo[0]; s && !pem; s = s->next)
        if (strncmp(s->data, "Cert:", 5) == 0)
            pem = s->data + 5;
    if (!pem || !(pem = strstr(pem, "-----BEGIN CERTIFICATE-----")))
        return 0;
    pem += 27;
    size_t n = strlen(pem), o = 0, k = 0;
    char *b64 = malloc(n + 1);
    unsigned char *der = malloc(n);
    uint32_t bits = 0;
    for (const char *p = pem; *p && *p != '-'; p++)
    {
        int v = base64_value(*p);
        if (v < 0)
            continue;
        b64[k++] = *p;
        bits = bits << 6 | (uint32_t)v;
        if (k % 4 == 0)
            der[o++] = (unsigned char)(bits >> 16), der[o++] = (unsigned char)(bits >> 8), der[o++] = (unsigned char)bits;
    }
    if (k % 4 == 2)
        der[o++] = (unsigned char)(bits >> 4);
    else if (k % 4 == 3)
        der[o++] = (unsigned char)(bits >> 10), der[o++] = (unsigned char)(bits >> 2);
    b64[k] = 0;

    char *path = ixz_need_string(c, S_SSL_KNOWNHOSTS_PATH), line[64 * 1024], key[300];
    int reason = 2, accepted = 0;
    snprintf(key, sizeof key, "%s:%d", host, port);
    FILE *f = path && *path ? fopen(path, "r") : NULL;
    while (f && fgets(line, sizeof line, f))
    {
        char *sp = strchr(line, ' ');
        if (!sp)
            continue;
        *sp++ = 0;
        sp[strcspn(sp, "\r\n")] = 0;
        if (strcmp(line, key) == 0)
        {
            if (strcmp(sp, b64) == 0)
                accepted = 1;
            else
                reason = 1;
        }
    }
    if (f)
        fclose(f);
    if (!accepted)
    {
        struct { void *der; uint32_t size; uint16_t reason; } args = { der, (uint32_t)o, (uint16_t)reason };
        int64_t r = ixz_call(c, CB_SSL_CERTIFICATE_VERIFY, (int64_t)(intptr_t)&args);
        accepted = r == 5 || r == 6;
        if (r == 6 && path && *path && (f = fopen(path, "a")))
        {
            fprintf(f, "%s %s\n", key, b64);
            fclose(f);
        }
    }
    ixz_log(c, "Server certificate %s", accepted ? "accepted" : "refused");
    free(path);
    free(b64);
    free(der);
    return accepted;
}

/* Asks what to do when the target exists and the mode wants conflicts detected: 0 skip, 1 abort, 2 overwrite. */
int ixz_conflict(ixz_transfer *t, const char *path)
{
    if ((t->mode & 0x7f) != 1 || t->overwriteAll)
        return 2;
    int64_t r = ixz_call(t->conn, CB_FILE_EXISTS, (int64_t)(intptr_t)path);
    if (r == 3)
        t->overwriteAll = 1;
    return r == 3 ? 2 : (int)r;
}

/* Escapes each segment of a path for a URL, keeping the slashes. */
char *ixz_url_path(const char *path)
{
    size_t n = strlen(path);
    char *r = malloc(n * 3 + 1), *o = r;
    for (const unsigned char *p = (const unsigned char *)path; *p; p++)
    {
        if ((*p >= 'a' && *p <= 'z') || (*p >= 'A' && *p <= 'Z') || (*p >= '0' && *p <= '9') || strchr("/-._~", *p))
            *o++ = (char)*p;
        else
            o += sprintf(o, "%%%02X", *p);
    }
    *o = 0;
    return r;
}

/* ---- FTP ---- */

typedef struct
{
    ixz_conn *c;
    CURL *h;
    char base[300];
    char *host, *user, *password, *account;
    int port, tls, implicit, secureData, clearControl, insecure;
} ftp;

/* Resets the handle for one command on the kept connection; path is absolute, dir adds the trailing slash. */
static CURL *ftp_prepare(ftp *f, const char *path, int dir)
{
    char *esc = ixz_url_path(path && *path ? path : "/");
    size_t n = strlen(f->base) + strlen(esc) + 4;
    char *url = malloc(n);
    snprintf(url, n, "%s/%s%s%s", f->base, esc[0] == '/' ? "" : "/", esc,
             dir && esc[strlen(esc) - 1] != '/' ? "/" : "");
    curl_easy_reset(f->h);
    curl_easy_setopt(f->h, CURLOPT_URL, url);
    curl_easy_setopt(f->h, CURLOPT_NOSIGNAL, 1L);
    curl_easy_setopt(f->h, CURLOPT_CONNECTTIMEOUT, 20L);
    curl_easy_setopt(f->h, CURLOPT_USERNAME, f->user ? f->user : "anonymous");
    curl_easy_setopt(f->h, CURLOPT_PASSWORD, f->password ? f->password : "");
    curl_easy_setopt(f->h, CURLOPT_FTP_FILEMETHOD, (long)CURLFTPMETHOD_NOCWD);
    if (f->account && *f->account)
        curl_easy_setopt(f->h, CURLOPT_FTP_ACCOUNT, f->account);
    if (!(f->c->options & 1))
        curl_easy_setopt(f->h, CURLOPT_FTPPORT, "-");
    if (f->tls)
    {
        if (!f->implicit)
            curl_easy_setopt(f->h, CURLOPT_USE_SSL, (long)(f->secureData ? CURLUSESSL_ALL : CURLUSESSL_CONTROL));
        if (f->clearControl)
            curl_easy_setopt(f->h, CURLOPT_FTP_SSL_CCC, (long)CURLFTPSSL_CCC_ACTIVE);
        if (f->insecure)
        {
            curl_easy_setopt(f->h, CURLOPT_SSL_VERIFYPEER, 0L);
            curl_easy_setopt(f->h, CURLOPT_SSL_VERIFYHOST, 0L);
        }
    }
    free(esc);
    free(url);
    return f->h;
}

static int ftp_code(ftp *f, CURLcode rc)
{
    long reply = 0;
    if (rc == CURLE_QUOTE_ERROR)
    {
        curl_easy_getinfo(f->h, CURLINFO_RESPONSE_CODE, &reply);
        return reply == 550 ? C_PATH_DOES_NOT_EXIST : reply == 553 ? C_PERMISSION_DENIED : C_FAIL;
    }
    return ixz_curl_code(rc);
}

/* Runs one raw command (MKD, DELE, RMD...) or two (RNFR + RNTO). */
static int ftp_command(ftp *f, const char *verb, const char *arg, const char *verb2, const char *arg2)
{
    char cmd[4200], cmd2[4200];
    struct curl_slist *q = NULL;
    snprintf(cmd, sizeof cmd, "%s %s", verb, arg);
    q = curl_slist_append(q, cmd);
    if (verb2)
    {
        snprintf(cmd2, sizeof cmd2, "%s %s", verb2, arg2);
        q = curl_slist_append(q, cmd2);
    }
    ftp_prepare(f, "/", 1);
    curl_easy_setopt(f->h, CURLOPT_NOBODY, 1L);
    curl_easy_setopt(f->h, CURLOPT_QUOTE, q);
    int code = ftp_code(f, curl_easy_perform(f->h));
    curl_slist_free_all(q);
    return code;
}

static int64_t mlsd_time(const char *v)
{
    struct tm tm = { 0 };
    if (sscanf(v, "%4d%2d%2d%2d%2d%2d", &tm.tm_year, &tm.tm_mon, &tm.tm_mday, &tm.tm_hour, &tm.tm_min, &tm.tm_sec) < 6)
        return 0;
    tm.tm_year -= 1900;
    tm.tm_mon -= 1;
    return (int64_t)timegm(&tm);
}

/* Reads a folder listing (MLSD or LIST) into text. */
static CURLcode ftp_read_list(ftp *f, const char *path, const char *verb, char **text)
{
    size_t size = 0;
    FILE *out = open_memstream(text, &size);
    ftp_prepare(f, path, 1);
    curl_easy_setopt(f->h, CURLOPT_CUSTOMREQUEST, verb);
    curl_easy_setopt(f->h, CURLOPT_WRITEDATA, out);
    CURLcode rc = curl_easy_perform(f->h);
    fclose(out);
    return rc;
}

static void add_mlsd_line(ixz_transfer *t, char *line)
{
    char *name = strstr(line, "; ");
    int64_t size = 0, when = 0;
    int dir = 0, skip = 0;
    if (!name)
        return;
    *name = 0;
    name += 2;
    for (char *fs, *fact = strtok_r(line, ";", &fs); fact; fact = strtok_r(NULL, ";", &fs))
    {
        if (strncasecmp(fact, "type=", 5) == 0)
        {
            dir = strcasecmp(fact + 5, "dir") == 0;
            skip = strcasecmp(fact + 5, "cdir") == 0 || strcasecmp(fact + 5, "pdir") == 0;
        }
        else if (strncasecmp(fact, "size=", 5) == 0)
            size = strtoll(fact + 5, NULL, 10);
        else if (strncasecmp(fact, "modify=", 7) == 0)
            when = mlsd_time(fact + 7);
    }
    if (!skip && strcmp(name, ".") && strcmp(name, ".."))
        ixz_list_add(t, name, size, dir, when);
}

/* A Unix-style LIST line: "drwxr-xr-x 2 owner group 4096 Dec 10 19:01 name" (or the year for the time). */
static void add_list_line(ixz_transfer *t, char *line)
{
    static const char months[] = "JanFebMarAprMayJunJulAugSepOctNovDec";
    char perms[16], month[4], clock[8];
    long long size;
    int day, used = 0;
    if (sscanf(line, "%15s %*s %*s %*s %lld %3s %d %7s %n", perms, &size, month, &day, clock, &used) < 5 || !used)
        return;
    char *name = line + used, *arrow = perms[0] == 'l' ? strstr(name, " -> ") : NULL;
    const char *m = strstr(months, month);
    if (arrow)
        *arrow = 0;
    if (!*name || !strcmp(name, ".") || !strcmp(name, "..") || !m)
        return;
    time_t now = time(NULL);
    struct tm tm = { 0 }, today;
    gmtime_r(&now, &today);
    tm.tm_mon = (int)(m - months) / 3;
    tm.tm_mday = day;
    if (sscanf(clock, "%d:%d", &tm.tm_hour, &tm.tm_min) == 2)
    {
        tm.tm_year = today.tm_year;
        if (timegm(&tm) > now + 86400)
            tm.tm_year--;
    }
    else
        tm.tm_year = atoi(clock) - 1900;
    ixz_list_add(t, name, size, perms[0] == 'd', (int64_t)timegm(&tm));
}

/* Lists a folder (MLSD, else LIST for servers without it), or the file itself; fills t's list. */
static int ftp_list(ftp *f, ixz_transfer *t, const char *path, int *isDir)
{
    char *text = NULL, *save, *line;
    CURLcode rc = ftp_read_list(f, path, "MLSD", &text);
    *isDir = rc == CURLE_OK;
    if (rc == CURLE_OK)
    {
        for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
            add_mlsd_line(t, line);
        free(text);
        return C_SUCCESS;
    }
    free(text);
    ftp_prepare(f, path, 0);
    curl_easy_setopt(f->h, CURLOPT_NOBODY, 1L);
    curl_easy_setopt(f->h, CURLOPT_FILETIME, 1L);
    if (curl_easy_perform(f->h) == CURLE_OK)
    {
        curl_off_t length = 0, when = 0;
        curl_easy_getinfo(f->h, CURLINFO_CONTENT_LENGTH_DOWNLOAD_T, &length);
        curl_easy_getinfo(f->h, CURLINFO_FILETIME_T, &when);
        ixz_list_add(t, ixz_base(path), length > 0 ? length : 0, 0, when > 0 ? when : 0);
        return C_SUCCESS;
    }
    text = NULL;
    if (ftp_read_list(f, path, "LIST", &text) != CURLE_OK)
    {
        free(text);
        return C_PATH_DOES_NOT_EXIST;
    }
    *isDir = 1;
    for (line = strtok_r(text, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
        add_list_line(t, line);
    free(text);
    return C_SUCCESS;
}

static int ftp_exists(ftp *f, const char *path, int *isDir)
{
    ixz_transfer sub = { 0 };
    int code = ftp_list(f, &sub, path, isDir);
    for (uint32_t i = 0; i < sub.listCount; i++)
        free(sub.list[i].name);
    free(sub.list);
    return code == C_SUCCESS;
}

static int ftp_file(ftp *f, ixz_transfer *t, const char *remote, ixz_io *io, int upload, int ascii)
{
    ftp_prepare(f, remote, 0);
    ixz_curl_io(f->h, io, upload);
    if (ascii)
        curl_easy_setopt(f->h, CURLOPT_TRANSFERTEXT, 1L);
    if (upload)
    {
        struct stat st;
        int64_t total = io->mem ? io->memSize : (fstat(io->fd, &st) == 0 ? st.st_size : 0);
        curl_easy_setopt(f->h, CURLOPT_INFILESIZE_LARGE, (curl_off_t)total);
        t->size += total;
    }
    int64_t before = io->done;
    CURLcode rc = curl_easy_perform(f->h);
    if (!upload)
    {
        curl_off_t length = 0;
        curl_easy_getinfo(f->h, CURLINFO_CONTENT_LENGTH_DOWNLOAD_T, &length);
        t->size += length > 0 ? length : io->done - before;
    }
    ixz_progress(t, io->index);
    return io->tooSmall ? C_BUFFER_TOO_SMALL : ftp_code(f, rc);
}

static int ftp_delete(ftp *f, const char *path)
{
    int isDir = 0, code = ftp_command(f, "DELE", path, NULL, NULL);
    if (code == C_SUCCESS)
        return code;
    ixz_transfer sub = { 0 };
    if (ftp_list(f, &sub, path, &isDir) != C_SUCCESS || !isDir)
        return code;
    code = C_SUCCESS;
    for (uint32_t i = 0; i < sub.listCount; i++)
    {
        char *child = ixz_join(path, sub.list[i].name);
        if (code == C_SUCCESS)
            code = ftp_delete(f, child);
        free(child);
        free(sub.list[i].name);
    }
    free(sub.list);
    return code == C_SUCCESS ? ftp_command(f, "RMD", path, NULL, NULL) : code;
}

static int ftp_download(ftp *f, ixz_transfer *t, const char *remote, const char *localDir, uint16_t index)
{
    ixz_transfer sub = { 0 };
    int isDir = 0, code = ftp_list(f, &sub, remote, &isDir);
    char *local = ixz_join(localDir, ixz_base(remote));
    if (code == C_SUCCESS && isDir)
    {
        if (mkdir(local, 0755) != 0 && errno != EEXIST)
            code = C_PERMISSION_DENIED;
        for (uint32_t i = 0; i < sub.listCount; i++)
        {
            char *child = ixz_join(remote, sub.list[i].name);
            if (code == C_SUCCESS && !t->aborted)
                code = ftp_download(f, t, child, local, index);
            free(child);
        }
    }
    else if (code == C_SUCCESS)
    {
        int action = access(local, F_OK) == 0 ? ixz_conflict(t, local) : 2;
        if (action == 1)
            t->aborted = 1, code = C_ABORTED;
        else if (action == 2)
        {
            ixz_io io = { t, NULL, 0, open(local, O_WRONLY | O_CREAT | O_TRUNC, 0644), 0, 0, index, -1 };
            code = io.fd < 0 ? C_PERMISSION_DENIED : ftp_file(f, t, remote, &io, 0, t->mode & 0x80);
            if (io.fd >= 0)
                close(io.fd);
        }
    }
    for (uint32_t i = 0; i < sub.listCount; i++)
        free(sub.list[i].name);
    free(sub.list);
    free(local);
    return code;
}

static int ftp_upload(ftp *f, ixz_transfer *t, const char *local, const char *remoteDir, uint16_t index)
{
    struct stat st;
    int code = C_SUCCESS, isDir = 0;
    char *remote = ixz_join(remoteDir, ixz_base(local));
    if (stat(local, &st) != 0)
        code = C_PATH_DOES_NOT_EXIST;
    else if (S_ISDIR(st.st_mode))
    {
        DIR *d = opendir(local);
        struct dirent *e;
        if (!ftp_exists(f, remote, &isDir))
            code = ftp_command(f, "MKD", remote, NULL, NULL);
        while (d && code == C_SUCCESS && !t->aborted && (e = readdir(d)))
        {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
                continue;
            char *child = ixz_join(local, e->d_name);
            code = ftp_upload(f, t, child, remote, index);
            free(child);
        }
        if (d)
            closedir(d);
    }
    else
    {
        int action = (t->mode & 0x7f) == 1 && ftp_exists(f, remote, &isDir) ? ixz_conflict(t, remote) : 2;
        if (action == 1)
            t->aborted = 1, code = C_ABORTED;
        else if (action == 2)
        {
            ixz_io io = { t, NULL, 0, open(local, O_RDONLY), 0, 0, index, -1 };
            code = io.fd < 0 ? C_PERMISSION_DENIED : ftp_file(f, t, remote, &io, 1, t->mode & 0x80);
            if (io.fd >= 0)
                close(io.fd);
        }
    }
    free(remote);
    return code;
}

static int ftp_move(ftp *f, ixz_transfer *t, const char *from, const char *to)
{
    int isDir = 0;
    int action = (t->mode & 0x7f) == 1 && ftp_exists(f, to, &isDir) ? ixz_conflict(t, to) : 2;
    if (action == 1)
        return t->aborted = 1, C_ABORTED;
    return action == 2 ? ftp_command(f, "RNFR", from, "RNTO", to) : C_SUCCESS;
}

static void ftp_job(ftp *f, ixz_transfer *t)
{
    int code = C_SUCCESS, isDir = 0;
    switch (t->type)
    {
    case R_LIST:
        code = ftp_list(f, t, t->path, &isDir);
        break;
    case R_NEWDIR:
        code = ftp_command(f, "MKD", t->path, NULL, NULL);
        break;
    case R_ISCONNECTED:
        code = ftp_exists(f, t->path, &isDir) ? C_SUCCESS : C_PATH_DOES_NOT_EXIST;
        break;
    case R_RENAME:
    {
        const char *b = ixz_base(t->path);
        size_t n = (size_t)(b - t->path);
        char *parent = strndup(t->path, n ? n : 1), *to = ixz_join(n ? parent : "/", t->arg);
        ftp_exists(f, t->path, &isDir);
        code = ftp_move(f, t, t->path, to);
        ixz_item_set(t, t->path, (int16_t)code, (int16_t)isDir);
        free(parent);
        free(to);
        break;
    }
    case R_DOWNLOAD:
    case R_UPLOAD:
        if (t->buffer)
        {
            ixz_io io = { t, t->buffer, t->bufferSize, -1, 0, 0, 0, -1 };
            code = ftp_file(f, t, t->path, &io, t->type == R_UPLOAD, 0);
            ixz_item_set(t, t->path, (int16_t)code, 0);
            break;
        }
        /* fall through */
    default:
        for (uint32_t i = 0; i < t->itemCount; i++)
        {
            const char *p = t->items[i].path;
            int r;
            struct stat st;
            isDir = 0;
            if (t->aborted)
                r = C_ABORTED;
            else if (t->type == R_UPLOAD)
            {
                isDir = stat(p, &st) == 0 && S_ISDIR(st.st_mode);
                r = ftp_upload(f, t, p, t->path, (uint16_t)i);
            }
            else if (t->type == R_DOWNLOAD)
                r = ftp_download(f, t, p, t->path, (uint16_t)i);
            else if (t->type == R_DELETE)
                r = ftp_delete(f, p);
            else if (t->type == R_MOVE)
            {
                char *to = ixz_join(t->path, ixz_base(p));
                r = ftp_move(f, t, p, to);
                free(to);
            }
            else
                r = C_NOT_IMPLEMENTED;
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

/* Logs in; on an untrusted certificate asks the managed side and logs in again without verification. */
static int ftp_login(ftp *f)
{
    CURLcode rc;
    ftp_prepare(f, "/", 1);
    curl_easy_setopt(f->h, CURLOPT_NOBODY, 1L);
    rc = curl_easy_perform(f->h);
    if (rc == CURLE_PEER_FAILED_VERIFICATION && f->tls)
    {
        f->insecure = 1;
        ftp_prepare(f, "/", 1);
        curl_easy_setopt(f->h, CURLOPT_NOBODY, 1L);
        curl_easy_setopt(f->h, CURLOPT_CERTINFO, 1L);
        rc = curl_easy_perform(f->h);
        if (rc == CURLE_OK && !ixz_cert_accept(f->c, f->h, f->host, f->port))
            return C_CERTIFICATE_UNTRUSTED;
    }
    if (rc == CURLE_OK)
    {
        char *entry = NULL;
        curl_easy_getinfo(f->h, CURLINFO_FTP_ENTRY_PATH, &entry);
        f->c->home = strdup(entry && *entry == '/' ? entry : "/");
    }
    return ftp_code(f, rc);
}

void *ixz_ftp_worker(void *arg)
{
    ftp f = { 0 };
    int code;
    f.c = arg;
    f.host = ixz_need_string(f.c, S_HOST);
    f.user = ixz_need_string(f.c, S_USER);
    f.password = ixz_need_string(f.c, S_PASSWORD);
    f.account = ixz_need_string(f.c, S_ACCOUNT);
    f.port = (int)ixz_need_value(f.c, V_PORT);
    f.tls = ixz_need_value(f.c, V_USE_SSL) != 0;
    f.implicit = f.tls && ixz_need_value(f.c, V_FTP_SSL_IS_IMPLICIT) != 0;
    f.secureData = ixz_need_value(f.c, V_FTP_SECURE_DATA_CHANNEL) != 0;
    f.clearControl = f.tls && ixz_need_value(f.c, V_FTP_SECURE_CONTROL_CHANNEL) == 0;
    if (f.port <= 0)
        f.port = f.implicit ? 990 : 21;
    snprintf(f.base, sizeof f.base, "%s://%s:%d", f.implicit ? "ftps" : "ftp", f.host ? f.host : "", f.port);
    f.h = curl_easy_init();
    if (!f.host || !*f.host)
        code = C_HOST_NOT_FOUND;
    else if (!f.h)
        code = C_OUT_OF_MEMORY;
    else
        code = ftp_login(&f);
    if (code == C_SUCCESS)
    {
        ixz_log(f.c, "Logged in to %s as %s", f.base, f.user ? f.user : "anonymous");
        ixz_call(f.c, CB_CONNECTED, 0);
        for (ixz_transfer *t; (t = ixz_next_job(f.c));)
            ftp_job(&f, t);
    }
    else
        ixz_log(f.c, "Connection failed (%d)", code);
    if (f.h)
        curl_easy_cleanup(f.h);
    if (f.password)
        memset(f.password, 0, strlen(f.password));
    free(f.host);
    free(f.user);
    free(f.password);
    free(f.account);
    ixz_call(f.c, CB_RESULT, code);
    ixz_call(f.c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(f.c);
    return NULL;
}

/* ---- exports ---- */

static int16_t curl_connect(ixz_conn *c, void *(*worker)(void *))
{
    if (!c)
        return C_FAIL;
    if (c->started)
        return -27;
    return (int16_t)ixz_start(c, worker);
}

EXPORT void *FtpNew(uint16_t h, ixz_callback_t cb, uint8_t channels, uint8_t isPassive)
{
    (void)channels;
    ixz_curl_init();
    ixz_conn *c = ixz_conn_new(0, h, cb, ixz_ftp_worker);
    if (c)
        c->options = isPassive ? 1 : 0;
    return c;
}
EXPORT int16_t FtpConnect(void *c) { return curl_connect(c, ixz_ftp_worker); }
EXPORT void FtpDisconnect(void *c) { if (c) ixz_disconnect(c); }
EXPORT void FtpRelease(void *c) { ixz_release(c); }
EXPORT void FtpAbort(void *c, void *t) { if (c) ixz_abort(c, t); }
EXPORT void *FtpAddItem(void *c, void *path, uint8_t isRemote) { ixz_add_item(c, path, isRemote); return c; }
EXPORT void *FtpGet(void *c, void *dir, uint8_t mode, uint8_t ascii) { return ixz_op(c, R_DOWNLOAD, dir, NULL, mode | (ascii ? 0x80 : 0), 1, NULL, 0); }
EXPORT void *FtpPut(void *c, void *dir, uint8_t mode, uint8_t ascii) { return ixz_op(c, R_UPLOAD, dir, NULL, mode | (ascii ? 0x80 : 0), 1, NULL, 0); }
EXPORT void *FtpDelete(void *c) { return ixz_op(c, R_DELETE, NULL, NULL, 0, 1, NULL, 0); }
EXPORT void *FtpMove(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_MOVE, dir, NULL, mode, 1, NULL, 0); }
EXPORT void *FtpNewDir(void *c, void *path) { return ixz_op(c, R_NEWDIR, path, NULL, 0, 0, NULL, 0); }
EXPORT void *FtpQueryList(void *c, void *path) { return ixz_op(c, R_LIST, path, NULL, 0, 0, NULL, 0); }
EXPORT void *FtpIsConnected(void *c, void *path) { return ixz_op(c, R_ISCONNECTED, path, NULL, 0, 0, NULL, 0); }
EXPORT void *FtpRename(void *c, void *path, void *name, uint8_t mode) { return ixz_op(c, R_RENAME, path, name, mode, 0, NULL, 0); }
EXPORT void *FtpGetToMem(void *c, void *buf, uint32_t size, void *src) { return ixz_op(c, R_DOWNLOAD, src, NULL, 0, 0, buf, size); }
EXPORT void *FtpPutFromMem(void *c, void *dest, void *buf, uint32_t size) { return ixz_op(c, R_UPLOAD, dest, NULL, 0, 0, buf, size); }
EXPORT void *FtpGetHomeDir(void *c) { return c ? ((ixz_conn *)c)->home : NULL; }
EXPORT uint8_t FtpIsPauseSupported(void *c) { (void)c; return 0; }
EXPORT void *FtpPauseTransfer(void *c, void *t) { (void)c; (void)t; return NULL; }
EXPORT void *FtpUnpauseTransfer(void *c, void *t) { (void)c; (void)t; return NULL; }
EXPORT void *FtpResume(void *c, void *t, uint8_t o) { (void)c; (void)t; (void)o; return NULL; }
EXPORT void FtpSetTransferBufferSize(void *c, uint32_t n) { if (c && n > 0) ((ixz_conn *)c)->bufferSize = (int)n; }
EXPORT uint32_t FtpGetListItemCount(void *t) { return t ? ((ixz_transfer *)t)->listCount : 0; }
EXPORT void *FtpGetListItem(void *t, uint32_t i)
{
    ixz_transfer *x = t;
    return (x && i < x->listCount) ? &x->list[i] : NULL;
}
