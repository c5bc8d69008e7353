/*
 * Stand-in for the native Wayk Now remote-desktop library (DaldevelWayk) that the
 * Tie.Wayk.NativeNow* bindings call. It is a plain stand-in: there is no protocol
 * engine, renderer or network code here. It keeps the objects the managed side
 * creates (each with its own handle), the settings, keyboard, input, i18n, Den and
 * certificate-exception state set on them, and calls back the callbacks registered
 * under the names it knows. A connection attempt always fails (state 8, reported
 * through OnTerminated), and work that needs a peer (access requests, remote
 * commands) is reported as failed.
 */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

enum { K_SETTINGS = 1, K_SHAREE, K_AUTH, K_ACCESS, K_INPUT, K_CODEC, K_SURFMGR, K_PFP, K_KEYBOARD,
       K_CLIPBOARD, K_FILETRANSFER, K_EXEC, K_FTSESSION, K_EXECSESSION, K_EVENT, K_DEN, K_CERTSTORE };

enum { MAX_CB = 16, MAX_STR = 4, MAX_CHILD = 10 };

#define STATE_CONNECTED 7
#define STATE_FAILED 8
#define STATUS_CONNECT_FAILED 2

typedef struct Callback
{
    char name[48];
    void* fn;
    void* param;
} Callback;

typedef struct Obj
{
    int kind;
    struct Obj* next;           /* list of live objects */
    struct Obj* owner;
    struct Obj* child[MAX_CHILD];
    Callback cb[MAX_CB];
    const char* const* names;   /* callback names the object accepts */
    char* str[MAX_STR];
    int num[4];
    int64_t size;
} Obj;

static Obj* live;

static Obj* obj_new(int kind, Obj* owner, const char* const* names)
{
    Obj* o = calloc(1, sizeof(Obj));
    o->kind = kind;
    o->owner = owner;
    o->names = names;
    o->next = live;
    live = o;
    return o;
}

/* Only handles handed out here and still alive are used; anything else is refused. */
static Obj* get(void* p, int kind)
{
    for (Obj* o = live; o; o = o->next)
        if (o == p)
            return o->kind == kind ? o : NULL;
    return NULL;
}

static void set_str(Obj* o, int i, const char* s)
{
    if (o->str[i])
    {
        memset(o->str[i], 0, strlen(o->str[i]));
        free(o->str[i]);
    }
    o->str[i] = s ? strdup(s) : NULL;
}

static void obj_free(Obj* o)
{
    if (!o)
        return;
    for (int i = 0; i < MAX_CHILD; i++)
        obj_free(o->child[i]);
    for (Obj** p = &live; *p; p = &(*p)->next)
        if (*p == o)
        {
            *p = o->next;
            break;
        }
    for (int i = 0; i < MAX_STR; i++)
        set_str(o, i, NULL);
    if (o->owner)
        for (int i = 0; i < MAX_CHILD; i++)
            if (o->owner->child[i] == o)
                o->owner->child[i] = NULL;
    free(o);
}

static int add_child(Obj* o, Obj* c)
{
    for (int i = 0; i < MAX_CHILD; i++)
        if (!o->child[i])
        {
            o->child[i] = c;
            return 1;
        }
    obj_free(c);
    return 0;
}

static int set_callback(Obj* o, const char* name, void* fn, void* param)
{
    int known = 0;
    if (!o || !name)
        return 0;
    for (int i = 0; o->names && o->names[i]; i++)
        known |= strcmp(o->names[i], name) == 0;
    if (!known)
        return 0;
    for (int i = 0; i < MAX_CB; i++)
        if (!o->cb[i].fn || strcmp(o->cb[i].name, name) == 0)
        {
            snprintf(o->cb[i].name, sizeof o->cb[i].name, "%s", name);
            o->cb[i].fn = fn;
            o->cb[i].param = param;
            return 1;
        }
    return 0;
}

static Callback* callback(Obj* o, const char* name)
{
    for (int i = 0; o && i < MAX_CB; i++)
        if (o->cb[i].fn && strcmp(o->cb[i].name, name) == 0)
            return &o->cb[i];
    return NULL;
}

/* ---- events (WinPR style) ---- */

EXPORT void* CreateEventA(void* attributes, int manualReset, int initialState, void* name)
{
    Obj* e = obj_new(K_EVENT, NULL, NULL);
    e->num[0] = manualReset;
    e->num[1] = initialState;
    return e;
}

