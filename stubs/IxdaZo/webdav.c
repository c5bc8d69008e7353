/* Stands in for the native IxdaZo protocol library: WebDAV over libcurl (HTTP or HTTPS, Basic or Digest
 * authentication), with expat reading the PROPFIND answers. Paths are relative to the resource path of the
 * connection; the worker checks the login with a PROPFIND of that root, then runs the queued operations. */
#include <dirent.h>
#include <errno.h>
#include <expat.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>
#include "ixdazo.h"

/* the list item as the managed side reads it (WebDavNativeAPI.Item) */
typedef struct
{
    char *name, *display, *lastModified;
    int64_t size;
    int16_t nameLen, displayLen, lastModifiedLen;
    uint8_t isDir;
} dav_item;

typedef struct
{
    ixz_conn *c;
    CURL *h;
    char *host, *user, *password, *root; /* root: scheme://host:port/resource without the trailing slash */
    const char *rootPath;                /* its path part */
    int port, tls, insecure;
} dav;

static size_t discard(char *data, size_t size, size_t n, void *arg) { (void)data; (void)arg; return size * n; }

static char *dav_url(dav *d, const char *path)
{
    char *esc = ixz_url_path(path && *path ? path : "/");
    size_t n = strlen(d->root) + strlen(esc) + 2;
    char *url = malloc(n);
    snprintf(url, n, "%s%s%s", d->root, esc[0] == '/' ? "" : "/", esc);
    free(esc);
    return url;
}

static void dav_prepare(dav *d, const char *path, const char *method)
{
    char *url = dav_url(d, path);
    curl_easy_reset(d->h);
    curl_easy_setopt(d->h, CURLOPT_URL, url);
    curl_easy_setopt(d->h, CURLOPT_NOSIGNAL, 1L);
    curl_easy_setopt(d->h, CURLOPT_CONNECTTIMEOUT, 20L);
    curl_easy_setopt(d->h, CURLOPT_WRITEFUNCTION, discard);
    if (method)
        curl_easy_setopt(d->h, CURLOPT_CUSTOMREQUEST, method);
    if (d->user && *d->user)
    {
        curl_easy_setopt(d->h, CURLOPT_HTTPAUTH, (long)(CURLAUTH_BASIC | CURLAUTH_DIGEST));
        curl_easy_setopt(d->h, CURLOPT_USERNAME, d->user);
        curl_easy_setopt(d->h, CURLOPT_PASSWORD, d->password ? d->password : "");
    }
    if (d->insecure)
    {
        curl_easy_setopt(d->h, CURLOPT_SSL_VERIFYPEER, 0L);
        curl_easy_setopt(d->h, CURLOPT_SSL_VERIFYHOST, 0L);
    }
    free(url);
}

static int dav_perform(dav *d, struct curl_slist *headers)
{
    long status = 0;
    if (headers)
        curl_easy_setopt(d->h, CURLOPT_HTTPHEADER, headers);
    CURLcode rc = curl_easy_perform(d->h);
    if (rc != CURLE_OK && rc != CURLE_HTTP_RETURNED_ERROR)
        return ixz_curl_code(rc);
    curl_easy_getinfo(d->h, CURLINFO_RESPONSE_CODE, &status);
    if (status >= 200 && status < 300)
        return C_SUCCESS;
    switch (status)
    {
    case 401:
    case 403: return C_PERMISSION_DENIED;
    case 404:
    case 409: return C_PATH_DOES_NOT_EXIST;
    case 405:
    case 412: return C_FILE_DOES_EXIST;
    case 423: return -2002;
    case 301:
    case 302: return -2001;
    default: return C_FAIL;
    }
}

/* ---- PROPFIND ---- */

typedef struct
{
    dav_item *items;
    uint32_t count, cap;
    int inResponse, field;
    char *text;
    size_t textLen;
    char *href, *display, *modified;
    int64_t size;
    int isDir;
} propfind;

static const char *local_name(const char *name)
{
    const char *p = strrchr(name, '|');
    return p ? p + 1 : name;
}

