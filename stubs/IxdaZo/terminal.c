/* Stands in for the native IxdaZo protocol library: the terminal of the SSH and telnet clients. libvterm does the
 * VT100/xterm emulation; this keeps the scrollback, hands the text out line by line with 3 attribute bytes per
 * char (text colour, back colour, flags), marks the syntax-search words and turns keys into the bytes to send. */
#include <fcntl.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include "ixdazo.h"

enum { A_BOLD = 1, A_UNDERLINE = 2, A_BLINK = 4, A_INVERSE = 8, A_SYNTAX_UNDERLINE = 16, A_TEXT = 32, A_BACK = 64,
       A_SYNTAX = 128 };

enum { K_NORMAL, K_DELETE, K_ESCAPE, K_ENTER, K_UP = 5, K_DOWN, K_RIGHT, K_LEFT, K_BACKSPACE, K_PAGEUP, K_PAGEDOWN,
       K_HOME, K_END, K_TAB, K_F1 = 100 };

/* ---- lines ---- */

static void line_free(ixz_line *l)
{
    free(l->cells);
    free(l->text);
    free(l->attrs);
    memset(l, 0, sizeof *l);
}

static uint8_t color_index(const VTermColor *c, int isFg)
{
    if (isFg ? VTERM_COLOR_IS_DEFAULT_FG(c) : VTERM_COLOR_IS_DEFAULT_BG(c))
        return 0xff;
    if (VTERM_COLOR_IS_INDEXED(c))
        return c->indexed.idx < 16 ? c->indexed.idx : (uint8_t)(c->indexed.idx % 8 + 8);
    /* an RGB colour: the nearest of the 8 base colours, bright when light */
    int r = c->rgb.red > 127, g = c->rgb.green > 127, b = c->rgb.blue > 127;
    return (uint8_t)(r | g << 1 | b << 2 | ((c->rgb.red + c->rgb.green + c->rgb.blue) > 600 ? 8 : 0));
}

/* Copies vterm cells into a line of chars with their attributes; trailing blank cells are dropped. */
static void line_from_cells(ixz_line *l, const VTermScreenCell *cells, int cols)
{
    int n = cols;
    while (n > 0 && (cells[n - 1].chars[0] == 0 || cells[n - 1].chars[0] == ' ') &&
           VTERM_COLOR_IS_DEFAULT_BG(&cells[n - 1].bg) && !cells[n - 1].attrs.reverse)
        n--;
    l->cells = malloc((size_t)(n > 0 ? n : 1) * sizeof *l->cells);
    l->count = 0;
    for (int i = 0; i < n; i++)
    {
        const VTermScreenCell *c = &cells[i];
        if (c->chars[0] == (uint32_t)-1)
            continue; /* right half of a wide char */
        ixz_cell *o = &l->cells[l->count++];
        uint8_t fg = color_index(&c->fg, 1), bg = color_index(&c->bg, 0);
        o->ch = c->chars[0] ? c->chars[0] : ' ';
        o->flags = (c->attrs.bold ? A_BOLD : 0) | (c->attrs.underline ? A_UNDERLINE : 0) |
                   (c->attrs.blink ? A_BLINK : 0) | (c->attrs.reverse ? A_INVERSE : 0) |
                   (fg != 0xff ? A_TEXT : 0) | (bg != 0xff ? A_BACK : 0);
        o->fg = fg == 0xff ? 15 : fg;
        o->bg = bg == 0xff ? 0 : bg;
        if (c->attrs.bold && fg < 8)
            o->fg = fg + 8;
    }
}

static int utf8_put(char *o, uint32_t u)
{
    if (u < 0x80)
        return o[0] = (char)u, 1;
    if (u < 0x800)
        return o[0] = (char)(0xc0 | u >> 6), o[1] = (char)(0x80 | (u & 0x3f)), 2;
    if (u < 0x10000)
        return o[0] = (char)(0xe0 | u >> 12), o[1] = (char)(0x80 | ((u >> 6) & 0x3f)), o[2] = (char)(0x80 | (u & 0x3f)), 3;
    return o[0] = (char)(0xf0 | u >> 18), o[1] = (char)(0x80 | ((u >> 12) & 0x3f)),
           o[2] = (char)(0x80 | ((u >> 6) & 0x3f)), o[3] = (char)(0x80 | (u & 0x3f)), 4;
}