EXPORT uint32_t WaitForMultipleObjects(uint32_t count, void** handles, int waitAll, uint32_t timeout)
{
    /* Nothing here signals an event later, so a wait is answered at once. */
    for (uint32_t i = 0; i < count; i++)
    {
        Obj* e = get(handles[i], K_EVENT);
        if (e && e->num[1])
        {
            if (!e->num[0])
                e->num[1] = 0;
            return i;
        }
    }
    return timeout == 0xFFFFFFFF ? 0xFFFFFFFF : 258;
}

/* ---- settings ---- */
/* str: 0 host, 1 username, 2 password; num: 0 port, 1 quality mode */

static void settings_set_host(Obj* s, const char* host)
{
    const char* colon = host ? strrchr(host, ':') : NULL;
    if (colon && strchr(host, ':') == colon && isdigit((unsigned char)colon[1]))
    {
        char* h = strndup(host, colon - host);
        set_str(s, 0, h);
        free(h);
        s->num[0] = atoi(colon + 1);
    }
    else
        set_str(s, 0, host);
}

EXPORT int NowSettings_LoadFile(void* settings, const char* filename)
{
    Obj* s = get(settings, K_SETTINGS);
    FILE* f = s && filename ? fopen(filename, "r") : NULL;
    char line[1024];
    if (!f)
        return -1;
    while (fgets(line, sizeof line, f))
    {
        char* eq = strchr(line, '=');
        if (!eq)
            continue;
        *eq++ = 0;
        eq[strcspn(eq, "\r\n")] = 0;
        if (!strcmp(line, "TargetHost"))
            settings_set_host(s, eq);
        else if (!strcmp(line, "TargetUsername"))
            set_str(s, 1, eq);
        else if (!strcmp(line, "TargetPassword"))
            set_str(s, 2, eq);
        else if (!strcmp(line, "QualityMode"))
            s->num[1] = atoi(eq);
    }
    fclose(f);
    return 1;
}

EXPORT void* NowSettings_New(int type, const char* filename)
{
    Obj* s = obj_new(K_SETTINGS, NULL, NULL);
    s->num[0] = 4489;
    if (filename)
        NowSettings_LoadFile(s, filename);
    return s;
}

EXPORT const char* NowSettings_GetTargetHostname(void* settings)
{
    Obj* s = get(settings, K_SETTINGS);
    return s ? s->str[0] : NULL;
}

EXPORT int NowSettings_GetTargetPort(void* settings)
{
    Obj* s = get(settings, K_SETTINGS);
    return s ? s->num[0] : -1;
}

EXPORT void NowSettings_SetTargetHost(void* settings, const char* host)
{
    Obj* s = get(settings, K_SETTINGS);
    if (s)
        settings_set_host(s, host);
}

EXPORT void NowSettings_SetQualityMode(void* settings, int mode)
{
    Obj* s = get(settings, K_SETTINGS);
    if (s)
        s->num[1] = mode;
}

/* The marshaller frees a returned string, so a copy is handed out. */
EXPORT char* NowSettings_GetTargetUsername(void* settings)
{
    Obj* s = get(settings, K_SETTINGS);
    return s && s->str[1] ? strdup(s->str[1]) : NULL;
}

EXPORT char* NowSettings_GetTargetPassword(void* settings)
{
    Obj* s = get(settings, K_SETTINGS);
    return s && s->str[2] ? strdup(s->str[2]) : NULL;
}

/* ---- sharee and its parts ---- */
/* sharee: child 0 settings, 1 auth, 2 access, 3 input, 4 codec, 5 surface manager,
   6 clipboard, 7 file transfer, 8 exec, 9 event; num: 0 state, 1 status, 2 channels open; str 0: url */

static const char* const sharee_names[] = { "OnChannelOpen", "OnChannelClose", "OnUpdate", "OnSurfaceListRequest",
    "OnTerminated", "OnVerifyCertificate", "OnAssociateInfo", NULL };
static const char* const auth_names[] = { "OnAuthBegin", "OnAuthSuccess", "OnAuthFailure", NULL };
static const char* const access_names[] = { "OnAccessControlEnable", "OnAccessControlFailure", NULL };
static const char* const input_names[] = { "OnMouseMove", "OnMouseCursor", "OnMouseState", NULL };
static const char* const pfp_names[] = { "OnPfpChallenge", NULL };
static const char* const keyboard_names[] = { "OnKeyboardOutput", "OnKeyboardToggle", "OnKeyboardGetToggleKeys",
    "OnKeyboardKeyState", NULL };