static void XMLCALL on_start(void *arg, const char *name, const char **attrs)
{
    propfind *p = arg;
    const char *n = local_name(name);
    (void)attrs;
    if (!strcmp(n, "response"))
    {
        p->inResponse = 1;
        p->isDir = 0;
        p->size = 0;
    }
    else if (p->inResponse && !strcmp(n, "collection"))
        p->isDir = 1;
    p->field = !strcmp(n, "href") ? 1 : !strcmp(n, "displayname") ? 2 : !strcmp(n, "getlastmodified") ? 3
             : !strcmp(n, "getcontentlength") ? 4 : 0;
    p->textLen = 0;
}

static void XMLCALL on_text(void *arg, const char *s, int len)
{
    propfind *p = arg;
    if (!p->field)
        return;
    p->text = realloc(p->text, p->textLen + len + 1);
    memcpy(p->text + p->textLen, s, len);
    p->textLen += len;
    p->text[p->textLen] = 0;
}

static void XMLCALL on_end(void *arg, const char *name)
{
    propfind *p = arg;
    const char *n = local_name(name);
    char *value = p->textLen ? strndup(p->text, p->textLen) : strdup("");
    p->textLen = 0;
    switch (p->field)
    {
    case 1: free(p->href); p->href = value; value = NULL; break;
    case 2: free(p->display); p->display = value; value = NULL; break;
    case 3: free(p->modified); p->modified = value; value = NULL; break;
    case 4: p->size = strtoll(value, NULL, 10); break;
    }
    free(value);
    p->field = 0;
    if (!strcmp(n, "response") && p->inResponse)
    {
        if (p->count == p->cap)
            p->items = realloc(p->items, (p->cap = p->cap ? p->cap * 2 : 16) * sizeof *p->items);
        dav_item *it = &p->items[p->count++];
        memset(it, 0, sizeof *it);
        it->name = p->href ? p->href : strdup("");
        it->display = p->display && *p->display ? p->display : NULL;
        if (!it->display)
            free(p->display);
        it->lastModified = p->modified;
        it->size = p->isDir ? 0 : p->size;
        it->isDir = (uint8_t)p->isDir;
        p->href = p->display = p->modified = NULL;
        p->inResponse = 0;
    }
}

static size_t collect(char *data, size_t size, size_t n, void *arg)
{
    return XML_Parse(arg, data, (int)(size * n), 0) == XML_STATUS_ERROR ? 0 : size * n;
}

/* The decoded path of an href (which may be a full URL), without a trailing slash. */
static char *href_path(CURL *h, const char *href)
{
    const char *p = href;
    if (strstr(p, "://"))
    {
        p = strchr(strstr(p, "://") + 3, '/');
        if (!p)
            p = "/";
    }
    char *r = curl_easy_unescape(h, p, 0, NULL), *copy;
    size_t n = strlen(r);
    while (n > 1 && r[n - 1] == '/')
        r[--n] = 0;
    copy = strdup(r);
    curl_free(r);
    return copy;
}

/* Lists a collection (its members) or a file (itself) with PROPFIND Depth 1 into items; isDir tells which. */
static int dav_propfind(dav *d, const char *path, int depth, propfind *p, int *isDir)
{
    static const char body[] = "<?xml version=\"1.0\" encoding=\"utf-8\"?><D:propfind xmlns:D=\"DAV:\"><D:prop>"
                                "<D:displayname/><D:getcontentlength/><D:getlastmodified/><D:resourcetype/>"
                                "</D:prop></D:propfind>";
    struct curl_slist *headers = curl_slist_append(NULL, depth ? "Depth: 1" : "Depth: 0");
    XML_Parser parser = XML_ParserCreateNS(NULL, '|');
    headers = curl_slist_append(headers, "Content-Type: application/xml; charset=utf-8");
    memset(p, 0, sizeof *p);
    XML_SetUserData(parser, p);
    XML_SetElementHandler(parser, on_start, on_end);
    XML_SetCharacterDataHandler(parser, on_text);
    dav_prepare(d, path, "PROPFIND");
    curl_easy_setopt(d->h, CURLOPT_POSTFIELDS, body);
    curl_easy_setopt(d->h, CURLOPT_WRITEFUNCTION, collect);
    curl_easy_setopt(d->h, CURLOPT_WRITEDATA, parser);
    int code = dav_perform(d, headers);
    long status = 0;
    curl_easy_getinfo(d->h, CURLINFO_RESPONSE_CODE, &status);
    if (code == C_SUCCESS && (status != 207 || XML_Parse(parser, "", 0, 1) == XML_STATUS_ERROR))
        code = C_FAIL;
    XML_ParserFree(parser);
    curl_slist_free_all(headers);
    free(p->text);
    free(p->href);
    free(p->display);
    free(p->modified);

    /* names from the hrefs; the entry of the asked path itself is dropped when it is a collection */
    char *escPath = ixz_url_path(path), *self = malloc(strlen(d->rootPath) + strlen(escPath) + 2);
    sprintf(self, "%s%s%s", d->rootPath, escPath[0] == '/' ? "" : "/", escPath);
    free(escPath);
    char *selfPath = href_path(d->h, self);
    uint32_t kept = 0;
    *isDir = 0;
    for (uint32_t i = 0; i < p->count; i++)
    {
        dav_item it = p->items[i];
        char *full = href_path(d->h, it.name);
        free(it.name);
        if (strcmp(full, selfPath) == 0)
        {
            *isDir = it.isDir;
            if (it.isDir && depth)
            {
                free(full);
                free(it.display);
                free(it.lastModified);
                continue;
            }
        }
        it.name = strdup(ixz_base(full));
        free(full);
        p->items[kept++] = it;
    }
    p->count = kept;
    free(self);
    free(selfPath);
    return code;
}

