/*
 * Stand-in for the two KERNEL32 profile-string calls that CINIFile makes
 * (GetPrivateProfileStringW, WritePrivateProfileStringW), for Mono on Linux.
 * Each program's App.config maps KERNEL32.DLL to this library with a dllmap.
 * Strings are UTF-16 as the Unicode P/Invoke passes them; the files are UTF-8.
 * In a path a backslash is a separator and a drive letter is dropped.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>
#include <stdint.h>

typedef uint16_t wchar;
static const wchar empty[1] = { 0 };

static char *to_utf8(const wchar *w)
{
	size_t n = 0, i = 0, o = 0;
	if (!w) return NULL;
	while (w[n]) n++;
	char *s = malloc(n * 3 + 1);
	for (i = 0; i < n; i++) {
		unsigned c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) s[o++] = c;
		else if (c < 0x800) { s[o++] = 0xC0 | c >> 6; s[o++] = 0x80 | (c & 0x3F); }
		else if (c < 0x10000) { s[o++] = 0xE0 | c >> 12; s[o++] = 0x80 | (c >> 6 & 0x3F); s[o++] = 0x80 | (c & 0x3F); }
		else { s[o++] = 0xF0 | c >> 18; s[o++] = 0x80 | (c >> 12 & 0x3F); s[o++] = 0x80 | (c >> 6 & 0x3F); s[o++] = 0x80 | (c & 0x3F); }
	}
	s[o] = 0;
	return s;
}

/* Appends UTF-8 text to the caller's buffer as UTF-16; returns the new length, stopping at max. */
static int put_utf16(wchar *buf, int len, int max, const char *s)
{
	const unsigned char *p = (const unsigned char *)s;
	while (*p && len < max) {
		unsigned c = *p++;
		if (c >= 0xF0) { c = (c & 7) << 18 | (p[0] & 0x3F) << 12 | (p[1] & 0x3F) << 6 | (p[2] & 0x3F); p += 3; }
		else if (c >= 0xE0) { c = (c & 0xF) << 12 | (p[0] & 0x3F) << 6 | (p[1] & 0x3F); p += 2; }
		else if (c >= 0xC0) { c = (c & 0x1F) << 6 | (p[0] & 0x3F); p += 1; }
		if (c >= 0x10000) {
			if (len + 1 >= max) break;
			c -= 0x10000;
			buf[len++] = 0xD800 + (c >> 10);
			c = 0xDC00 + (c & 0x3FF);
		}
		buf[len++] = c;
	}
	return len;
}

static char *unix_path(const wchar *w)
{
	char *p = to_utf8(w), *s;
	if (isalpha((unsigned char)p[0]) && p[1] == ':') memmove(p, p + 2, strlen(p + 2) + 1);
	for (s = p; *s; s++) if (*s == '\\') *s = '/';
	return p;
}

static char *trim(char *s)
{
	char *e;
	while (isspace((unsigned char)*s)) s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
	return s;
}

/* The file's lines, each trimmed; lines[n] == NULL. */
static char **read_lines(const char *path, int *count)
{
	FILE *f = fopen(path, "r");
	char **lines = malloc(sizeof(char *)), line[4096];
	int n = 0;
	if (f) {
		while (fgets(line, sizeof line, f)) {
			lines = realloc(lines, (n + 2) * sizeof(char *));
			lines[n++] = strdup(trim(line));
		}
		fclose(f);
	}
	lines[n] = NULL;
	*count = n;
	return lines;
}

static void free_lines(char **lines, int n)
{
	while (n--) free(lines[n]);
	free(lines);
}

/* "[name]" gives name, anything else NULL. */
static char *section_of(char *line, char *name)
{
	size_t n = strlen(line);
	if (n < 2 || line[0] != '[' || line[n - 1] != ']') return NULL;
	memcpy(name, line + 1, n - 2);
	name[n - 2] = 0;
	return trim(name);
}

/* "key=value" gives key and points value after '=', anything else NULL. */
static char *key_of(char *line, char *name, char **value)
{
	char *eq = strchr(line, '=');
	if (!eq || line[0] == ';' || line[0] == '[') return NULL;
	memcpy(name, line, eq - line);
	name[eq - line] = 0;
	*value = trim(eq + 1);
	return trim(name);
}

int GetPrivateProfileStringW(const wchar *app, const wchar *key, const wchar *def, wchar *buf, int size, const wchar *file)
{
	char *path = unix_path(file), *a = to_utf8(app), *k = to_utf8(key), *d = to_utf8(def ? def : empty);
	char name[4096], *value, *found = NULL;
	int n, i, len = 0, in = 0;
	char **lines = read_lines(path, &n);
	if (size <= 0) return 0;
	for (i = 0; i < n; i++) {
		char *s = section_of(lines[i], name);
		if (s) {
			in = a && strcasecmp(s, a) == 0;
			if (!a) { len = put_utf16(buf, len, size - 1, s); if (len < size - 1) buf[len++] = 0; }
		} else if (in && key_of(lines[i], name, &value)) {
			if (!k) { len = put_utf16(buf, len, size - 1, name); if (len < size - 1) buf[len++] = 0; }
			else if (!found && strcasecmp(name, k) == 0) found = value;
		}
	}
	if (a && k) {
		value = found ? found : trim(d);
		n = strlen(value);
		if (n >= 2 && (value[0] == '"' || value[0] == '\'') && value[n - 1] == value[0]) { value[n - 1] = 0; value++; }
		len = put_utf16(buf, 0, size - 1, value);
		buf[len] = 0;
	} else {
		/* lists end in a second NUL; the count leaves out the last one */
		if (len == size - 1 && len > 0) len--;
		buf[len] = 0;
		if (len + 1 < size) buf[len + 1] = 0;
	}
	free_lines(lines, i);
	free(path); free(a); free(k); free(d);
	return len;
}

int WritePrivateProfileStringW(const wchar *app, const wchar *key, const wchar *str, const wchar *file)
{
	char *path = unix_path(file), *a = to_utf8(app), *k = to_utf8(key), *v = to_utf8(str);
	char name[4096], *value;
	int n, i, in = 0, done = 0, last = -1;
	char **lines;
	FILE *f;
	if (!a) { free(path); free(k); free(v); return 0; }
	lines = read_lines(path, &n);
	f = fopen(path, "w");
	if (!f) { free_lines(lines, n); free(path); free(a); free(k); free(v); return 0; }
	for (i = 0; i < n; i++) {
		char *s = section_of(lines[i], name);
		if (s) {
			if (in && !done && k && v) { fprintf(f, "%s=%s\n", k, v); done = 1; }
			in = strcasecmp(s, a) == 0;
			if (in) last = i;
			if (in && !k) { done = 1; continue; }
		} else if (in && !k) continue;
		else if (in && key_of(lines[i], name, &value) && strcasecmp(name, k) == 0) {
			if (!done && v) fprintf(f, "%s=%s\n", k, v);
			done = 1;
			continue;
		}
		fprintf(f, "%s\n", lines[i]);
	}
	if (in && !done && k && v) { fprintf(f, "%s=%s\n", k, v); done = 1; }
	if (last < 0 && k && v) fprintf(f, "[%s]\n%s=%s\n", a, k, v);
	fclose(f);
	free_lines(lines, n);
	free(path); free(a); free(k); free(v);
	return 1;
}