static const char* const clipboard_names[] = { "OnClipboardFormatList", "OnClipboardData", NULL };
static const char* const filetransfer_names[] = { "NowFileTransferUpdateCallback", "NowFileTransferFinishCallback",
    "NowFileTransferSuspendReqCallback", "NowFileTransferSuspendRspCallback", "NowFileTransferResumeReqCallback",
    "NowFileTransferResumeRspCallback", "NowFileTransferCancelReqCallback", "NowFileTransferCancelRspCallback",
    "NowFileTransferRetryRspCallback", "NowFileTransferAbortCallback", NULL };
static const char* const exec_names[] = { "NowExecResultCallback", "NowExecAbortCallback", "NowExecOutputCallback",
    NULL };
static const char* const den_names[] = { "OnClientStateChange", NULL };

static const char* const channel_names[] = { "cliprdr", "filetransfer", "exec" };

EXPORT void* NowSharee_New(void* settings)
{
    Obj* s = get(settings, K_SETTINGS);
    Obj* sh;
    if (!s)
        return NULL;
    sh = obj_new(K_SHAREE, NULL, sharee_names);
    s->owner = sh;
    sh->child[0] = s;
    sh->child[1] = obj_new(K_AUTH, sh, auth_names);
    sh->child[1]->child[0] = obj_new(K_PFP, sh->child[1], pfp_names);
    sh->child[2] = obj_new(K_ACCESS, sh, access_names);
    sh->child[3] = obj_new(K_INPUT, sh, input_names);
    sh->child[3]->num[0] = 1; /* input enabled */
    sh->child[4] = obj_new(K_CODEC, sh, NULL);
    sh->child[5] = obj_new(K_SURFMGR, sh, NULL);
    sh->child[6] = obj_new(K_CLIPBOARD, sh, clipboard_names);
    sh->child[7] = obj_new(K_FILETRANSFER, sh, filetransfer_names);
    sh->child[8] = obj_new(K_EXEC, sh, exec_names);
    sh->child[9] = CreateEventA(NULL, 1, 0, NULL);
    sh->child[9]->owner = sh;
    return sh;
}

static void sharee_close_channels(Obj* sh)
{
    Callback* cb = callback(sh, "OnChannelClose");
    if (!sh->num[2])
        return;
    sh->num[2] = 0;
    for (int i = 0; i < 3; i++)
        if (cb)
            ((int (*)(void*, const char*, int, void*))cb->fn)(cb->param, channel_names[i], i + 1, sh->child[6 + i]);
}

EXPORT void NowSharee_Free(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    if (!sh)
        return;
    obj_free(sh);
}

EXPORT int NowSharee_RegisterCallback(void* sharee, const char* name, void* fn, void* param)
{
    return set_callback(get(sharee, K_SHAREE), name, fn, param);
}

EXPORT int NowProto_ParseId(const char* id)
{
    int digits = 1;
    if (!id || !*id)
        return -1;
    for (const char* p = id; *p; p++)
    {
        if (!isalnum((unsigned char)*p) && !strchr(".-_:[]", *p))
            return -1;
        digits &= isdigit((unsigned char)*p) != 0;
    }
    return digits && strlen(id) <= 9 ? atoi(id) : 0;
}

EXPORT int NowTransport_IsAddress(const char* host, int flags)
{
    return NowProto_ParseId(host) == 0;
}

EXPORT int NowSharee_ConnectUrl(void* sharee, const char* url, int timeout, void* evt)
{
    Obj* sh = get(sharee, K_SHAREE);
    Obj* e;
    if (!sh || !url)
        return -1;
    set_str(sh, 0, url);
    /* No engine: the attempt is started and ends failed at the first check. */
    sh->num[0] = STATE_FAILED;
    sh->num[1] = STATUS_CONNECT_FAILED;
    e = sh->child[9];
    if (e)
        e->num[1] = 1;
    return 1;
}

EXPORT uint32_t NowSharee_GetEventHandles(void* sharee, void** handles)
{
    Obj* sh = get(sharee, K_SHAREE);
    if (!sh || !handles)
        return 0;
    handles[0] = sh->child[9];
    return 1;
}

/* Handles the sharee's event: an attempt that ended failed is reported through OnTerminated. */
EXPORT int NowSharee_CheckEventHandles(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    Obj* e = sh ? sh->child[9] : NULL;
    Callback* cb = sh ? callback(sh, "OnTerminated") : NULL;
    if (!e)
        return -1;
    if (e->num[1] && sh->num[0] == STATE_FAILED && cb)
        ((int (*)(void*, void*))cb->fn)(cb->param, sh);
    e->num[1] = 0;
    return 1;
}

EXPORT int NowSharee_GetState(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh ? sh->num[0] : -1;
}

