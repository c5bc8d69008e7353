/* Stands in for the native IxdaZo protocol library: TFTP get and put over libcurl. TFTP has no session, so the
 * worker reports the connection at once and sends each queued file on its own. */
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "ixdazo.h"

typedef struct
{
    ixz_conn *c;
    CURL *h;
    char base[300];
    long timeout, blockSize;
} tftp;

static int tftp_file(tftp *f, ixz_transfer *t, const char *remote, const char *local, int upload, uint16_t index)
{
    char *esc = ixz_url_path(remote[0] == '/' ? remote + 1 : remote);
    size_t n = strlen(f->base) + strlen(esc) + 2;
    char *url = malloc(n);
    struct stat st;
    int code;
    ixz_io io = { t, NULL, 0, upload ? open(local, O_RDONLY) : open(local, O_WRONLY | O_CREAT | O_TRUNC, 0644), 0, 0, index, -1 };
    snprintf(url, n, "%s/%s", f->base, esc);
    if (io.fd < 0)
        code = upload ? C_PATH_DOES_NOT_EXIST : C_PERMISSION_DENIED;
    else
    {
        curl_easy_reset(f->h);
        curl_easy_setopt(f->h, CURLOPT_URL, url);
        curl_easy_setopt(f->h, CURLOPT_NOSIGNAL, 1L);
        curl_easy_setopt(f->h, CURLOPT_CONNECTTIMEOUT, 10L); /* the first request is sent again after 3 s */
        if (f->timeout > 0)
            curl_easy_setopt(f->h, CURLOPT_TIMEOUT, f->timeout);
        if (f->blockSize >= 8)
            curl_easy_setopt(f->h, CURLOPT_TFTP_BLKSIZE, f->blockSize);
        ixz_curl_io(f->h, &io, upload);
        if (upload && fstat(io.fd, &st) == 0)
        {
            curl_easy_setopt(f->h, CURLOPT_INFILESIZE_LARGE, (curl_off_t)st.st_size);
            t->size += st.st_size;
        }
        code = ixz_curl_code(curl_easy_perform(f->h));
        if (!upload)
            t->size += io.done;
        ixz_progress(t, index);
        close(io.fd);
        if (!upload && code != C_SUCCESS)
            unlink(local);
    }
    free(esc);
    free(url);
    return code;
}

static void tftp_job(tftp *f, ixz_transfer *t)
{
    int code = C_SUCCESS;
    for (uint32_t i = 0; i < t->itemCount; i++)
    {
        const char *p = t->items[i].path;
        char *target = ixz_join(t->path ? t->path : "", ixz_base(p));
        int r, action = 2;
        if (t->aborted)
            r = C_ABORTED;
        else if (t->type == R_DOWNLOAD || t->type == R_UPLOAD)
        {
            if (t->type == R_DOWNLOAD && access(target, F_OK) == 0)
                action = ixz_conflict(t, target);
            if (action == 1)
                t->aborted = 1, r = C_ABORTED;
            else if (action == 0)
                r = C_SUCCESS;
            else if (t->type == R_DOWNLOAD)
                r = tftp_file(f, t, p, target, 0, (uint16_t)i);
            else
                r = tftp_file(f, t, target, p, 1, (uint16_t)i);
        }
        else
            r = C_NOT_IMPLEMENTED;
        free(target);
        t->items[i].result = (int16_t)r;
        t->items[i].type = 0;
        if (r != C_SUCCESS && code == C_SUCCESS)
            code = r;
    }
    t->result = (int16_t)code;
    ixz_complete(t);
}

void *ixz_tftp_worker(void *arg)
{
    tftp f = { 0 };
    int code = C_SUCCESS;
    char *host;
    f.c = arg;
    host = ixz_need_string(f.c, S_HOST);
    int port = (int)ixz_need_value(f.c, V_PORT);
    f.timeout = (long)ixz_need_value(f.c, V_TFTP_TIMEOUT);
    f.blockSize = (long)ixz_need_value(f.c, V_TFTP_WINDOWSIZE);
    snprintf(f.base, sizeof f.base, "tftp://%s:%d", host ? host : "", port > 0 ? port : 69);
    f.h = curl_easy_init();
    if (!host || !*host)
        code = C_HOST_NOT_FOUND;
    else if (!f.h)
        code = C_OUT_OF_MEMORY;
    if (code == C_SUCCESS)
    {
        ixz_call(f.c, CB_CONNECTED, 0);
        for (ixz_transfer *t; (t = ixz_next_job(f.c));)
            tftp_job(&f, t);
    }
    if (f.h)
        curl_easy_cleanup(f.h);
    free(host);
    ixz_call(f.c, CB_RESULT, code);
    ixz_call(f.c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(f.c);
    return NULL;
}

EXPORT void *TftpNew(uint16_t h, ixz_callback_t cb)
{
    ixz_curl_init();
    return ixz_conn_new(0, h, cb, ixz_tftp_worker);
}
EXPORT int16_t TftpConnect(void *c)
{
    if (!c)
        return C_FAIL;
    return ((ixz_conn *)c)->started ? -27 : (int16_t)ixz_start(c, ixz_tftp_worker);
}
EXPORT void TftpDisconnect(void *c) { if (c) ixz_disconnect(c); }
EXPORT void TftpRelease(void *c) { ixz_release(c); }
EXPORT void TftpAbort(void *c, void *t) { if (c) ixz_abort(c, t); }
EXPORT void *TftpAddItem(void *c, void *path, uint8_t isRemote) { ixz_add_item(c, path, isRemote); return c; }
EXPORT void *TftpGet(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_DOWNLOAD, dir, NULL, mode, 1, NULL, 0); }
EXPORT void *TftpPut(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_UPLOAD, dir, NULL, mode, 1, NULL, 0); }