static size_t utf8_decode(const char *s, uint32_t *out, size_t max)
{
    const unsigned char *p = (const unsigned char *)s;
    size_t n = 0;
    while (*p && n < max)
    {
        uint32_t u = *p++;
        int more = u >= 0xf0 ? 3 : u >= 0xe0 ? 2 : u >= 0xc0 ? 1 : 0;
        u &= more == 3 ? 0x07 : more == 2 ? 0x0f : more == 1 ? 0x1f : 0x7f;
        while (more-- > 0 && (*p & 0xc0) == 0x80)
            u = u << 6 | (*p++ & 0x3f);
        out[n++] = u;
    }
    return n;
}

/* ---- syntax search ---- */

static int is_word_char(uint32_t c)
{
    return c == '_' || (c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c >= 0x80;
}

static void syntax_mark(ixz_term *t, ixz_line *l)
{
    for (int w = 0; w < t->wordCount; w++)
    {
        ixz_word *word = &t->words[w];
        if (!word->length)
            continue;
        for (int i = 0; i + word->length <= l->count; i++)
        {
            int k = 0;
            while (k < word->length && (l->cells[i + k].ch == word->text[k] ||
                                        (word->upper && l->cells[i + k].ch == word->upper[k])))
                k++;
            if (k < word->length)
                continue;
            if (word->isComplete && ((i > 0 && is_word_char(l->cells[i - 1].ch)) ||
                                     (i + k < l->count && is_word_char(l->cells[i + k].ch))))
                continue;
            for (k = 0; k < word->length; k++)
            {
                ixz_cell *c = &l->cells[i + k];
                c->fg = (uint8_t)((word->fg & 15) << 4 | (c->fg & 15));
                c->bg = (uint8_t)((word->bg & 15) << 4 | (c->bg & 15));
                c->flags |= A_SYNTAX | (word->underline ? A_SYNTAX_UNDERLINE : 0);
            }
            i += word->length - 1;
        }
    }
}

/* Builds the UTF-8 text and attribute bytes the managed side reads. */
static void line_render(ixz_term *t, ixz_line *l)
{
    syntax_mark(t, l);
    l->text = malloc(l->count * 4 + 1);
    l->attrs = malloc(l->count * 3 + 3);
    l->bytes = 0;
    for (int i = 0; i < l->count; i++)
    {
        l->bytes += utf8_put(l->text + l->bytes, l->cells[i].ch);
        l->attrs[i * 3] = l->cells[i].fg;
        l->attrs[i * 3 + 1] = l->cells[i].bg;
        l->attrs[i * 3 + 2] = l->cells[i].flags;
    }
    l->text[l->bytes] = 0;
    memset(l->attrs + l->count * 3, 0, 3);
}

/* ---- libvterm callbacks (under the terminal mutex) ---- */

static int on_pushline(int cols, const VTermScreenCell *cells, void *user)
{
    ixz_term *t = user;
    if (t->sbCount == t->sbCap)
    {
        t->sbCap = t->sbCap ? t->sbCap * 2 : 64;
        t->sb = realloc(t->sb, t->sbCap * sizeof *t->sb);
    }
    memset(&t->sb[t->sbCount], 0, sizeof *t->sb);
    line_from_cells(&t->sb[t->sbCount++], cells, cols);
    if (t->sbCount > t->sbMax)
    {
        line_free(&t->sb[0]);
        memmove(t->sb, t->sb + 1, (t->sbCount - 1) * sizeof *t->sb);
        t->sbCount--;
    }
    return 1;
}

static int on_movecursor(VTermPos pos, VTermPos old, int visible, void *user)
{
    ixz_term *t = user;
    t->cursorRow = pos.row;
    t->cursorCol = pos.col;
    return 1;
}

static int on_termprop(VTermProp prop, VTermValue *val, void *user)
{
    ixz_term *t = user;
    if (prop == VTERM_PROP_CURSORVISIBLE)
        t->cursorVisible = val->boolean;
    return 1;
}

static void on_output(const char *s, size_t len, void *user)
{
    ixz_term_queue(user, s, len);
}

static const VTermScreenCallbacks screen_callbacks = { .movecursor = on_movecursor, .settermprop = on_termprop,
                                                       .sb_pushline = on_pushline };

/* ---- the terminal object ---- */

ixz_term *ixz_term_new(int sbMax)
{
    ixz_term *t = calloc(1, sizeof *t);
    if (!t)
        return NULL;
    pthread_mutex_init(&t->mutex, NULL);
    pthread_mutex_init(&t->outMutex, NULL);
    if (pipe(t->wake) != 0)
    {
        free(t);
        return NULL;
    }
    fcntl(t->wake[0], F_SETFL, O_NONBLOCK);
    fcntl(t->wake[1], F_SETFL, O_NONBLOCK);
    t->rows = 24;
    t->cols = 80;
    t->sbMax = sbMax > 0 ? sbMax : 1000;
    t->cursorVisible = 1;
    t->vt = vterm_new(t->rows, t->cols);
    vterm_set_utf8(t->vt, 1);
    vterm_output_set_callback(t->vt, on_output, t);
    t->screen = vterm_obtain_screen(t->vt);
    vterm_screen_set_callbacks(t->screen, &screen_callbacks, t);
    vterm_screen_reset(t->screen, 1);
    return t;
}

void ixz_term_free(ixz_term *t)
{
    if (!t)
        return;
    vterm_free(t->vt);
    for (int i = 0; i < t->sbCount; i++)
        line_free(&t->sb[i]);
    for (int i = 0; i < t->snapCount; i++)
        line_free(&t->snap[i]);
    for (int i = 0; i < t->wordCount; i++)
    {
        free(t->words[i].text);
        free(t->words[i].upper);
    }
    free(t->words);
    free(t->sb);
    free(t->snap);
    close(t->wake[0]);
    close(t->wake[1]);
    pthread_mutex_destroy(&t->mutex);
    free(t);
}

/* Feeds received bytes to the emulation. */
void ixz_term_input(ixz_term *t, const char *data, size_t len)
{
    pthread_mutex_lock(&t->mutex);
    vterm_input_write(t->vt, data, len);
    pthread_mutex_unlock(&t->mutex);
}

/* Queues bytes to send to the server; the connection's thread takes them with ixz_term_take. */
void ixz_term_queue(ixz_term *t, const char *data, size_t len)
{
    pthread_mutex_lock(&t->outMutex);
    if (t->outLen + len > t->outCap)
    {
        t->outCap = (t->outLen + len) * 2 + 64;
        t->outBuf = realloc(t->outBuf, t->outCap);
    }
    memcpy(t->outBuf + t->outLen, data, len);
    t->outLen += len;
    pthread_mutex_unlock(&t->outMutex);
    if (write(t->wake[1], "", 1) < 0)
        return;
}

/* Takes the queued bytes (the caller frees them) and whether the size changed since the last call. */
char *ixz_term_take(ixz_term *t, size_t *len, int *resized, int *rows, int *cols)
{
    char drain[64], *r;
    while (read(t->wake[0], drain, sizeof drain) == sizeof drain)
        ;
    pthread_mutex_lock(&t->outMutex);
    r = t->outBuf;
    *len = t->outLen;
    t->outBuf = NULL;
    t->outLen = t->outCap = 0;
    pthread_mutex_unlock(&t->outMutex);
    pthread_mutex_lock(&t->mutex);
    *resized = t->resized;
    *rows = t->rows;
    *cols = t->cols;
    t->resized = 0;
    pthread_mutex_unlock(&t->mutex);
    return r;
}

void ixz_term_wake(ixz_term *t)
{
    if (write(t->wake[1], "", 1) < 0)
        return;
}

/* ---- Terminal exports ---- */

EXPORT void TerminalLockText(void *p, uint8_t isAll, int32_t *headDeleteCount, int32_t *charIndex)
{
    ixz_term *t = p;
    *headDeleteCount = 0;
    *charIndex = 0;
    if (!t)
        return;
    pthread_mutex_lock(&t->mutex);
    /* the text now: scrollback then the screen rows down to the last used one or the cursor */
    int last = t->cursorRow;
    VTermScreenCell *cells = malloc(t->cols * sizeof *cells);
    ixz_line *screen = calloc(t->rows, sizeof *screen);
    for (int r = 0; r < t->rows; r++)
    {
        for (int c = 0; c < t->cols; c++)
            vterm_screen_get_cell(t->screen, (VTermPos){ r, c }, &cells[c]);
        line_from_cells(&screen[r], cells, t->cols);
        if (screen[r].count)
            last = r > last ? r : last;
    }
    free(cells);
    int count = t->sbCount + last + 1;
    ixz_line *now = calloc(count, sizeof *now);
    for (int i = 0; i < t->sbCount; i++)
    {
        now[i].count = t->sb[i].count;
        now[i].cells = malloc((now[i].count ? now[i].count : 1) * sizeof *now[i].cells);
        memcpy(now[i].cells, t->sb[i].cells, now[i].count * sizeof *now[i].cells);
    }
    for (int r = 0; r < t->rows; r++)
    {
        if (r <= last)
            now[t->sbCount + r] = screen[r];
        else
            line_free(&screen[r]);
    }
    free(screen);
    for (int i = 0; i < count; i++)
        line_render(t, &now[i]);

    /* the whole text is handed out each time: the reader's copy may be older than the last lock (a view
     * restored over another one, a resize) */
    (void)isAll;
    for (int i = 0; i < t->snapCount; i++)
        line_free(&t->snap[i]);
    free(t->snap);
    t->snap = now;
    t->snapCount = count;
    t->outPos = 0;
    t->lockedCursorRow = t->sbCount + t->cursorRow;
    t->lockedCursorCol = t->cursorCol;
    *headDeleteCount = 0x7fffffff;
    *charIndex = 0;
}

EXPORT uint8_t TerminalGetText(void *p, void **text, void **attrs, int32_t *charCount, int32_t *textSize)
{
    ixz_term *t = p;
    static char empty[4];
    if (!t || t->outPos >= t->snapCount)
    {
        *text = empty;
        *attrs = empty;
        *charCount = 0;
        *textSize = 0;
        return 1;
    }
    ixz_line *l = &t->snap[t->outPos++];
    *text = l->text;
    *attrs = l->attrs;
    *charCount = l->count;
    *textSize = l->bytes;
    return t->outPos >= t->snapCount;
}

/* The cursor as a char offset into the text; offset/lineOffset are the blanks and lines to add past the text. */
EXPORT int32_t TerminalGetCursor(void *p, uint32_t *offset, uint32_t *lineOffset)
{
    ixz_term *t = p;
    int32_t pos = 0;
    *offset = 0;
    *lineOffset = 0;
    if (!t || !t->cursorVisible)
        return -1;
    int row = t->lockedCursorRow, col = t->lockedCursorCol;
    if (row >= t->snapCount)
    {
        *lineOffset = (uint32_t)(row - t->snapCount + 1);
        *offset = (uint32_t)col + 1;
        return 0;
    }
    for (int i = 0; i < row; i++)
        pos += t->snap[i].count + 1;
    if (col < t->snap[row].count)
        return pos + col;
    *offset = (uint32_t)(col - t->snap[row].count + 1);
    return pos + t->snap[row].count;
}

EXPORT void TerminalUnlockText(void *p)
{
    ixz_term *t = p;
    if (t)
        pthread_mutex_unlock(&t->mutex);
}

EXPORT uint8_t TerminalSetSize(void *p, int32_t w, int32_t h)
{
    ixz_term *t = p;
    if (!t || w <= 0 || h <= 0)
        return 0;
    pthread_mutex_lock(&t->mutex);
    int changed = w != t->cols || h != t->rows;
    if (changed)
    {
        t->cols = w;
        t->rows = h;
        t->resized = 1;
        vterm_set_size(t->vt, h, w);
    }
    pthread_mutex_unlock(&t->mutex);
    if (changed)
        ixz_term_wake(t);
    return (uint8_t)changed;
}

EXPORT uint8_t TerminalSend(void *p, void *text, int32_t textSize, uint8_t isNumPad, uint8_t isCtrl, int32_t keyCode)
{
    ixz_term *t = p;
    VTermModifier mod = isCtrl ? VTERM_MOD_CTRL : VTERM_MOD_NONE;
    if (!t)
        return 1;
    pthread_mutex_lock(&t->mutex);
    if (keyCode == K_NORMAL && text)
    {
        size_t n = textSize < 0 ? strlen(text) : (size_t)textSize;
        char *copy = malloc(n + 1);
        uint32_t *chars = malloc((n + 1) * sizeof *chars);
        memcpy(copy, text, n);
        copy[n] = 0;
        size_t count = utf8_decode(copy, chars, n);
        for (size_t i = 0; i < count; i++)
        {
            if (chars[i] == '\n' || chars[i] == '\r')
                vterm_keyboard_key(t->vt, VTERM_KEY_ENTER, VTERM_MOD_NONE);
            else if (chars[i] < 0x20)
                ixz_term_queue(t, (char[]){ (char)chars[i] }, 1);
            else
                vterm_keyboard_unichar(t->vt, chars[i], mod);
        }
        free(copy);
        free(chars);
    }
    else
    {
        static const VTermKey keys[] = { [K_DELETE] = VTERM_KEY_DEL, [K_ESCAPE] = VTERM_KEY_ESCAPE,
                                         [K_ENTER] = VTERM_KEY_ENTER, [K_UP] = VTERM_KEY_UP, [K_DOWN] = VTERM_KEY_DOWN,
                                         [K_RIGHT] = VTERM_KEY_RIGHT, [K_LEFT] = VTERM_KEY_LEFT,
                                         [K_BACKSPACE] = VTERM_KEY_BACKSPACE, [K_PAGEUP] = VTERM_KEY_PAGEUP,
                                         [K_PAGEDOWN] = VTERM_KEY_PAGEDOWN, [K_HOME] = VTERM_KEY_HOME,
                                         [K_END] = VTERM_KEY_END, [K_TAB] = VTERM_KEY_TAB };
        VTermKey key = VTERM_KEY_NONE;
        if (keyCode >= K_F1 && keyCode < K_F1 + 12)
            key = VTERM_KEY_FUNCTION(keyCode - K_F1 + 1);
        else if (keyCode > 0 && keyCode < (int32_t)(sizeof keys / sizeof keys[0]))
            key = keys[keyCode];
        if (key == VTERM_KEY_ENTER && isNumPad)
            key = VTERM_KEY_KP_ENTER;
        if (key != VTERM_KEY_NONE)
            vterm_keyboard_key(t->vt, key, mod);
    }
    pthread_mutex_unlock(&t->mutex);
    return 0;
}

EXPORT uint8_t TerminalSendMouse(void *p, uint8_t button, uint8_t isUp, int32_t col, int32_t row)
{
    ixz_term *t = p;
    if (!t)
        return 1;
    pthread_mutex_lock(&t->mutex);
    vterm_mouse_move(t->vt, row, col, VTERM_MOD_NONE);
    if (button)
        vterm_mouse_button(t->vt, button, !isUp, VTERM_MOD_NONE);
    pthread_mutex_unlock(&t->mutex);
    return 0;
}

EXPORT void *TerminalGetSyntaxSearchContext(void *p)
{
    return p;
}

/* ---- SyntaxSearch exports: the words are marked when the text is next locked ---- */

EXPORT void SyntaxSearchClear(void *p)
{
    ixz_term *t = p;
    if (!t)
        return;
    pthread_mutex_lock(&t->mutex);
    for (int i = 0; i < t->wordCount; i++)
    {
        free(t->words[i].text);
        free(t->words[i].upper);
    }
    t->wordCount = 0;
    pthread_mutex_unlock(&t->mutex);
}

EXPORT void SyntaxSearchAddWord(void *p, void *word, void *wordUpper, uint8_t isComplete, uint8_t fg, uint8_t bg,
                                uint8_t underline)
{
    ixz_term *t = p;
    if (!t || !word)
        return;
    pthread_mutex_lock(&t->mutex);
    t->words = realloc(t->words, (t->wordCount + 1) * sizeof *t->words);
    ixz_word *w = &t->words[t->wordCount++];
    size_t n = strlen(word);
    w->text = malloc((n + 1) * sizeof *w->text);
    w->length = (int)utf8_decode(word, w->text, n);
    w->upper = NULL;
    if (wordUpper)
    {
        w->upper = calloc(n + 1, sizeof *w->upper);
        if ((int)utf8_decode(wordUpper, w->upper, n) != w->length)
        {
            free(w->upper);
            w->upper = NULL;
        }
    }
    w->isComplete = isComplete;
    w->fg = fg;
    w->bg = bg;
    w->underline = underline;
    pthread_mutex_unlock(&t->mutex);
}

EXPORT void SyntaxSearchAddTerminator(void *p)
{
    (void)p;
}