EXPORT int NowSharee_GetStatus(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh ? sh->num[1] : -1;
}

EXPORT int NowSharee_GetSurfaceWidth(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh ? sh->child[4]->num[0] : 0;
}

EXPORT int NowSharee_GetSurfaceHeight(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh ? sh->child[4]->num[1] : 0;
}

static int sharee_send(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh && sh->num[0] == STATE_CONNECTED ? 1 : -1;
}

EXPORT int NowSharee_SendAssociateRequest(void* sharee, uint16_t flags, uint32_t sessionId) { return sharee_send(sharee); }
EXPORT int NowSharee_SendKeyboardEvent(void* sharee, uint8_t flags, uint16_t code) { return sharee_send(sharee); }
EXPORT int NowSharee_SendUnicodeEvent(void* sharee, uint8_t flags, uint8_t* code) { return sharee_send(sharee); }
EXPORT int NowSharee_SendMouseEvent(void* sharee, uint8_t flags, int x, int y) { return sharee_send(sharee); }
EXPORT int NowSharee_SendMouseScrollEvent(void* sharee, uint8_t flags, int x, int y) { return sharee_send(sharee); }
EXPORT int NowSharee_SendToggleEvent(void* sharee, uint8_t flags, uint16_t keys) { return sharee_send(sharee); }

/* Starts the session's channels: each is announced through OnChannelOpen. */
EXPORT int NowSharee_Start(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    Callback* cb = sh ? callback(sh, "OnChannelOpen") : NULL;
    if (!sh || sh->num[2])
        return 0;
    sh->num[2] = 1;
    for (int i = 0; i < 3; i++)
        if (cb)
            ((int (*)(void*, const char*, int, void*))cb->fn)(cb->param, channel_names[i], i + 1, sh->child[6 + i]);
    return 1;
}

EXPORT int NowSharee_Closing(void* sharee)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh ? sh->num[2] != 0 : 0;
}

EXPORT void NowSharee_Close(void* sharee, int status)
{
    Obj* sh = get(sharee, K_SHAREE);
    if (!sh)
        return;
    sharee_close_channels(sh);
    sh->num[0] = 0;
    sh->num[1] = status;
}

static const char* const status_text[] = { "OK", "Disconnected", "Connection failed", "Invalid address" };

EXPORT const char* NowTie_GetText(int status)
{
    return status >= 0 && status < 4 ? status_text[status] : "Unknown status";
}

/* ---- auth and PFP ---- */
/* auth: num 0 type, 1 initialized; str 0 username, 1 password. pfp: str 0 answer, 1 name, 2 text, 3 question */

static Obj* part(void* sharee, int index)
{
    Obj* sh = get(sharee, K_SHAREE);
    return sh ? sh->child[index] : NULL;
}

EXPORT void* NowAuth_Get(void* sharee) { return part(sharee, 1); }
EXPORT void* NowAccess_Get(void* sharee) { return part(sharee, 2); }
EXPORT void* NowInput_Get(void* sharee) { return part(sharee, 3); }
EXPORT void* NowCodec_Get(void* sharee) { return part(sharee, 4); }
EXPORT void* NowSurfaceManager_Get(void* sharee) { return part(sharee, 5); }

EXPORT void NowAuth_Free(void* auth)
{
    Obj* a = get(auth, K_AUTH);
    if (!a)
        return;
    set_str(a, 0, NULL);
    set_str(a, 1, NULL);
    a->num[1] = 0;
}

EXPORT void* NowAuth_GetPfp(void* auth)
{
    Obj* a = get(auth, K_AUTH);
    return a ? a->child[0] : NULL;
}

EXPORT int NowAuth_Init(void* auth)
{
    Obj* a = get(auth, K_AUTH);
    if (!a)
        return -1;
    a->num[1] = 1;
    return 1;
}

EXPORT int NowAuth_IsSupported(void* auth, int type)
{
    return get(auth, K_AUTH) && type >= 0 && type <= 2;
}

EXPORT int NowAuth_RegisterCallback(void* auth, const char* name, void* fn, void* param)
{
    return set_callback(get(auth, K_AUTH), name, fn, param);
}

EXPORT void NowAuth_SetPassword(void* auth, const char* password)
{
    Obj* a = get(auth, K_AUTH);
    if (a)
        set_str(a, 1, password);
}

EXPORT void NowAuth_SetType(void* auth, int type)
{
    Obj* a = get(auth, K_AUTH);
    if (a)
        a->num[0] = type;
}

