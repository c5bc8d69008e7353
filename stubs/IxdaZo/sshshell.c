/* Stands in for the native IxdaZo protocol library: the SSH terminal client. Its worker opens the session as the
 * SFTP client does, asks for a pty of the terminal's size and a shell, then moves the bytes between the channel
 * and the terminal; callbacks go through the connection's callback thread. */
#include <errno.h>
#include <poll.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "ixdazo.h"

enum { V_TERMINAL_LINE_COUNT_MAX = 19 };

static pthread_once_t init_once = PTHREAD_ONCE_INIT;
static void init_lib(void) { libssh2_init(0); }

/* Waits until the session's socket is ready for what libssh2 waits on, or the terminal has bytes to send. */
static void wait_socket(ixz_conn *c, ixz_term *t, int timeout)
{
    int dir = libssh2_session_block_directions(c->ssh);
    struct pollfd fds[2] = { { c->sock, 0, 0 }, { t ? t->wake[0] : -1, POLLIN, 0 } };
    fds[0].events = (short)((dir & LIBSSH2_SESSION_BLOCK_OUTBOUND ? POLLOUT : 0) | POLLIN);
    poll(fds, t ? 2 : 1, timeout);
}

static int channel_write_all(ixz_conn *c, LIBSSH2_CHANNEL *ch, const char *data, size_t len)
{
    while (len > 0 && !c->stop)
    {
        ssize_t w = libssh2_channel_write(ch, data, len);
        if (w == LIBSSH2_ERROR_EAGAIN)
            wait_socket(c, NULL, 100);
        else if (w < 0)
            return -1;
        else
            data += w, len -= (size_t)w;
    }
    return 0;
}

static void *shell_worker(void *arg)
{
    ixz_shell *s = arg;
    ixz_conn *c = &s->c;
    LIBSSH2_CHANNEL *ch = NULL;
    int code = open_session(c), resized, rows, cols, rc;
    size_t len;
    int64_t max = ixz_need_value(c, V_TERMINAL_LINE_COUNT_MAX);
    char *out = ixz_term_take(s->term, &len, &resized, &rows, &cols);
    free(out);
    if (max > 0)
    {
        pthread_mutex_lock(&s->term->mutex);
        s->term->sbMax = (int)max;
        pthread_mutex_unlock(&s->term->mutex);
    }
    if (code == C_SUCCESS)
    {
        if (!(ch = libssh2_channel_open_session(c->ssh)) ||
            libssh2_channel_request_pty_ex(ch, "xterm", 5, NULL, 0, cols, rows, 0, 0) != 0 ||
            libssh2_channel_shell(ch) != 0)
            code = C_SSH_FAIL_CONNECTION;
    }
    if (code == C_SUCCESS)
    {
        ixz_call(c, CB_CONNECTED, 0);
        libssh2_session_set_blocking(c->ssh, 0);
        while (!c->stop)
        {
            char buf[16384];
            ssize_t r;
            int got = 0;
            while ((r = libssh2_channel_read(ch, buf, sizeof buf)) > 0)
            {
                ixz_term_input(s->term, buf, (size_t)r);
                got = 1;
            }
            if (r < 0 && r != LIBSSH2_ERROR_EAGAIN)
            {
                code = C_SSH_LOST_CONNECTION;
                break;
            }
            if (got)
                ixz_call(c, CB_NEW_DATA, 0);
            if (libssh2_channel_eof(ch))
                break;
            out = ixz_term_take(s->term, &len, &resized, &rows, &cols);
            if (resized)
                while ((rc = libssh2_channel_request_pty_size(ch, cols, rows)) == LIBSSH2_ERROR_EAGAIN && !c->stop)
                    wait_socket(c, NULL, 100);
            if (out && channel_write_all(c, ch, out, len) != 0)
                code = C_SSH_LOST_CONNECTION;
            free(out);
            if (code != C_SUCCESS)
                break;
            if (!got && !len && !resized)
                wait_socket(c, s->term, 200);
        }
        libssh2_session_set_blocking(c->ssh, 1);
    }
    else
        ixz_log(c, "Connection failed (%d)", code);
    if (ch)
    {
        libssh2_channel_close(ch);
        libssh2_channel_free(ch);
    }
    close_session(c);
    ixz_call(c, CB_RESULT, code);
    ixz_call(c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(c);
    return NULL;
}

/* ---- exports ---- */

EXPORT void *SshClientNew(uint16_t h, ixz_callback_t cb, uint8_t isLogToTerminal)
{
    pthread_once(&init_once, init_lib);
    ixz_shell *s = calloc(1, sizeof *s);
    ixz_conn *c = ixz_conn_new(2, h, cb, shell_worker);
    if (!s || !c || !(s->term = ixz_term_new(1000)))
    {
        free(s);
        free(c);
        return NULL;
    }
    s->c = *c;
    free(c);
    pthread_mutex_init(&s->c.mutex, NULL);
    pthread_cond_init(&s->c.cond, NULL);
    pthread_mutex_init(&s->c.cbMutex, NULL);
    pthread_cond_init(&s->c.cbCond, NULL);
    return s;
}

EXPORT int16_t SshClientConnect(void *p)
{
    ixz_shell *s = p;
    if (!s)
        return C_FAIL;
    if (s->c.started)
        return -27;
    return (int16_t)ixz_start(&s->c, shell_worker);
}

EXPORT void *SshClientGetTerminal(void *p)
{
    return p ? ((ixz_shell *)p)->term : NULL;
}

EXPORT void *SshClientDisconnect(void *p)
{
    ixz_shell *s = p;
    if (s)
    {
        ixz_disconnect(&s->c);
        ixz_term_wake(s->term);
    }
    return NULL;
}

EXPORT void SshClientRelease(void *p)
{
    ixz_shell *s = p;
    if (!s)
        return;
    ixz_term *t = s->term;
    ixz_term_wake(t);
    ixz_release(&s->c);
    ixz_term_free(t);
}