static void propfind_free(propfind *p)
{
    for (uint32_t i = 0; i < p->count; i++)
    {
        free(p->items[i].name);
        free(p->items[i].display);
        free(p->items[i].lastModified);
    }
    free(p->items);
}

/* Keeps the list in one block (count, items, strings) held by the transfer, which frees it with itself. */
static void keep_list(ixz_transfer *t, propfind *p)
{
    size_t head = sizeof(uint64_t) + p->count * sizeof(dav_item), size = head;
    for (uint32_t i = 0; i < p->count; i++)
    {
        dav_item *it = &p->items[i];
        size += strlen(it->name) + 1 + strlen(it->display ? it->display : it->name) + 1 +
                (it->lastModified ? strlen(it->lastModified) + 1 : 0);
    }
    char *block = calloc(1, size), *s = block + head;
    dav_item *items = (dav_item *)(block + sizeof(uint64_t));
    *(uint64_t *)block = p->count;
    for (uint32_t i = 0; i < p->count; i++)
    {
        dav_item *it = &p->items[i], *o = &items[i];
        const char *display = it->display ? it->display : it->name;
        o->name = strcpy(s, it->name), s += strlen(it->name) + 1;
        o->display = strcpy(s, display), s += strlen(display) + 1;
        if (it->lastModified)
            o->lastModified = strcpy(s, it->lastModified), s += strlen(it->lastModified) + 1;
        o->nameLen = (int16_t)strlen(o->name);
        o->displayLen = (int16_t)strlen(o->display);
        o->lastModifiedLen = (int16_t)(o->lastModified ? strlen(o->lastModified) : 0);
        o->size = it->size;
        o->isDir = it->isDir;
    }
    free(t->reply);
    t->reply = block;
}

static int dav_exists(dav *d, const char *path, int *isDir)
{
    propfind p;
    int code = dav_propfind(d, path, 0, &p, isDir);
    propfind_free(&p);
    return code == C_SUCCESS;
}

/* ---- operations ---- */

static int dav_simple(dav *d, const char *method, const char *path)
{
    dav_prepare(d, path, method);
    return dav_perform(d, NULL);
}

/* MOVE or COPY to a full target path; asks before overwriting when the mode wants conflicts detected. */
static int dav_transfer(dav *d, ixz_transfer *t, const char *method, const char *from, const char *to)
{
    char *url = dav_url(d, to), *dest = malloc(strlen(url) + 20);
    int code, overwrite = (t->mode & 0x7f) != 1 || t->overwriteAll;
    sprintf(dest, "Destination: %s", url);
    for (;;)
    {
        struct curl_slist *headers = curl_slist_append(NULL, dest);
        headers = curl_slist_append(headers, overwrite ? "Overwrite: T" : "Overwrite: F");
        dav_prepare(d, from, method);
        code = dav_perform(d, headers);
        curl_slist_free_all(headers);
        if (code != C_FILE_DOES_EXIST || overwrite)
            break;
        int action = ixz_conflict(t, to);
        if (action != 2)
        {
            if (action == 1)
                t->aborted = 1, code = C_ABORTED;
            else
                code = C_SUCCESS;
            break;
        }
        overwrite = 1;
    }
    free(url);
    free(dest);
    return code;
}