EXPORT void NowAuth_SetUsername(void* auth, const char* username)
{
    Obj* a = get(auth, K_AUTH);
    if (a)
        set_str(a, 0, username);
}

EXPORT const char* NowPfp_GetQuestion(void* pfp)
{
    Obj* p = get(pfp, K_PFP);
    return p ? p->str[3] : NULL;
}

EXPORT int NowPfp_RegisterCallback(void* pfp, const char* name, void* fn, void* param)
{
    return set_callback(get(pfp, K_PFP), name, fn, param);
}

static void pfp_set(void* pfp, int i, const char* value)
{
    Obj* p = get(pfp, K_PFP);
    if (p)
        set_str(p, i, value);
}

EXPORT void NowPfp_SetAnswer(void* pfp, const char* answer) { pfp_set(pfp, 0, answer); }
EXPORT void NowPfp_SetFriendlyName(void* pfp, const char* name) { pfp_set(pfp, 1, name); }
EXPORT void NowPfp_SetFriendlyText(void* pfp, const char* text) { pfp_set(pfp, 2, text); }

/* ---- access control ---- */
/* num 0: mask of enabled ids. Enabling needs the peer's consent, so a request fails. */

#define ACCESS_REASON_NO_PEER 1

EXPORT int NowAccess_RegisterCallback(void* access, const char* name, void* fn, void* param)
{
    return set_callback(get(access, K_ACCESS), name, fn, param);
}

EXPORT int NowAccess_SendRequest(void* access, uint16_t id, int flags)
{
    Obj* a = get(access, K_ACCESS);
    Callback* cb = callback(a, "OnAccessControlFailure");
    if (!a)
        return -1;
    if (cb)
        ((int (*)(void*, void*, uint16_t, uint16_t))cb->fn)(cb->param, a, id, ACCESS_REASON_NO_PEER);
    return 0;
}

EXPORT int NowAccess_IsEnabled(void* access, uint16_t id)
{
    Obj* a = get(access, K_ACCESS);
    return a && id < 32 && (a->num[0] >> id & 1);
}

EXPORT int NowAccess_CanEnable(void* access, uint16_t id)
{
    Obj* a = get(access, K_ACCESS);
    return a && a->owner->num[0] == STATE_CONNECTED;
}

EXPORT const char* NowAccess_GetReasonText(int id, int reason)
{
    switch (reason)
    {
        case 0: return "Access granted";
        case ACCESS_REASON_NO_PEER: return "Not connected to a remote host";
        case 2: return "Access denied by the remote user";
        default: return "Access request failed";
    }
}

/* ---- input ---- */
/* num 0: input enabled (cleared in view-only mode) */

EXPORT void NowInput_Free(void* input)
{
    Obj* i = get(input, K_INPUT);
    if (i)
        memset(i->cb, 0, sizeof i->cb);
}

EXPORT int NowInput_IsEnabled(void* input)
{
    Obj* i = get(input, K_INPUT);
    return i && i->num[0];
}

EXPORT int NowInput_RegisterCallback(void* input, const char* name, void* fn, void* param)
{
    return set_callback(get(input, K_INPUT), name, fn, param);
}

EXPORT void NowInput_SetViewOnlyMode(void* input)
{
    Obj* i = get(input, K_INPUT);
    if (i)
        i->num[0] = !i->num[0];
}

/* Android key codes to Windows virtual-key codes. */
EXPORT uint32_t NowInput_GetVirtualKeyCodeFromKeyCode(uint32_t keycode, uint32_t flags)
{
    static const uint16_t map[][2] = {
        { 19, 0x26 }, { 20, 0x28 }, { 21, 0x25 }, { 22, 0x27 }, { 57, 0xA4 }, { 58, 0xA5 }, { 59, 0xA0 },
        { 60, 0xA1 }, { 61, 0x09 }, { 62, 0x20 }, { 66, 0x0D }, { 67, 0x08 }, { 92, 0x21 }, { 93, 0x22 },
        { 111, 0x1B }, { 112, 0x2E }, { 113, 0xA2 }, { 114, 0xA3 }, { 115, 0x14 }, { 116, 0x91 }, { 117, 0x5B },
        { 118, 0x5C }, { 122, 0x24 }, { 123, 0x23 }, { 124, 0x2D }, { 143, 0x90 }, { 0, 0 } };
    if (keycode >= 7 && keycode <= 16)
        return 0x30 + keycode - 7;
    if (keycode >= 29 && keycode <= 54)
        return 0x41 + keycode - 29;
    if (keycode >= 131 && keycode <= 142)
        return 0x70 + keycode - 131;
    if (keycode >= 144 && keycode <= 153)
        return 0x60 + keycode - 144;
    for (int i = 0; map[i][0]; i++)
        if (map[i][0] == keycode)
            return map[i][1];
    return 0;
}

