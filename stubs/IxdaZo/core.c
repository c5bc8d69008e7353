/* Stands in for the native IxdaZo protocol library: connection contexts with their worker thread and job
 * queue, callbacks, transfer contexts, secret strings, and the Google Drive functions (no service here). */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "ixdazo.h"

/* ---- secret strings: UTF-16 text kept XOR-masked in memory ---- */

typedef struct
{
    uint16_t *data;
    int32_t length, capacity;
    uint16_t key;
} crypted_string;

EXPORT void *CryptedStringNew(void)
{
    crypted_string *s = calloc(1, sizeof *s);
    if (s)
        s->key = (uint16_t)(((uintptr_t)s >> 4) ^ (uint16_t)time(NULL) ^ 0x5a3c);
    return s;
}

EXPORT int32_t CryptedStringAppendUtf16(void *p, uint16_t ch)
{
    crypted_string *s = p;
    if (!s)
        return -1;
    if (s->length == s->capacity)
    {
        int32_t capacity = s->capacity ? s->capacity * 2 : 16;
        uint16_t *data = calloc(capacity, sizeof *data);
        if (!data)
            return -1;
        if (s->data)
        {
            memcpy(data, s->data, s->length * sizeof *data);
            memset(s->data, 0, s->capacity * sizeof *data);
            free(s->data);
        }
        s->data = data;
        s->capacity = capacity;
    }
    s->data[s->length] = ch ^ (uint16_t)(s->key + s->length * 31);
    s->length++;
    return 0;
}

EXPORT int32_t CryptedStringGetSize(void *p)
{
    crypted_string *s = p;
    return s ? s->length * 2 + 2 : 0;
}

EXPORT void CryptedStringGetDecrypted(void *p, void *dest)
{
    crypted_string *s = p;
    uint16_t *out = dest;
    if (!s || !out)
        return;
    for (int32_t i = 0; i < s->length; i++)
        out[i] = s->data[i] ^ (uint16_t)(s->key + i * 31);
    out[s->length] = 0;
}

EXPORT void CryptedStringRelease(void *p)
{
    crypted_string *s = p;
    if (!s)
        return;
    if (s->data)
    {
        memset(s->data, 0, s->capacity * sizeof *s->data);
        free(s->data);
    }
    free(s);
}

/* ---- helpers ---- */

char *ixz_strdup(const char *s)
{
    return s ? strdup(s) : NULL;
}

char *ixz_join(const char *dir, const char *name)
{
    size_t n = strlen(dir);
    char *r = malloc(n + strlen(name) + 2);
    sprintf(r, (n && dir[n - 1] == '/') ? "%s%s" : "%s/%s", dir, name);
    return r;
}

const char *ixz_base(const char *path)
{
    size_t n = strlen(path);
    while (n > 1 && path[n - 1] == '/')
        n--;
    const char *p = path + n;
    while (p > path && p[-1] != '/')
        p--;
    return p;
}

/* Calls back through the connection's callback thread and waits for the answer. */
int64_t ixz_call(ixz_conn *c, uint16_t method, int64_t arg)
{
    int64_t r;
    if (!c->cbStarted)
        return c->cb(c->instance, method, arg);
    pthread_mutex_lock(&c->cbMutex);
    c->reqMethod = method;
    c->reqArg = arg;
    c->reqState = 1;
    pthread_cond_broadcast(&c->cbCond);
    while (c->reqState != 2)
        pthread_cond_wait(&c->cbCond, &c->cbMutex);
    r = c->reqResult;
    c->reqState = 0;
    pthread_mutex_unlock(&c->cbMutex);
    return r;
}

static void *callback_thread(void *arg)
{
    ixz_conn *c = arg;
    pthread_mutex_lock(&c->cbMutex);
    for (;;)
    {
        while (c->reqState != 1 && !c->cbExit)
            pthread_cond_wait(&c->cbCond, &c->cbMutex);
        if (c->reqState != 1)
            break;
        pthread_mutex_unlock(&c->cbMutex);
        int64_t r = c->cb(c->instance, c->reqMethod, c->reqArg);
        pthread_mutex_lock(&c->cbMutex);
        c->reqResult = r;
        c->reqState = 2;
        pthread_cond_broadcast(&c->cbCond);
    }
    pthread_mutex_unlock(&c->cbMutex);
    return NULL;
}

