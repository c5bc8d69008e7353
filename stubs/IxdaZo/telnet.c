/* Stands in for the native IxdaZo protocol library: the telnet terminal client. Its worker connects, negotiates
 * the options (echo, suppress-go-ahead, window size, terminal type), answers the login and password prompts with
 * the user and password it is given, and moves the bytes between the socket and the terminal. */
#include <ctype.h>
#include <poll.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>
#include "ixdazo.h"

enum { IAC = 255, DONT = 254, DO = 253, WONT = 252, WILL = 251, SB = 250, SE = 240 };
enum { O_ECHO = 1, O_SGA = 3, O_TTYPE = 24, O_NAWS = 31 };
enum { S_TELNET_PASSWORD_PROMPT = 37, S_TELNET_USER_PROMPT = 38, V_TERMINAL_LINE_COUNT_MAX = 19 };

typedef struct
{
    ixz_shell s;
    int state, sbLen, nawsOn;
    unsigned char cmd, sb[64];
    char recent[256];         /* the last received text, to find the login prompts in */
    char *user, *userPrompt, *passwordPrompt;
    int userSent, passwordSent;
} ixz_telnet;

static int send_all(int sock, const unsigned char *data, size_t len)
{
    while (len > 0)
    {
        ssize_t w = send(sock, data, len, MSG_NOSIGNAL);
        if (w <= 0)
            return -1;
        data += w, len -= (size_t)w;
    }
    return 0;
}

static void send_option(ixz_telnet *t, unsigned char verb, unsigned char option)
{
    unsigned char b[3] = { IAC, verb, option };
    send_all(t->s.c.sock, b, 3);
}

static void send_naws(ixz_telnet *t, int cols, int rows)
{
    unsigned char b[9] = { IAC, SB, O_NAWS, (unsigned char)(cols >> 8), (unsigned char)cols,
                           (unsigned char)(rows >> 8), (unsigned char)rows, IAC, SE };
    send_all(t->s.c.sock, b, 9);
}

static void on_option(ixz_telnet *t, unsigned char verb, unsigned char option)
{
    if (verb == DO)
    {
        if (option == O_NAWS)
        {
            send_option(t, WILL, O_NAWS);
            t->nawsOn = 1;
            pthread_mutex_lock(&t->s.term->mutex);
            int cols = t->s.term->cols, rows = t->s.term->rows;
            pthread_mutex_unlock(&t->s.term->mutex);
            send_naws(t, cols, rows);
        }
        else
            send_option(t, option == O_TTYPE || option == O_SGA ? WILL : WONT, option);
    }
    else if (verb == WILL)
        send_option(t, option == O_ECHO || option == O_SGA ? DO : DONT, option);
}

static void on_subnegotiation(ixz_telnet *t)
{
    if (t->sbLen >= 2 && t->sb[0] == O_TTYPE && t->sb[1] == 1)
    {
        static const unsigned char reply[] = { IAC, SB, O_TTYPE, 0, 'X', 'T', 'E', 'R', 'M', IAC, SE };
        send_all(t->s.c.sock, reply, sizeof reply);
    }
}

static int ends_with_prompt(const char *recent, const char *prompt)
{
    size_t n = strlen(recent), m = strlen(prompt);
    while (n > 0 && isspace((unsigned char)recent[n - 1]))
        n--;
    return m && n >= m && strncasecmp(recent + n - m, prompt, m) == 0;
}

/* Answers the login prompts once each, with the user and then the password. */
static void check_prompts(ixz_telnet *t)
{
    ixz_conn *c = &t->s.c;
    if (!t->userSent && t->user && *t->user && ends_with_prompt(t->recent, t->userPrompt))
    {
        t->userSent = 1;
        t->recent[0] = 0;
        send_all(c->sock, (unsigned char *)t->user, strlen(t->user));
        send_all(c->sock, (const unsigned char *)"\r\n", 2);
    }
    else if (!t->passwordSent && ends_with_prompt(t->recent, t->passwordPrompt))
    {
        char *password = ixz_need_string(c, S_PASSWORD);
        t->passwordSent = 1;
        t->recent[0] = 0;
        if (password)
        {
            send_all(c->sock, (unsigned char *)password, strlen(password));
            memset(password, 0, strlen(password));
            free(password);
        }
        send_all(c->sock, (const unsigned char *)"\r\n", 2);
    }
}

/* Takes the telnet commands out of received bytes, in place; returns the length of the data left. */
static size_t parse(ixz_telnet *t, unsigned char *buf, size_t n)
{
    size_t o = 0;
    for (size_t i = 0; i < n; i++)
    {
        unsigned char b = buf[i];
        switch (t->state)
        {
        case 0:
            if (b == IAC)
                t->state = 1;
            else
                buf[o++] = b;
            break;
        case 1:
            if (b == IAC)
                buf[o++] = b, t->state = 0;
            else if (b >= WILL && b <= DONT)
                t->cmd = b, t->state = 2;
            else if (b == SB)
                t->sbLen = 0, t->state = 3;
            else
                t->state = 0;
            break;
        case 2:
            on_option(t, t->cmd, b);
            t->state = 0;
            break;
        case 3:
            if (b == IAC)
                t->state = 4;
            else if (t->sbLen < (int)sizeof t->sb)
                t->sb[t->sbLen++] = b;
            break;
        case 4:
            if (b == SE)
            {
                on_subnegotiation(t);
                t->state = 0;
            }
            else
            {
                if (t->sbLen < (int)sizeof t->sb)
                    t->sb[t->sbLen++] = b;
                t->state = 3;
            }
            break;
        }
    }
    return o;
}