/* ---- codec and surfaces ---- */
/* codec num 0/1: size. The surface list comes from a peer, so it stays empty. */

EXPORT int NowCodec_Decode(void* codec, void* dst, int step, int x, int y, int w, int h, void* src, uint32_t size,
    uint16_t codecId)
{
    return -1;
}

EXPORT void NowCodec_SetSize(void* codec, int width, int height)
{
    Obj* c = get(codec, K_CODEC);
    if (c)
    {
        c->num[0] = width;
        c->num[1] = height;
    }
}

EXPORT int NowSurfaceManager_GetSurfaceCount(void* manager)
{
    return 0;
}

EXPORT void* NowSurfaceManager_GetSurface(void* manager, uint16_t index)
{
    return NULL;
}

EXPORT uint16_t NowSurfaceManager_GetSurfaceId(void* manager)
{
    Obj* m = get(manager, K_SURFMGR);
    return m ? (uint16_t)m->num[0] : 0;
}

EXPORT int NowSurfaceManager_SetSurface(void* manager, uint16_t index)
{
    Obj* m = get(manager, K_SURFMGR);
    return m && index < NowSurfaceManager_GetSurfaceCount(m) ? 1 : -1;
}

/* ---- keyboard ---- */
/* A key input is handed on unchanged as the keyboard's output. */

EXPORT void* NowKeyboard_New(void)
{
    return obj_new(K_KEYBOARD, NULL, keyboard_names);
}

EXPORT int NowKeyboard_Input(void* keyboard, int input)
{
    Obj* k = get(keyboard, K_KEYBOARD);
    Callback* cb = callback(k, "OnKeyboardOutput");
    if (!k)
        return -1;
    return cb ? ((int (*)(void*, void*, int))cb->fn)(cb->param, k, input) : 0;
}

EXPORT int NowKeyboard_RegisterCallback(void* keyboard, const char* name, void* fn, void* param)
{
    return set_callback(get(keyboard, K_KEYBOARD), name, fn, param);
}

EXPORT void NowKeyboard_Free(void* keyboard)
{
    obj_free(get(keyboard, K_KEYBOARD));
}

/* ---- channels ---- */
/* num 0: started. File-transfer sessions: num 0 id, 1 suspended; size: file size; str 0: file.
   Exec sessions: str 0 command. */

static int channel_set_callback(void* channel, int kind, const char* name, void* fn)
{
    return set_callback(get(channel, kind), name, fn, NULL);
}

static void channel_stop(Obj* c)
{
    if (!c)
        return;
    c->num[0] = 0;
    for (int i = 0; i < MAX_CHILD; i++)
        obj_free(c->child[i]);
}

EXPORT int NowClipboard_SetCallback(void* channel, const char* name, void* fn)
{
    return channel_set_callback(channel, K_CLIPBOARD, name, fn);
}

EXPORT int NowClipboard_Start(void* channel)
{
    Obj* c = get(channel, K_CLIPBOARD);
    return c ? (c->num[0] = 1) : -1;
}

EXPORT void NowClipboard_Stop(void* channel) { channel_stop(get(channel, K_CLIPBOARD)); }

EXPORT int NowFileTransfer_SetCallback(void* channel, const char* name, void* fn)
{
    return channel_set_callback(channel, K_FILETRANSFER, name, fn);
}

EXPORT int NowFileTransfer_Start(void* channel)
{
    Obj* c = get(channel, K_FILETRANSFER);
    return c ? (c->num[0] = 1) : -1;
}

EXPORT void NowFileTransfer_Stop(void* channel) { channel_stop(get(channel, K_FILETRANSFER)); }

static Obj* transfer_new(Obj* c, const char* filename, int id)
{
    struct stat st;
    Obj* s;
    if (!c || !c->num[0] || !filename || stat(filename, &st) != 0 || !S_ISREG(st.st_mode))
        return NULL;
    s = obj_new(K_FTSESSION, c, NULL);
    set_str(s, 0, filename);
    s->size = st.st_size;
    s->num[0] = id;
    return add_child(c, s) ? s : NULL;
}

EXPORT void* NowFileTransfer_Create(void* channel, void** session, const char* filename)
{
    static int nextId;
    Obj* s = transfer_new(get(channel, K_FILETRANSFER), filename, ++nextId & 0xFFFF);
    *session = s;
    return s;
}