/* Starts the protocol thread and its callback thread; neither calls back before this returns. */
int ixz_start(ixz_conn *c, void *(*worker)(void *))
{
    if (pthread_create(&c->cbThread, NULL, callback_thread, c) != 0)
        return C_OUT_OF_MEMORY;
    c->cbStarted = 1;
    if (pthread_create(&c->thread, NULL, worker, c) != 0)
    {
        ixz_end_callbacks(c);
        pthread_join(c->cbThread, NULL);
        c->cbStarted = 0;
        return C_OUT_OF_MEMORY;
    }
    c->started = 1;
    return C_SUCCESS;
}

void ixz_end_callbacks(ixz_conn *c)
{
    pthread_mutex_lock(&c->cbMutex);
    c->cbExit = 1;
    pthread_cond_broadcast(&c->cbCond);
    pthread_mutex_unlock(&c->cbMutex);
}

static int is_secret(uint16_t id)
{
    return id == 3 || id == 7 || id == 10 || id == 24 || id == 31 || id == 33;
}

/* Asks the managed side for a string (UTF-16 for secrets, else UTF-8) and returns a UTF-8 copy. */
char *ixz_need_string(ixz_conn *c, uint16_t id)
{
    void *p = (void *)(intptr_t)ixz_call(c, CB_NEED_STRING, id);
    char *r = NULL;
    if (!p)
        return NULL;
    if (is_secret(id))
    {
        const uint16_t *w = p;
        size_t n = 0, o = 0;
        while (w[n])
            n++;
        r = malloc(n * 3 + 1);
        for (size_t i = 0; i < n; i++)
        {
            uint32_t u = w[i];
            if (u >= 0xd800 && u < 0xdc00 && i + 1 < n)
                u = 0x10000 + ((u - 0xd800) << 10) + (w[++i] - 0xdc00);
            if (u < 0x80)
                r[o++] = (char)u;
            else if (u < 0x800)
                r[o++] = (char)(0xc0 | u >> 6), r[o++] = (char)(0x80 | (u & 0x3f));
            else if (u < 0x10000)
                r[o++] = (char)(0xe0 | u >> 12), r[o++] = (char)(0x80 | ((u >> 6) & 0x3f)), r[o++] = (char)(0x80 | (u & 0x3f));
            else
                r[o++] = (char)(0xf0 | u >> 18), r[o++] = (char)(0x80 | ((u >> 12) & 0x3f)),
                r[o++] = (char)(0x80 | ((u >> 6) & 0x3f)), r[o++] = (char)(0x80 | (u & 0x3f));
        }
        r[o] = 0;
        memset(p, 0, n * 2);
    }
    else
        r = strdup(p);
    ixz_call(c, CB_RELEASE_STRING, (int64_t)(intptr_t)p);
    return r;
}

int64_t ixz_need_value(ixz_conn *c, uint16_t id)
{
    return ixz_call(c, CB_NEED_VALUE, id);
}

void ixz_log(ixz_conn *c, const char *fmt, ...)
{
    struct { char *text; uint16_t type; } args;
    char text[512];
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(text, sizeof text, fmt, ap);
    va_end(ap);
    args.text = text;
    args.type = 2; /* LOG_TYPE_MESSAGE */
    ixz_call(c, CB_LOG, (int64_t)(intptr_t)&args);
}

void ixz_progress(ixz_transfer *t, uint16_t index)
{
    struct { void *transfer; uint64_t progress, size; uint16_t index; } args = { t, (uint64_t)t->progress, (uint64_t)t->size, index };
    ixz_call(t->conn, CB_PROGRESS_2, (int64_t)(intptr_t)&args);
}

/* ---- connections and their job queue ---- */

ixz_conn *ixz_conn_new(int isScp, uint16_t instance, ixz_callback_t cb, void *(*worker)(void *))
{
    ixz_conn *c = calloc(1, sizeof *c);
    if (!c)
        return NULL;
    c->isScp = isScp;
    c->instance = instance;
    c->cb = cb;
    c->sock = -1;
    c->bufferSize = 32768;
    pthread_mutex_init(&c->mutex, NULL);
    pthread_cond_init(&c->cond, NULL);
    pthread_mutex_init(&c->cbMutex, NULL);
    pthread_cond_init(&c->cbCond, NULL);
    (void)worker;
    return c;
}

void ixz_add_item(ixz_conn *c, const char *path, uint8_t isRemote)
{
    pthread_mutex_lock(&c->mutex);
    c->pending = realloc(c->pending, (c->pendingCount + 1) * sizeof *c->pending);
    c->pending[c->pendingCount].path = ixz_strdup(path ? path : "");
    c->pending[c->pendingCount].result = C_SUCCESS;
    c->pending[c->pendingCount].type = 0;
    c->pending[c->pendingCount].isRemote = isRemote;
    c->pendingCount++;
    pthread_mutex_unlock(&c->mutex);
}

