/* Stands in for the native IxdaZo library's Google Drive client. Google Drive is an outside service, so the drive is
 * a folder on this machine ($IXDAZO_GOOGLEDRIVE_ROOT, default ~/.local/share/GoogleDrive): an item's id is its path
 * under that folder and "root" names the folder itself. A connection needs the account's refresh token (any
 * non-empty one names that one drive); listing, reading into memory and writing from memory work on the folder. */
#include "ixdazo.h"
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

enum { S_GD_REFRESH_TOKEN = 20 };
enum { MODE_DETECT_CONFLICTS = 1 };

/* The local path of an item id; NULL for an id that leaves the drive. */
static char *gd_path(ixz_conn *c, const char *id)
{
    if (!id || !*id || strcmp(id, "root") == 0)
        return ixz_strdup(c->home);
    if (strcmp(id, "..") == 0 || strncmp(id, "../", 3) == 0 || strstr(id, "/../") || id[0] == '/')
        return NULL;
    return ixz_join(c->home, id);
}

/* The id of a child: its parent's id and its name. */
static char *gd_child_id(const char *parentId, const char *name)
{
    if (!parentId || !*parentId || strcmp(parentId, "root") == 0)
        return ixz_strdup(name);
    return ixz_join(parentId, name);
}

static int gd_errno(void)
{
    return errno == ENOENT || errno == ENOTDIR ? C_PATH_DOES_NOT_EXIST : errno == EACCES ? C_PERMISSION_DENIED : C_FAIL;
}

/* Lists a folder; the children's ids go in the reply, a pointer table followed by the strings. */
static int gd_list(ixz_conn *c, ixz_transfer *t)
{
    char *path = gd_path(c, t->path);
    DIR *d = path ? opendir(path) : NULL;
    if (!d)
    {
        int code = path ? gd_errno() : C_PATH_DOES_NOT_EXIST;
        free(path);
        return code;
    }
    for (struct dirent *e; (e = readdir(d));)
    {
        if (strcmp(e->d_name, ".") == 0 || strcmp(e->d_name, "..") == 0)
            continue;
        char *full = ixz_join(path, e->d_name);
        struct stat st;
        if (stat(full, &st) == 0)
            ixz_list_add(t, e->d_name, S_ISDIR(st.st_mode) ? 0 : st.st_size, S_ISDIR(st.st_mode), st.st_mtime);
        free(full);
    }
    closedir(d);
    free(path);
    size_t bytes = t->listCount * sizeof(char *);
    for (uint32_t i = 0; i < t->listCount; i++)
    {
        char *id = gd_child_id(t->path, t->list[i].name);
        bytes += strlen(id) + 1;
        free(id);
    }
    t->reply = malloc(bytes ? bytes : 1);
    char **ids = (char **)t->reply;
    char *text = t->reply + t->listCount * sizeof(char *);
    for (uint32_t i = 0; i < t->listCount; i++)
    {
        char *id = gd_child_id(t->path, t->list[i].name);
        ids[i] = strcpy(text, id);
        text += strlen(id) + 1;
        free(id);
    }
    return C_SUCCESS;
}

static int gd_read(ixz_conn *c, ixz_transfer *t)
{
    char *path = gd_path(c, t->path);
    int fd = path ? open(path, O_RDONLY) : -1;
    int code = fd < 0 ? (path ? gd_errno() : C_PATH_DOES_NOT_EXIST) : C_SUCCESS;
    free(path);
    if (fd < 0)
        return code;
    struct stat st;
    fstat(fd, &st);
    t->size = st.st_size;
    if (st.st_size > t->bufferSize)
        code = C_BUFFER_TOO_SMALL;
    while (code == C_SUCCESS && t->progress < t->size)
    {
        ssize_t n = read(fd, (char *)t->buffer + t->progress, (size_t)(t->size - t->progress));
        if (n <= 0)
            code = C_FAIL;
        else
            t->progress += n;
    }
    close(fd);
    return code;
}

