/* Stand-in for the Windows calls of Naytto.cs under Mono: kernel32's GetPrivateProfileString
   and WritePrivateProfileString (UTF-16 strings, CharSet.Unicode) and user32's PostMessageA.
   dllmap.config maps kernel32.dll and user32.dll to this library. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

/* UTF-16 to UTF-8 (BMP), into a new buffer; backslashes become '/' when path is set. */
static char *narrow(const wchar16 *s, int path)
{
    size_t n = 0;
    while (s && s[n]) n++;
    char *out = malloc(3 * n + 1), *p = out;
    for (size_t i = 0; i < n; i++) {
        wchar16 c = s[i];
        if (path && c == '\\') c = '/';
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = 0xC0 | c >> 6; *p++ = 0x80 | (c & 0x3F); }
        else { *p++ = 0xE0 | c >> 12; *p++ = 0x80 | (c >> 6 & 0x3F); *p++ = 0x80 | (c & 0x3F); }
    }
    *p = 0;
    return out;
}

/* The file's text, ending in a line break unless empty; "" when there is no file. */
static char *read_file(const char *name)
{
    FILE *f = fopen(name, "rb");
    long n = 0;
    if (f) {
        fseek(f, 0, SEEK_END);
        n = ftell(f);
        rewind(f);
    }
    char *text = malloc(n + 3);
    n = f ? (long)fread(text, 1, n, f) : 0;
    if (f) fclose(f);
    strcpy(text + n, n && text[n - 1] != '\n' ? "\r\n" : "");
    return text;
}

/* The line [s, e) without the white space around it. */
static void trim(const char **s, const char **e)
{
    while (*s < *e && isspace((unsigned char)**s)) (*s)++;
    while (*e > *s && isspace((unsigned char)(*e)[-1])) (*e)--;
}

static int same(const char *s, const char *e, const char *name)
{
    return (size_t)(e - s) == strlen(name) && strncasecmp(s, name, e - s) == 0;
}

/* Finds key in section. Returns 1 and the value's span when found; *insert is where a missing
   key goes (after the section's last line), or NULL when the section is missing. */
static int find(const char *text, const char *section, const char *key,
                const char **value, const char **value_end, const char **insert)
{
    int in_section = 0;
    *insert = NULL;
    for (const char *line = text; *line; ) {
        const char *end = strchr(line, '\n'), *next;
        if (!end) end = line + strlen(line);
        next = *end ? end + 1 : end;
        const char *s = line, *e = end;
        trim(&s, &e);
        if (s < e && *s == '[') {
            const char *close = memchr(s, ']', e - s);
            const char *ns = s + 1, *ne = close ? close : e;
            trim(&ns, &ne);
            in_section = same(ns, ne, section);
            if (in_section) *insert = next;
        } else if (in_section && s < e) {
            const char *eq = memchr(s, '=', e - s);
            const char *ke = eq ? eq : e;
            trim(&s, &ke);
            if (eq && same(s, ke, key)) {
                *value = eq + 1;
                *value_end = e;
                trim(value, value_end);
                return 1;
            }
            *insert = next;
        }
        line = next;
    }
    return 0;
}

unsigned int GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *deflt,
                                     wchar16 *buffer, unsigned int size, const wchar16 *file)
{
    if (size == 0) return 0;
    char *s = narrow(section, 0), *k = narrow(key, 0), *name = narrow(file, 1);
    char *text = read_file(name);
    const char *value, *value_end, *insert;
    unsigned int n = 0;
    if (find(text, s, k, &value, &value_end, &insert)) {
        /* UTF-8 to UTF-16 (BMP). */
        for (const unsigned char *p = (const unsigned char *)value; p < (const unsigned char *)value_end && n + 1 < size; n++) {
            if (*p < 0x80) buffer[n] = *p++;
            else if (*p < 0xE0) { buffer[n] = (p[0] & 0x1F) << 6 | (p[1] & 0x3F); p += 2; }
            else { buffer[n] = (p[0] & 0x0F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
        }
    } else {
        for (; deflt && deflt[n] && n + 1 < size; n++) buffer[n] = deflt[n];
    }
    buffer[n] = 0;
    free(s); free(k); free(name); free(text);
    return n;
}

int WritePrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *value, const wchar16 *file)
{
    char *s = narrow(section, 0), *k = narrow(key, 0), *v = narrow(value, 0), *name = narrow(file, 1);
    char *text = read_file(name);
    const char *old, *old_end, *insert;
    int found = find(text, s, k, &old, &old_end, &insert);
    FILE *f = fopen(name, "wb");
    if (!f) return 0;
    if (found) {
        fwrite(text, 1, old - text, f);
        fputs(v, f);
        fputs(old_end, f);
    } else if (insert) {
        fwrite(text, 1, insert - text, f);
        fprintf(f, "%s=%s\r\n", k, v);
        fputs(insert, f);
    } else {
        fputs(text, f);
        fprintf(f, "[%s]\r\n%s=%s\r\n", s, k, v);
    }
    fclose(f);
    free(s); free(k); free(v); free(name); free(text);
    return 1;
}

int PostMessageA(void *hWnd, unsigned int msg, unsigned int wParam, unsigned int lParam)
{
    const char *log = getenv("POSTMESSAGE_LOG");
    FILE *f = log ? fopen(log, "a") : stdout;
    if (!f) return 0;
    fprintf(f, "PostMessage hWnd=%p Msg=0x%X wParam=0x%08X lParam=%u\n", hWnd, msg, wParam, lParam);
    if (log) fclose(f); else fflush(stdout);
    return 1;
}