static int dav_file(dav *d, ixz_transfer *t, const char *remote, ixz_io *io, int upload)
{
    dav_prepare(d, remote, NULL);
    curl_easy_setopt(d->h, CURLOPT_FAILONERROR, 1L);
    ixz_curl_io(d->h, io, upload);
    if (upload)
    {
        struct stat st;
        int64_t total = io->mem ? io->memSize : (fstat(io->fd, &st) == 0 ? st.st_size : 0);
        curl_easy_setopt(d->h, CURLOPT_INFILESIZE_LARGE, (curl_off_t)total);
        t->size += total;
    }
    int64_t before = io->done;
    int code = dav_perform(d, NULL);
    if (!upload)
        t->size += io->done - before;
    ixz_progress(t, io->index);
    return io->tooSmall ? C_BUFFER_TOO_SMALL : code;
}

static int dav_download(dav *d, ixz_transfer *t, const char *remote, const char *localDir, uint16_t index)
{
    propfind p;
    int isDir = 0, code = dav_propfind(d, remote, 1, &p, &isDir);
    char *local = ixz_join(localDir, ixz_base(remote));
    if (code == C_SUCCESS && isDir)
    {
        if (mkdir(local, 0755) != 0 && errno != EEXIST)
            code = C_PERMISSION_DENIED;
        for (uint32_t i = 0; i < p.count; i++)
        {
            char *child = ixz_join(remote, p.items[i].name);
            if (code == C_SUCCESS && !t->aborted)
                code = dav_download(d, t, child, local, index);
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
            code = io.fd < 0 ? C_PERMISSION_DENIED : dav_file(d, t, remote, &io, 0);
            if (io.fd >= 0)
                close(io.fd);
        }
    }
    propfind_free(&p);
    free(local);
    return code;
}

static int dav_upload(dav *d, ixz_transfer *t, const char *local, const char *remoteDir, uint16_t index)
{
    struct stat st;
    int code = C_SUCCESS, isDir = 0;
    char *remote = ixz_join(remoteDir, ixz_base(local));
    if (stat(local, &st) != 0)
        code = C_PATH_DOES_NOT_EXIST;
    else if (S_ISDIR(st.st_mode))
    {
        DIR *dir = opendir(local);
        struct dirent *e;
        if (!dav_exists(d, remote, &isDir))
            code = dav_simple(d, "MKCOL", remote);
        while (dir && code == C_SUCCESS && !t->aborted && (e = readdir(dir)))
        {
            if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
                continue;
            char *child = ixz_join(local, e->d_name);
            code = dav_upload(d, t, child, remote, index);
            free(child);
        }
        if (dir)
            closedir(dir);
    }
    else
    {
        int action = (t->mode & 0x7f) == 1 && dav_exists(d, remote, &isDir) ? ixz_conflict(t, remote) : 2;
        if (action == 1)
            t->aborted = 1, code = C_ABORTED;
        else if (action == 2)
        {
            ixz_io io = { t, NULL, 0, open(local, O_RDONLY), 0, 0, index, -1 };
            code = io.fd < 0 ? C_PERMISSION_DENIED : dav_file(d, t, remote, &io, 1);
            if (io.fd >= 0)
                close(io.fd);
        }
    }
    free(remote);
    return code;
}