/* Writes a file under a folder (t->path the name, t->arg the folder's id), replaced whole through a temporary file. */
static int gd_write(ixz_conn *c, ixz_transfer *t)
{
    char *parent = gd_path(c, t->arg);
    if (!parent || !t->path || !*t->path || strchr(t->path, '/') || strcmp(t->path, "..") == 0)
    {
        free(parent);
        return C_PATH_DOES_NOT_EXIST;
    }
    char *path = ixz_join(parent, t->path);
    char *temp = ixz_join(parent, ".upload.tmp");
    int code = C_SUCCESS;
    struct stat st;
    if (t->mode == MODE_DETECT_CONFLICTS && stat(path, &st) == 0)
        code = C_FILE_DOES_EXIST;
    int fd = code == C_SUCCESS ? open(temp, O_WRONLY | O_CREAT | O_TRUNC, 0600) : -1;
    if (code == C_SUCCESS && fd < 0)
        code = gd_errno();
    t->size = t->bufferSize;
    while (fd >= 0 && code == C_SUCCESS && t->progress < t->size)
    {
        ssize_t n = write(fd, (char *)t->buffer + t->progress, (size_t)(t->size - t->progress));
        if (n <= 0)
            code = C_FAIL;
        else
            t->progress += n;
    }
    if (fd >= 0 && close(fd) != 0 && code == C_SUCCESS)
        code = C_FAIL;
    if (fd >= 0 && code == C_SUCCESS && rename(temp, path) != 0)
        code = gd_errno();
    if (fd >= 0 && code != C_SUCCESS)
        unlink(temp);
    ixz_item_set(t, t->path, (int16_t)code, 0);
    free(temp);
    free(path);
    free(parent);
    return code;
}

static void *gd_worker(void *arg)
{
    ixz_conn *c = arg;
    char *token = ixz_need_string(c, S_GD_REFRESH_TOKEN);
    const char *root = getenv("IXDAZO_GOOGLEDRIVE_ROOT");
    const char *home = getenv("HOME");
    char *fallback = ixz_join(home && *home ? home : "/tmp", ".local/share/GoogleDrive");
    c->home = ixz_strdup(root && *root ? root : fallback);
    free(fallback);
    int code = !token || !*token ? C_PERMISSION_DENIED : C_SUCCESS;
    if (code == C_SUCCESS && mkdir(c->home, 0700) != 0 && errno != EEXIST)
        code = gd_errno();
    if (token)
        memset(token, 0, strlen(token));
    free(token);
    if (code == C_SUCCESS)
    {
        ixz_log(c, "Connected to the drive in %s", c->home);
        ixz_call(c, CB_CONNECTED, 0);
        for (ixz_transfer *t; (t = ixz_next_job(c));)
        {
            t->result = (int16_t)(t->type == R_LIST ? gd_list(c, t)
                                  : t->type == R_DOWNLOAD && t->buffer ? gd_read(c, t)
                                  : t->type == R_UPLOAD && t->buffer ? gd_write(c, t)
                                  : C_NOT_IMPLEMENTED);
            ixz_complete(t);
        }
    }
    else
        ixz_log(c, "Connection refused (%d)", code);
    ixz_call(c, CB_RESULT, code);
    ixz_call(c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(c);
    return NULL;
}

/* ---- exports ---- */

EXPORT void *GoogleDriveNew(uint16_t h, ixz_callback_t cb, uint8_t conflicts, uint8_t teamDrives)
{
    (void)conflicts; (void)teamDrives;
    return ixz_conn_new(0, h, cb, gd_worker);
}
EXPORT int16_t GoogleDriveConnect(void *c)
{
    if (!c)
        return C_FAIL;
    return ((ixz_conn *)c)->started ? -27 : (int16_t)ixz_start(c, gd_worker);
}
EXPORT void GoogleDriveRelease(void *c) { ixz_release(c); }
EXPORT void GoogleDriveDisconnect(void *c) { if (c) ixz_disconnect(c); }
EXPORT void GoogleDriveAbort(void *c, void *t) { if (c) ixz_abort(c, t); }
EXPORT void *GoogleDriveQueryList(void *c, void *parentId, uint8_t sharedWithMe)
{
    (void)sharedWithMe;
    return ixz_op(c, R_LIST, parentId, NULL, 0, 0, NULL, 0);
}
EXPORT void *GoogleDriveGetToMem(void *c, void *buf, uint32_t size, void *id) { return ixz_op(c, R_DOWNLOAD, id, NULL, 0, 0, buf, size); }
EXPORT void *GoogleDrivePutFromMem(void *c, void *name, void *parentId, void *buf, uint32_t size, uint8_t mode)
{
    return ixz_op(c, R_UPLOAD, name, parentId, mode, 0, buf, size);
}
EXPORT uint32_t GoogleDriveGetListItemCount(void *t) { return t ? ((ixz_transfer *)t)->listCount : 0; }
EXPORT void *GoogleDriveGetListItem(void *t, uint32_t i)
{
    ixz_transfer *x = t;
    return (x && i < x->listCount) ? &x->list[i] : NULL;
}
EXPORT void *GoogleDriveGetListItemId(void *t, uint32_t i)
{
    ixz_transfer *x = t;
    return (x && x->reply && i < x->listCount) ? ((char **)x->reply)[i] : NULL;
}