static Obj* transfer(void* channel, void* session)
{
    Obj* s = get(session, K_FTSESSION);
    return s && s->owner == channel ? s : NULL;
}

EXPORT int NowFileTransfer_Cancel(void* channel, void* session)
{
    Obj* s = transfer(channel, session);
    obj_free(s);
    return s ? 1 : -1;
}

EXPORT int NowFileTransfer_Suspend(void* channel, void* session)
{
    Obj* s = transfer(channel, session);
    return s ? (s->num[1] = 1) : -1;
}

EXPORT int NowFileTransfer_Resume(void* channel, void* session)
{
    Obj* s = transfer(channel, session);
    return s ? (s->num[1] = 0, 1) : -1;
}

EXPORT int NowFileTransfer_Retry(void* channel, void** session, const char* filename, int sessionId)
{
    Obj* s = transfer_new(get(channel, K_FILETRANSFER), filename, sessionId);
    *session = s;
    return s ? 1 : -1;
}

EXPORT void* NowFileTransfer_GetSessionById(void* channel, uint16_t id)
{
    Obj* c = get(channel, K_FILETRANSFER);
    for (int i = 0; c && i < MAX_CHILD; i++)
        if (c->child[i] && c->child[i]->num[0] == id)
            return c->child[i];
    return NULL;
}

EXPORT int NowFileTransfer_GetTransferSize(void* session)
{
    Obj* s = get(session, K_FTSESSION);
    return s ? (int)s->size : -1;
}

EXPORT int NowFileTransfer_GetId(void* session)
{
    Obj* s = get(session, K_FTSESSION);
    return s ? s->num[0] : -1;
}

EXPORT int NowExec_SetCallback(void* channel, const char* name, void* fn)
{
    return channel_set_callback(channel, K_EXEC, name, fn);
}

EXPORT void NowExec_Stop(void* channel) { channel_stop(get(channel, K_EXEC)); }

/* A command is kept as a session; with no peer to run it, it is aborted at once. */
static int exec_run(void* channel, void** session, const char* command, void* param)
{
    Obj* c = get(channel, K_EXEC);
    Obj* s;
    Callback* cb;
    *session = NULL;
    if (!c || !command)
        return -1;
    s = obj_new(K_EXECSESSION, c, NULL);
    set_str(s, 0, command);
    if (!add_child(c, s))
        return -1;
    *session = s;
    cb = callback(c, "NowExecAbortCallback");
    if (cb)
        ((int (*)(void*, void*, int, void*))cb->fn)(c, s, -1, param);
    return 1;
}

EXPORT int NowExec_AppleScript(void* c, void** s, const char* content, void* p) { return exec_run(c, s, content, p); }
EXPORT int NowExec_Batch(void* c, void** s, const char* content, void* p) { return exec_run(c, s, content, p); }
EXPORT int NowExec_Cmd(void* c, void** s, const char* command, void* p) { return exec_run(c, s, command, p); }
EXPORT int NowExec_PowerShell(void* c, void** s, const char* content, void* p) { return exec_run(c, s, content, p); }
EXPORT int NowExec_Run(void* c, void** s, const char* command, void* p) { return exec_run(c, s, command, p); }

EXPORT int NowExec_Shell(void* c, void** s, const char* content, const char* shell, void* p)
{
    return exec_run(c, s, content, p);
}

EXPORT int NowExec_StartProcess(void* c, void** s, const char* filename, const char* parameters,
    const char* directory, void* p)
{
    return exec_run(c, s, filename, p);
}

EXPORT int NowExec_Cancel(void* channel, void** session)
{
    Obj* s = get(*session, K_EXECSESSION);
    if (!s || s->owner != channel)
        return -1;
    obj_free(s);
    *session = NULL;
    return 1;
}

/* ---- Den ---- */
/* num 0 editing, 1 enabled, 2 on demand, 3 settings given; str 0 url. Den is a network service: it is not started here. */

static Obj* den;

EXPORT void* NowDen_Get(void)
{
    if (!den)
        den = obj_new(K_DEN, NULL, den_names);
    return den;
}

EXPORT void NowDen_EditEnter(void* d)
{
    Obj* o = get(d, K_DEN);
    if (o)
        o->num[0] = 1;
}

EXPORT int NowDen_EditLeave(void* d)
{
    Obj* o = get(d, K_DEN);
    int was = o && o->num[0];
    if (o)
        o->num[0] = 0;
    return was;
}

static Obj* den_editing(void* d)
{
    Obj* o = get(d, K_DEN);
    return o && o->num[0] ? o : NULL;
}

