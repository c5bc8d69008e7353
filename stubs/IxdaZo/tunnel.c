/* Stands in for the native IxdaZo protocol library: the proxy tunnel. Its worker opens an SSH session to the proxy
 * server, listens on a local port and forwards each connection made to it through a direct-tcpip channel to the
 * target host and port. */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <poll.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>
#include "ixdazo.h"

enum { S_PROXY_HOST = 5, S_PROXY_USER = 6, S_PROXY_PASSWORD = 7, S_LOCAL_HOST = 11 };
enum { V_PROXY_PORT = 2, V_PROXY_TYPE = 3, V_LOCAL_PORT = 15 };
enum { PROXY_TYPE_SSH = 5, MAX_LINKS = 32 };

typedef struct
{
    int sock;
    LIBSSH2_CHANNEL *ch;
} ixz_link;

typedef struct
{
    ixz_conn c;
    int listener;
    uint16_t localPort;
    ixz_link links[MAX_LINKS];
    int linkCount;
} ixz_tunnel;

static pthread_once_t init_once = PTHREAD_ONCE_INIT;
static void init_lib(void) { libssh2_init(0); }

static int open_proxy(ixz_tunnel *t)
{
    ixz_conn *c = &t->c;
    char *host = ixz_need_string(c, S_PROXY_HOST), *user = ixz_need_string(c, S_PROXY_USER);
    int port = (int)ixz_need_value(c, V_PROXY_PORT), code = C_SUCCESS;
    if (ixz_need_value(c, V_PROXY_TYPE) != PROXY_TYPE_SSH)
        code = C_NOT_IMPLEMENTED;
    else if (!host || !*host)
        code = C_HOST_NOT_FOUND;
    else if ((c->sock = tcp_connect(host, port > 0 ? port : 22, &code)) >= 0)
    {
        c->ssh = libssh2_session_init();
        libssh2_session_set_blocking(c->ssh, 1);
        if (libssh2_session_handshake(c->ssh, c->sock) != 0)
            code = C_SSH_FAIL_CONNECTION;
        else if ((code = check_host_key(c, host, port > 0 ? port : 22)) == C_SUCCESS)
        {
            char *keyPath = ixz_need_string(c, S_SSH_KEY_PATH), *secret;
            int rc;
            if (keyPath && *keyPath)
            {
                secret = ixz_need_string(c, S_SSH_KEY_PASSWORD);
                rc = libssh2_userauth_publickey_fromfile(c->ssh, user ? user : "", NULL, keyPath, secret ? secret : "");
            }
            else
            {
                secret = ixz_need_string(c, S_PROXY_PASSWORD);
                rc = libssh2_userauth_password(c->ssh, user ? user : "", secret ? secret : "");
            }
            if (secret)
            {
                memset(secret, 0, strlen(secret));
                free(secret);
            }
            free(keyPath);
            code = rc == 0 ? C_SUCCESS : C_PERMISSION_DENIED;
        }
    }
    free(host);
    free(user);
    return code;
}

static int open_listener(ixz_tunnel *t)
{
    char *local = ixz_need_string(&t->c, S_LOCAL_HOST);
    struct sockaddr_in a = { 0 };
    socklen_t n = sizeof a;
    int one = 1;
    a.sin_family = AF_INET;
    a.sin_port = htons((uint16_t)ixz_need_value(&t->c, V_LOCAL_PORT));
    if (!local || !*local || inet_pton(AF_INET, local, &a.sin_addr) != 1)
        a.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    free(local);
    t->listener = socket(AF_INET, SOCK_STREAM, 0);
    setsockopt(t->listener, SOL_SOCKET, SO_REUSEADDR, &one, sizeof one);
    if (t->listener < 0 || bind(t->listener, (struct sockaddr *)&a, sizeof a) != 0 || listen(t->listener, 8) != 0 ||
        getsockname(t->listener, (struct sockaddr *)&a, &n) != 0)
        return C_PERMISSION_DENIED;
    t->localPort = ntohs(a.sin_port);
    return C_SUCCESS;
}

static void link_close(ixz_tunnel *t, int i)
{
    libssh2_channel_free(t->links[i].ch);
    close(t->links[i].sock);
    t->links[i] = t->links[--t->linkCount];
}

/* Opens the channel for a new local connection to the target; the session is in non-blocking mode. */
static void link_open(ixz_tunnel *t, const char *host, int port)
{
    ixz_conn *c = &t->c;
    int sock = accept(t->listener, NULL, NULL);
    LIBSSH2_CHANNEL *ch;
    if (sock < 0)
        return;
    while (!(ch = libssh2_channel_direct_tcpip_ex(c->ssh, host, port, "127.0.0.1", t->localPort)) &&
           libssh2_session_last_errno(c->ssh) == LIBSSH2_ERROR_EAGAIN && !c->stop)
    {
        struct pollfd f = { c->sock, POLLIN, 0 };
        poll(&f, 1, 100);
    }
    if (!ch || t->linkCount == MAX_LINKS)
    {
        ixz_log(c, "Tunnel to %s:%d refused", host, port);
        if (ch)
            libssh2_channel_free(ch);
        close(sock);
        return;
    }
    t->links[t->linkCount].sock = sock;
    t->links[t->linkCount++].ch = ch;
}