static uintptr_t next_tag = 1;

/* Queues an operation for the worker and returns its transfer context; completion comes later, by callback. */
ixz_transfer *ixz_op(ixz_conn *c, int16_t type, const char *path, const char *arg, uint8_t mode, int takeItems,
                     void *buffer, uint32_t bufferSize)
{
    ixz_transfer *t = calloc(1, sizeof *t);
    if (!t)
        return NULL;
    t->type = type;
    t->result = C_SUCCESS;
    t->tag = (void *)__atomic_fetch_add(&next_tag, 1, __ATOMIC_SEQ_CST);
    t->path = ixz_strdup(path);
    t->arg = ixz_strdup(arg);
    t->mode = mode;
    t->buffer = buffer;
    t->bufferSize = bufferSize;
    t->conn = c;
    pthread_mutex_lock(&c->mutex);
    if (takeItems)
    {
        t->items = c->pending;
        t->itemCount = c->pendingCount;
        c->pending = NULL;
        c->pendingCount = 0;
    }
    if (c->tail)
        c->tail->next = t;
    else
        c->head = t;
    c->tail = t;
    pthread_cond_signal(&c->cond);
    pthread_mutex_unlock(&c->mutex);
    return t;
}

/* Waits for the next job; NULL once the connection is to stop. */
ixz_transfer *ixz_next_job(ixz_conn *c)
{
    ixz_transfer *t = NULL;
    pthread_mutex_lock(&c->mutex);
    while (!c->stop && !c->head)
        pthread_cond_wait(&c->cond, &c->mutex);
    if (!c->stop)
    {
        t = c->head;
        c->head = t->next;
        if (!c->head)
            c->tail = NULL;
        t->next = NULL;
    }
    pthread_mutex_unlock(&c->mutex);
    return t;
}

void ixz_item_set(ixz_transfer *t, const char *path, int16_t result, int16_t type)
{
    for (uint32_t i = 0; i < t->itemCount; i++)
        if (strcmp(t->items[i].path, path) == 0)
        {
            t->items[i].result = result;
            t->items[i].type = type;
            return;
        }
    t->items = realloc(t->items, (t->itemCount + 1) * sizeof *t->items);
    t->items[t->itemCount].path = ixz_strdup(path);
    t->items[t->itemCount].result = result;
    t->items[t->itemCount].type = type;
    t->items[t->itemCount].isRemote = 1;
    t->itemCount++;
}

ixz_list_item *ixz_list_add(ixz_transfer *t, const char *name, int64_t size, int isDir, int64_t mtime)
{
    if (t->listCount == t->listCap)
    {
        t->listCap = t->listCap ? t->listCap * 2 : 32;
        t->list = realloc(t->list, t->listCap * sizeof *t->list);
    }
    ixz_list_item *li = &t->list[t->listCount++];
    time_t when = (time_t)mtime;
    struct tm tm;
    gmtime_r(&when, &tm);
    li->name = ixz_strdup(name);
    li->size = size;
    li->year = (int16_t)(tm.tm_year + 1900);
    li->month = (int8_t)tm.tm_mon;
    li->day = (int8_t)tm.tm_mday;
    li->hour = (int8_t)tm.tm_hour;
    li->min = (int8_t)tm.tm_min;
    li->sec = (int8_t)tm.tm_sec;
    li->pad = 0;
    li->isDir = isDir ? 1 : 0;
    return li;
}

static void transfer_free(ixz_transfer *t)
{
    for (uint32_t i = 0; i < t->itemCount; i++)
        free(t->items[i].path);
    for (uint32_t i = 0; i < t->listCount; i++)
        free(t->list[i].name);
    free(t->items);
    free(t->list);
    free(t->path);
    free(t->arg);
    free(t->reply);
    free(t);
}

/* Reports a finished transfer; the managed side may release it inside the callback but still reads it after,
 * so the free happens here once the callback has returned. */
void ixz_complete(ixz_transfer *t)
{
    if (t->aborted && t->result == C_SUCCESS)
        t->result = C_ABORTED;
    t->cursor = 0;
    t->inCallback = 1;
    ixz_call(t->conn, CB_TRANSFER_COMPLETED, (int64_t)(intptr_t)t);
    t->inCallback = 0;
    if (t->released)
        transfer_free(t);
}

void ixz_disconnect(ixz_conn *c)
{
    pthread_mutex_lock(&c->mutex);
    c->stop = 1;
    for (ixz_transfer *t = c->head; t; t = t->next)
        t->aborted = 1;
    pthread_cond_signal(&c->cond);
    pthread_mutex_unlock(&c->mutex);
}