/* Sends typed bytes: IAC doubled, a carriage return alone followed by NUL. */
static int send_typed(ixz_telnet *t, const char *data, size_t len)
{
    unsigned char *out = malloc(len * 2 + 1);
    size_t o = 0;
    for (size_t i = 0; i < len; i++)
    {
        unsigned char b = (unsigned char)data[i];
        out[o++] = b;
        if (b == IAC)
            out[o++] = IAC;
        else if (b == '\r' && (i + 1 >= len || data[i + 1] != '\n'))
            out[o++] = 0;
    }
    int r = send_all(t->s.c.sock, out, o);
    free(out);
    return r;
}

static void *telnet_worker(void *arg)
{
    ixz_telnet *t = arg;
    ixz_conn *c = &t->s.c;
    char *host = ixz_need_string(c, S_HOST);
    int port = (int)ixz_need_value(c, V_PORT), code = C_SUCCESS, resized, rows, cols;
    int64_t max = ixz_need_value(c, V_TERMINAL_LINE_COUNT_MAX);
    size_t len;
    t->user = ixz_need_string(c, S_USER);
    t->userPrompt = ixz_need_string(c, S_TELNET_USER_PROMPT);
    t->passwordPrompt = ixz_need_string(c, S_TELNET_PASSWORD_PROMPT);
    if (!t->userPrompt || !*t->userPrompt)
        free(t->userPrompt), t->userPrompt = strdup("login:");
    if (!t->passwordPrompt || !*t->passwordPrompt)
        free(t->passwordPrompt), t->passwordPrompt = strdup("password:");
    if (max > 0)
    {
        pthread_mutex_lock(&t->s.term->mutex);
        t->s.term->sbMax = (int)max;
        pthread_mutex_unlock(&t->s.term->mutex);
    }
    if (!host || !*host)
        code = C_HOST_NOT_FOUND;
    else if ((c->sock = tcp_connect(host, port > 0 ? port : 23, &code)) >= 0)
    {
        ixz_log(c, "Connected to %s:%d", host, port > 0 ? port : 23);
        ixz_call(c, CB_CONNECTED, 0);
        free(ixz_term_take(t->s.term, &len, &resized, &rows, &cols));
        while (!c->stop)
        {
            struct pollfd fds[2] = { { c->sock, POLLIN, 0 }, { t->s.term->wake[0], POLLIN, 0 } };
            poll(fds, 2, 200);
            if (fds[0].revents)
            {
                unsigned char buf[8192];
                ssize_t r = recv(c->sock, buf, sizeof buf, 0);
                if (r <= 0)
                    break;
                size_t n = parse(t, buf, (size_t)r);
                if (n)
                {
                    size_t have = strlen(t->recent), keep = sizeof t->recent - 1;
                    size_t take = n < keep ? n : keep;
                    if (have + take > keep)
                    {
                        memmove(t->recent, t->recent + (have + take - keep), keep - take);
                        have = keep - take;
                    }
                    for (size_t i = 0; i < take; i++)
                        t->recent[have + i] = buf[n - take + i] ? (char)buf[n - take + i] : ' ';
                    t->recent[have + take] = 0;
                    ixz_term_input(t->s.term, (char *)buf, n);
                    check_prompts(t);
                    ixz_call(c, CB_NEW_DATA, 0);
                }
            }
            char *out = ixz_term_take(t->s.term, &len, &resized, &rows, &cols);
            if (resized && t->nawsOn)
                send_naws(t, cols, rows);
            if (out && send_typed(t, out, len) != 0)
                code = C_CONNECTION_REFUSED;
            free(out);
            if (code != C_SUCCESS)
                break;
        }
        close(c->sock);
        c->sock = -1;
    }
    else
        ixz_log(c, "Connection failed (%d)", code);
    free(host);
    ixz_call(c, CB_RESULT, code);
    ixz_call(c, CB_DISCONNECTED, 0);
    ixz_end_callbacks(c);
    return NULL;
}

/* ---- exports ---- */

EXPORT void *TelnetNew(uint16_t h, ixz_callback_t cb, uint8_t isLogToTerminal)
{
    ixz_telnet *t = calloc(1, sizeof *t);
    ixz_conn *c = ixz_conn_new(2, h, cb, telnet_worker);
    if (!t || !c || !(t->s.term = ixz_term_new(1000)))
    {
        free(t);
        free(c);
        return NULL;
    }
    t->s.c = *c;
    free(c);
    pthread_mutex_init(&t->s.c.mutex, NULL);
    pthread_cond_init(&t->s.c.cond, NULL);
    pthread_mutex_init(&t->s.c.cbMutex, NULL);
    pthread_cond_init(&t->s.c.cbCond, NULL);
    return t;
}

EXPORT int16_t TelnetConnect(void *p)
{
    ixz_telnet *t = p;
    if (!t)
        return C_FAIL;
    if (t->s.c.started)
        return -27;
    return (int16_t)ixz_start(&t->s.c, telnet_worker);
}

EXPORT void *TelnetGetTerminal(void *p)
{
    return p ? ((ixz_telnet *)p)->s.term : NULL;
}

EXPORT void *TelnetDisconnect(void *p)
{
    ixz_telnet *t = p;
    if (t)
    {
        ixz_disconnect(&t->s.c);
        ixz_term_wake(t->s.term);
    }
    return NULL;
}

EXPORT void TelnetRelease(void *p)
{
    ixz_telnet *t = p;
    if (!t)
        return;
    ixz_term *term = t->s.term;
    char *user = t->user, *userPrompt = t->userPrompt, *passwordPrompt = t->passwordPrompt;
    ixz_term_wake(term);
    ixz_release(&t->s.c);
    ixz_term_free(term);
    free(user);
    free(userPrompt);
    free(passwordPrompt);
}