/* Moves what is ready both ways; returns 0 once the link is closed. */
static int link_pump(ixz_tunnel *t, ixz_link *l, int sockReady)
{
    char buf[16384];
    ssize_t r;
    while ((r = libssh2_channel_read(l->ch, buf, sizeof buf)) > 0)
        for (ssize_t o = 0; o < r;)
        {
            ssize_t w = send(l->sock, buf + o, (size_t)(r - o), MSG_NOSIGNAL);
            if (w <= 0)
                return 0;
            o += w;
        }
    if ((r < 0 && r != LIBSSH2_ERROR_EAGAIN) || libssh2_channel_eof(l->ch))
        return 0;
    if (!sockReady)
        return 1;
    r = recv(l->sock, buf, sizeof buf, 0);
    if (r <= 0)
        return 0;
    for (ssize_t o = 0; o < r && !t->c.stop;)
    {
        ssize_t w = libssh2_channel_write(l->ch, buf + o, (size_t)(r - o));
        if (w == LIBSSH2_ERROR_EAGAIN)
        {
            struct pollfd f = { t->c.sock, POLLIN | POLLOUT, 0 };
            poll(&f, 1, 100);
        }
        else if (w < 0)
            return 0;
        else
            o += w;
    }
    return 1;
}

static void *tunnel_worker(void *arg)
{
    ixz_tunnel *t = arg;
    ixz_conn *c = &t->c;
    char *host = ixz_need_string(c, S_HOST);
    int port = (int)ixz_need_value(c, V_PORT);
    int code = open_proxy(t);
    if (code == C_SUCCESS)
        code = open_listener(t);
    if (code == C_SUCCESS)
    {
        ixz_log(c, "Tunnel from port %d to %s:%d", t->localPort, host ? host : "", port);
        ixz_call(c, CB_RESULT, C_SUCCESS);
        libssh2_session_set_blocking(c->ssh, 0);
        while (!c->stop)
        {
            struct pollfd fds[MAX_LINKS + 2];
            fds[0] = (struct pollfd){ t->listener, POLLIN, 0 };
            fds[1] = (struct pollfd){ c->sock, POLLIN, 0 };
            for (int i = 0; i < t->linkCount; i++)
                fds[i + 2] = (struct pollfd){ t->links[i].sock, POLLIN, 0 };
            poll(fds, (nfds_t)t->linkCount + 2, 200);
            for (int i = t->linkCount - 1; i >= 0; i--)
                if (!link_pump(t, &t->links[i], fds[i + 2].revents != 0))
                    link_close(t, i);
            if (fds[0].revents)
                link_open(t, host ? host : "127.0.0.1", port);
        }
        while (t->linkCount)
            link_close(t, t->linkCount - 1);
        libssh2_session_set_blocking(c->ssh, 1);
    }
    else
        ixz_log(c, "Tunnel failed (%d)", code);
    if (t->listener >= 0)
        close(t->listener);
    t->listener = -1;
    free(host);
    close_session(c);
    ixz_call(c, CB_RESULT, code);
    ixz_call(c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(c);
    return NULL;
}

/* ---- exports ---- */

EXPORT void *ProxyTunnelNew(uint16_t h, ixz_callback_t cb)
{
    pthread_once(&init_once, init_lib);
    ixz_tunnel *t = calloc(1, sizeof *t);
    ixz_conn *c = ixz_conn_new(2, h, cb, tunnel_worker);
    if (!t || !c)
    {
        free(t);
        free(c);
        return NULL;
    }
    t->c = *c;
    free(c);
    pthread_mutex_init(&t->c.mutex, NULL);
    pthread_cond_init(&t->c.cond, NULL);
    pthread_mutex_init(&t->c.cbMutex, NULL);
    pthread_cond_init(&t->c.cbCond, NULL);
    t->listener = -1;
    return t;
}

EXPORT int16_t ProxyTunnelConnect(void *p)
{
    ixz_tunnel *t = p;
    if (!t)
        return C_FAIL;
    if (t->c.started)
        return -27;
    return (int16_t)ixz_start(&t->c, tunnel_worker);
}

EXPORT void ProxyTunnelDisconnect(void *p)
{
    if (p)
        ixz_disconnect(p);
}

EXPORT uint16_t ProxyTunnelGetLocalPort(void *p)
{
    return p ? ((ixz_tunnel *)p)->localPort : 0;
}

EXPORT void ProxyTunnelRelease(void *p)
{
    ixz_release(p);
}

EXPORT void ProxyTunnelSetTransferBufferSize(void *p, int32_t n)
{
    if (p && n > 0)
        ((ixz_tunnel *)p)->c.bufferSize = n;
}