void ixz_abort(ixz_conn *c, ixz_transfer *t)
{
    pthread_mutex_lock(&c->mutex);
    if (t)
        t->aborted = 1;
    else
        for (ixz_transfer *q = c->head; q; q = q->next)
            q->aborted = 1;
    pthread_mutex_unlock(&c->mutex);
}

void ixz_release(ixz_conn *c)
{
    if (!c)
        return;
    ixz_disconnect(c);
    if (c->started && !pthread_equal(c->thread, pthread_self()))
        pthread_join(c->thread, NULL);
    if (c->cbStarted)
    {
        ixz_end_callbacks(c);
        if (!pthread_equal(c->cbThread, pthread_self()))
            pthread_join(c->cbThread, NULL);
        else
            pthread_detach(c->cbThread);
    }
    while (c->head)
    {
        ixz_transfer *t = c->head;
        c->head = t->next;
        transfer_free(t);
    }
    for (uint32_t i = 0; i < c->pendingCount; i++)
        free(c->pending[i].path);
    free(c->pending);
    free(c->home);
    pthread_mutex_destroy(&c->mutex);
    pthread_cond_destroy(&c->cond);
    pthread_mutex_destroy(&c->cbMutex);
    pthread_cond_destroy(&c->cbCond);
    free(c);
}

/* ---- transfer contexts ---- */

EXPORT void TransferContextAbort(void *p) { if (p) ((ixz_transfer *)p)->aborted = 1; }
EXPORT void *TransferContextGetBuffer(void *p) { return p ? ((ixz_transfer *)p)->buffer : NULL; }
EXPORT uint32_t TransferContextGetItemCount(void *p) { return p ? ((ixz_transfer *)p)->itemCount : 0; }
EXPORT int16_t TransferContextGetResult(void *p) { return p ? ((ixz_transfer *)p)->result : C_FAIL; }
EXPORT int64_t TransferContextGetSize(void *p) { return p ? ((ixz_transfer *)p)->size : 0; }
EXPORT int64_t TransferContextGetProgress(void *p) { return p ? ((ixz_transfer *)p)->progress : 0; }
EXPORT void *TransferContextGetTag(void *p) { return p ? ((ixz_transfer *)p)->tag : NULL; }
EXPORT int16_t TransferContextGetType(void *p) { return p ? ((ixz_transfer *)p)->type : R_EMPTY; }
EXPORT uint8_t TransferContextIsResumable(void *p) { (void)p; return 0; }
EXPORT void TransferContextSeekFirstItem(void *p) { if (p) ((ixz_transfer *)p)->cursor = 0; }
EXPORT void TransferContextSeekNextItem(void *p) { if (p) ((ixz_transfer *)p)->cursor++; }

EXPORT void *TransferContextGetItemPath(void *p)
{
    ixz_transfer *t = p;
    if (!t)
        return NULL;
    if (t->cursor < t->itemCount)
        return t->items[t->cursor].path;
    return t->path;
}

EXPORT int16_t TransferContextGetItemResult(void *p)
{
    ixz_transfer *t = p;
    return (t && t->cursor < t->itemCount) ? t->items[t->cursor].result : C_FAIL;
}

EXPORT int16_t TransferContextGetItemType(void *p)
{
    ixz_transfer *t = p;
    return (t && t->cursor < t->itemCount) ? t->items[t->cursor].type : 0;
}

EXPORT void TransferContextRelease(void *p)
{
    ixz_transfer *t = p;
    if (!t)
        return;
    if (t->inCallback)
        t->released = 1;
    else
        transfer_free(t);
}

/* ---- WebDAV home folder (a WebDAV share's root) ---- */

EXPORT void *WebDavGetHomeDir(void) { return "/"; }

/* ---- Google Drive (the rest is in gdrive.c) ---- */

EXPORT void GoogleDriveChangeIncludeTeamDrivesTo(void *c, uint8_t v) { (void)c; (void)v; }
EXPORT void GoogleDriveGenerateCodeVerifier(void *buf, uint32_t size)
{
    static const char chars[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";
    FILE *f = fopen("/dev/urandom", "rb");
    unsigned char *b = buf;
    for (uint32_t i = 0; i < size; i++)
    {
        int r = f ? fgetc(f) : rand();
        b[i] = (unsigned char)chars[(r & 0xff) % (sizeof chars - 1)];
    }
    if (f)
        fclose(f);
}
EXPORT int32_t GoogleDriveTransferContextGetItemNameIndex(void *t) { (void)t; return 0; }