static void dav_job(dav *d, ixz_transfer *t)
{
    int code = C_SUCCESS, isDir = 0;
    switch (t->type)
    {
    case R_LIST:
    {
        propfind p;
        code = dav_propfind(d, t->path, 1, &p, &isDir);
        if (code == C_SUCCESS)
            keep_list(t, &p);
        propfind_free(&p);
        break;
    }
    case R_NEWDIR:
        code = dav_simple(d, "MKCOL", t->path);
        break;
    case R_ISCONNECTED:
        code = dav_exists(d, t->path, &isDir) ? C_SUCCESS : C_PATH_DOES_NOT_EXIST;
        break;
    case R_RENAME:
    {
        const char *b = ixz_base(t->path);
        size_t n = (size_t)(b - t->path);
        char *parent = strndup(t->path, n ? n : 1), *to = ixz_join(n ? parent : "/", t->arg);
        dav_exists(d, t->path, &isDir);
        code = dav_transfer(d, t, "MOVE", t->path, to);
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
            code = dav_file(d, t, t->path, &io, t->type == R_UPLOAD);
            ixz_item_set(t, t->path, (int16_t)code, 0);
            break;
        }
        /* fall through */
    default:
        for (uint32_t i = 0; i < t->itemCount; i++)
        {
            const char *p = t->items[i].path;
            char *to = t->path ? ixz_join(t->path, ixz_base(p)) : NULL;
            struct stat st;
            int r;
            isDir = 0;
            if (t->aborted)
                r = C_ABORTED;
            else if (t->type == R_UPLOAD)
            {
                isDir = stat(p, &st) == 0 && S_ISDIR(st.st_mode);
                r = dav_upload(d, t, p, t->path, (uint16_t)i);
            }
            else if (t->type == R_DOWNLOAD)
                r = dav_download(d, t, p, t->path, (uint16_t)i);
            else
            {
                dav_exists(d, p, &isDir);
                if (t->type == R_DELETE)
                    r = dav_simple(d, "DELETE", p);
                else if (t->type == R_MOVE || t->type == R_COPY)
                    r = dav_transfer(d, t, t->type == R_MOVE ? "MOVE" : "COPY", p, to);
                else
                    r = C_NOT_IMPLEMENTED;
            }
            free(to);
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

/* Checks the login with a PROPFIND of the root; on an untrusted certificate asks the managed side. */
static int dav_login(dav *d)
{
    propfind p;
    int isDir, code = dav_propfind(d, "/", 0, &p, &isDir);
    propfind_free(&p);
    if (code == C_CERTIFICATE_UNTRUSTED && d->tls)
    {
        d->insecure = 1;
        dav_prepare(d, "/", "OPTIONS");
        curl_easy_setopt(d->h, CURLOPT_CERTINFO, 1L);
        if (curl_easy_perform(d->h) == CURLE_OK && !ixz_cert_accept(d->c, d->h, d->host, d->port))
            return C_CERTIFICATE_UNTRUSTED;
        code = dav_propfind(d, "/", 0, &p, &isDir);
        propfind_free(&p);
    }
    return code;
}

void *ixz_webdav_worker(void *arg)
{
    dav d = { 0 };
    int code;
    d.c = arg;
    d.host = ixz_need_string(d.c, S_HOST);
    d.user = ixz_need_string(d.c, S_USER);
    d.password = ixz_need_string(d.c, S_PASSWORD);
    char *resource = ixz_need_string(d.c, S_WEBDAV_RESOURCE_PATH);
    d.port = (int)ixz_need_value(d.c, V_PORT);
    d.tls = ixz_need_value(d.c, V_USE_SSL) != 0;
    if (d.port <= 0)
        d.port = d.tls ? 443 : 80;
    const char *res = resource ? resource : "";
    while (*res == '/')
        res++;
    char *escRes = ixz_url_path(res);
    size_t n = strlen(escRes) + (d.host ? strlen(d.host) : 0) + 40;
    d.root = malloc(n);
    int prefix = snprintf(d.root, n, "%s://%s:%d", d.tls ? "https" : "http", d.host ? d.host : "", d.port);
    snprintf(d.root + prefix, n - prefix, "%s%s", *escRes ? "/" : "", escRes);
    size_t len = strlen(d.root);
    while (len > (size_t)prefix && d.root[len - 1] == '/')
        d.root[--len] = 0;
    d.rootPath = d.root + prefix;
    free(escRes);
    free(resource);
    d.h = curl_easy_init();
    if (!d.host || !*d.host)
        code = C_HOST_NOT_FOUND;
    else if (!d.h)
        code = C_OUT_OF_MEMORY;
    else
        code = dav_login(&d);
    if (code == C_SUCCESS)
    {
        ixz_log(d.c, "Connected to %s", d.root);
        ixz_call(d.c, CB_CONNECTED, 0);
        for (ixz_transfer *t; (t = ixz_next_job(d.c));)
            dav_job(&d, t);
    }
    else
        ixz_log(d.c, "Connection failed (%d)", code);
    if (d.h)
        curl_easy_cleanup(d.h);
    if (d.password)
        memset(d.password, 0, strlen(d.password));
    free(d.host);
    free(d.user);
    free(d.password);
    free(d.root);
    ixz_call(d.c, CB_RESULT, code);
    ixz_call(d.c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(d.c);
    return NULL;
}

/* ---- exports ---- */

EXPORT void *WebDavNew(uint16_t h, ixz_callback_t cb, uint8_t channels)
{
    (void)channels;
    ixz_curl_init();
    return ixz_conn_new(0, h, cb, ixz_webdav_worker);
}
EXPORT int16_t WebDavConnect(void *c)
{
    if (!c)
        return C_FAIL;
    return ((ixz_conn *)c)->started ? -27 : (int16_t)ixz_start(c, ixz_webdav_worker);
}
EXPORT void WebDavDisconnect(void *c) { if (c) ixz_disconnect(c); }
EXPORT void WebDavRelease(void *c) { ixz_release(c); }
EXPORT void WebDavAbort(void *c, void *t) { if (c) ixz_abort(c, t); }
EXPORT void *WebDavAddItem(void *c, void *path, uint8_t isRemote) { ixz_add_item(c, path, isRemote); return c; }
EXPORT void *WebDavGet(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_DOWNLOAD, dir, NULL, mode, 1, NULL, 0); }
EXPORT void *WebDavPut(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_UPLOAD, dir, NULL, mode, 1, NULL, 0); }
EXPORT void *WebDavDelete(void *c) { return ixz_op(c, R_DELETE, NULL, NULL, 0, 1, NULL, 0); }
EXPORT void *WebDavMove(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_MOVE, dir, NULL, mode, 1, NULL, 0); }
EXPORT void *WebDavCopy(void *c, void *dir, uint8_t mode) { return ixz_op(c, R_COPY, dir, NULL, mode, 1, NULL, 0); }
EXPORT void *WebDavNewCollection(void *c, void *path) { return ixz_op(c, R_NEWDIR, path, NULL, 0, 0, NULL, 0); }
EXPORT void *WebDavQueryList(void *c, void *path) { return ixz_op(c, R_LIST, path, NULL, 0, 0, NULL, 0); }
EXPORT void *WebDavIsConnected(void *c, void *path) { return ixz_op(c, R_ISCONNECTED, path, NULL, 0, 0, NULL, 0); }
EXPORT void *WebDavRename(void *c, void *path, void *name, uint8_t mode) { return ixz_op(c, R_RENAME, path, name, mode, 0, NULL, 0); }
EXPORT void *WebDavGetToMem(void *c, void *buf, uint32_t size, void *src) { return ixz_op(c, R_DOWNLOAD, src, NULL, 0, 0, buf, size); }
EXPORT void *WebDavPutFromMem(void *c, void *dest, void *buf, uint32_t size) { return ixz_op(c, R_UPLOAD, dest, NULL, 0, 0, buf, size); }
EXPORT void *WebDavPauseTransfer(void *c, void *t) { (void)c; (void)t; return NULL; }
EXPORT void *WebDavUnpauseTransfer(void *c, void *t) { (void)c; (void)t; return NULL; }
EXPORT void *WebDavResume(void *c, void *t, uint8_t o) { (void)c; (void)t; (void)o; return NULL; }
EXPORT void WebDavSetTransferBufferSize(void *c, uint32_t n) { if (c && n > 0) ((ixz_conn *)c)->bufferSize = (int)n; }
EXPORT uint32_t WebDavGetListItemCount(void *t)
{
    ixz_transfer *x = t;
    return (x && x->type == R_LIST && x->reply) ? (uint32_t)*(uint64_t *)x->reply : 0;
}
EXPORT void *WebDavGetListItem(void *t, uint32_t i)
{
    ixz_transfer *x = t;
    if (!x || i >= WebDavGetListItemCount(t))
        return NULL;
    return (dav_item *)(x->reply + sizeof(uint64_t)) + i;
}
