/* Stand-in for Windows' kernel32 INI calls (GetPrivateProfileInt, GetPrivateProfileString,
 * WritePrivateProfileString) on real INI files: [sections], key=value lines, names compared
 * without case, defaults for what is missing; writing creates the file, section or key. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define LINE_MAX_LEN 4096

static char *ini_path(const char *p)
{
    char *s = strdup(p ? p : "");
    for (char *c = s; *c; c++)
        if (*c == '\\') *c = '/';
    return s;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

/* Finds key in section; copies its value to out and returns 1, or 0 when absent. */
static int ini_lookup(const char *file, const char *section, const char *key, char *out, size_t size)
{
    char *path = ini_path(file);
    FILE *f = fopen(path, "r");
    free(path);
    if (!f) return 0;
    char line[LINE_MAX_LEN];
    int in_section = 0, found = 0;
    while (!found && fgets(line, sizeof line, f)) {
        char *s = trim(line);
        if (*s == '[') {
            char *end = strchr(s, ']');
            if (end) *end = 0;
            in_section = !strcasecmp(trim(s + 1), section);
        } else if (in_section && *s != ';') {
            char *eq = strchr(s, '=');
            if (eq) {
                *eq = 0;
                if (!strcasecmp(trim(s), key)) {
                    snprintf(out, size, "%s", trim(eq + 1));
                    found = 1;
                }
            }
        }
    }
    fclose(f);
    return found;
}

int GetPrivateProfileInt(const char *section, const char *key, int def, const char *file)
{
    char value[LINE_MAX_LEN];
    if (!section || !key || !ini_lookup(file, section, key, value, sizeof value)) return def;
    return atoi(value);
}

unsigned int GetPrivateProfileString(const char *section, const char *key, const char *def, char *out,
                                     unsigned int size, const char *file)
{
    if (!out || !size) return 0;
    char value[LINE_MAX_LEN];
    if (!section || !key || !ini_lookup(file, section, key, value, sizeof value))
        snprintf(value, sizeof value, "%s", def ? def : "");
    snprintf(out, size, "%s", value);
    return (unsigned int)strlen(out);
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    if (!section || !key) return 0;
    char *path = ini_path(file);
    FILE *f = fopen(path, "r");
    size_t cap = 1 << 16, len = 0;
    char *text = malloc(cap);
    text[0] = 0;
    char line[LINE_MAX_LEN];
    int in_section = 0, section_seen = 0, written = 0;
    while (f && fgets(line, sizeof line, f)) {
        char copy[LINE_MAX_LEN];
        snprintf(copy, sizeof copy, "%s", line);
        char *s = trim(copy);
        char add[2 * LINE_MAX_LEN];
        add[0] = 0;
        if (*s == '[') {
            if (in_section && !written && value) {
                snprintf(add, sizeof add, "%s=%s\n", key, value);
                written = 1;
            }
            char *end = strchr(s, ']');
            if (end) *end = 0;
            in_section = !strcasecmp(trim(s + 1), section);
            section_seen |= in_section;
        } else if (in_section) {
            char *eq = strchr(s, '=');
            if (eq) {
                *eq = 0;
                if (!strcasecmp(trim(s), key)) {
                    if (value && !written) {
                        snprintf(line, sizeof line, "%s=%s\n", key, value);
                        written = 1;
                    } else {
                        line[0] = 0;
                    }
                }
            }
        }
        size_t need = len + strlen(add) + strlen(line) + 2;
        if (need > cap) { cap = need * 2; text = realloc(text, cap); }
        len += sprintf(text + len, "%s%s", add, line);
        if (len && text[len - 1] != '\n') text[len++] = '\n', text[len] = 0;
    }
    if (f) fclose(f);
    if (!written && value) {
        size_t need = len + strlen(section) + strlen(key) + strlen(value) + 16;
        if (need > cap) { cap = need; text = realloc(text, cap); }
        if (section_seen && in_section) len += sprintf(text + len, "%s=%s\n", key, value);
        else if (!section_seen) len += sprintf(text + len, "[%s]\n%s=%s\n", section, key, value);
    }
    f = fopen(path, "w");
    free(path);
    int ok = f && fputs(text, f) >= 0;
    if (f) ok = fclose(f) == 0 && ok;
    free(text);
    return ok;
}