EXPORT int NowDen_SetUrl(void* d, const char* url)
{
    Obj* o = den_editing(d);
    return o ? (set_str(o, 0, url), 1) : -1;
}

EXPORT int NowDen_SetEnabled(void* d, int enabled)
{
    Obj* o = den_editing(d);
    return o ? (o->num[1] = enabled != 0, 1) : -1;
}

EXPORT int NowDen_SetOnDemand(void* d, int onDemand)
{
    Obj* o = den_editing(d);
    return o ? (o->num[2] = onDemand != 0, 1) : -1;
}

EXPORT void NowDen_SetSettings(void* d, void* settings)
{
    Obj* o = get(d, K_DEN);
    if (o && get(settings, K_SETTINGS))
        o->num[3] = 1;
}

EXPORT int NowDen_RegisterCallback(void* d, const char* name, void* fn, void* param)
{
    return set_callback(get(d, K_DEN), name, fn, param);
}

EXPORT int NowDen_Start(void* d)
{
    Obj* o = get(d, K_DEN);
    if (!o)
        return -1;
    return o->num[1] ? -1 : 0;
}

/* ---- certificate store: host:port exceptions ---- */

static Obj* store;

EXPORT void* NowCert_Get(void)
{
    if (!store)
        store = obj_new(K_CERTSTORE, NULL, NULL);
    return store;
}

static int exception_index(Obj* st, const char* hostname, int port)
{
    char key[300];
    snprintf(key, sizeof key, "%s:%d", hostname ? hostname : "", port);
    for (int i = 0; i < MAX_STR; i++)
        if (st->str[i] && !strcmp(st->str[i], key))
            return i;
    return -1;
}

EXPORT int NowCert_VerifyCert(void* s, void* cert, const char* hostname, int port)
{
    Obj* st = get(s, K_CERTSTORE);
    return st && exception_index(st, hostname, port) >= 0 ? 1 : 0;
}

EXPORT int NowCert_AddException(void* s, void* cert, const char* hostname, int port)
{
    Obj* st = get(s, K_CERTSTORE);
    char key[300];
    if (!st)
        return -1;
    if (exception_index(st, hostname, port) >= 0)
        return 1;
    snprintf(key, sizeof key, "%s:%d", hostname ? hostname : "", port);
    for (int i = 0; i < MAX_STR; i++)
        if (!st->str[i])
            return set_str(st, i, key), 1;
    return -1;
}

EXPORT void NowCert_Release(void)
{
    obj_free(store);
    store = NULL;
}

EXPORT void* NowCert_GetRawData(void* cert, void** data)
{
    *data = NULL;
    return NULL;
}

/* ---- i18n ---- */

static const char* const languages[] = { "en", "fr", "de" };
static const char* const strings[][3] = {
    { "Connect", "Se connecter", "Verbinden" },
    { "Disconnect", "Se d\xc3\xa9" "connecter", "Trennen" },
    { "Cancel", "Annuler", "Abbrechen" },
    { "Password", "Mot de passe", "Passwort" },
    { "File Transfer", "Transfert de fichiers", "Datei\xc3\xbc" "bertragung" },
    { "View Only", "Affichage seul", "Nur anzeigen" },
};
static int language;
static int i18n_ready;
static char* interned[64];

EXPORT void* NowI18n_Get(int init)
{
    if (init)
        i18n_ready = 1;
    return (void*)&language;
}

EXPORT int NowI18n_Init(void* i18n)
{
    if (i18n != &language)
        return -1;
    i18n_ready = 1;
    return 1;
}

EXPORT int NowI18n_SetLanguage(void* i18n, const char* lang)
{
    if (i18n != &language || !lang)
        return -1;
    for (int i = 0; i < 3; i++)
        if (!strncmp(lang, languages[i], 2) && (!lang[2] || lang[2] == '-' || lang[2] == '_'))
            return language = i, 1;
    return 0;
}

/* The text of a string in the current language; an unknown string is its own text. */
EXPORT const char* NowT(const char* value)
{
    int i;
    if (!value)
        return NULL;
    for (i = 0; i < (int)(sizeof strings / sizeof strings[0]); i++)
        if (!strcmp(strings[i][0], value))
            return strings[i][i18n_ready ? language : 0];
    for (i = 0; i < 64 && interned[i]; i++)
        if (!strcmp(interned[i], value))
            return interned[i];
    return i < 64 ? (interned[i] = strdup(value)) : "";
}

EXPORT void NowApp_Release(void)
{
    obj_free(den);
    den = NULL;
    NowCert_Release();
    language = 0;
    i18n_ready = 0;
}
