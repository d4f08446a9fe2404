/* A stand-in for the two kernel32 profile (INI file) calls that 010's IniFile makes:
   GetPrivateProfileString and WritePrivateProfileString. Mono reaches it through the
   <dllmap> in 010's pbl_bizLibEcm_blb.dll.config. Section and key names match without case,
   as kernel32 does; a null key removes the section, a null value removes the key. A path's
   backslashes become slashes, as Mono turns them for managed paths (MONO_IOMAP). */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <ctype.h>

static char *trim(char *s)
{
	char *e;
	while (isspace((unsigned char)*s)) s++;
	e = s + strlen(s);
	while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
	return s;
}

static FILE *open_path(const char *path, const char *mode)
{
	char *p = strdup(path), *c;
	FILE *f;
	for (c = p; *c; c++) if (*c == '\\') *c = '/';
	f = fopen(p, mode);
	free(p);
	return f;
}

static char *read_all(const char *path)
{
	FILE *f = open_path(path, "rb");
	char *buf;
	long n;
	if (!f) return NULL;
	fseek(f, 0, SEEK_END);
	n = ftell(f);
	fseek(f, 0, SEEK_SET);
	buf = malloc(n + 1);
	n = (long)fread(buf, 1, n, f);
	buf[n] = 0;
	fclose(f);
	return buf;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
	char *all = read_all(path), *line, *next, *found = NULL;
	int in = 0;
	for (line = all; line && *line; line = next) {
		char *t, *eq;
		next = strchr(line, '\n');
		if (next) *next++ = 0; else next = line + strlen(line);
		t = trim(line);
		if (*t == '[') {
			char *c = strchr(t, ']');
			if (c) *c = 0;
			in = strcasecmp(trim(t + 1), section) == 0;
		} else if (in && (eq = strchr(t, '=')) != NULL) {
			*eq = 0;
			if (strcasecmp(trim(t), key) == 0) { found = trim(eq + 1); break; }
		}
	}
	if (!found) found = (char *)(def ? def : "");
	strncpy(ret, found, size - 1);
	ret[size - 1] = 0;
	free(all);
	return (int)strlen(ret);
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
	char *all = read_all(path), *line, *next;
	FILE *f;
	int in = 0, seen = 0, done = 0;
	f = open_path(path, "wb");
	if (!f) { free(all); return 0; }
	for (line = all; line && *line; line = next) {
		char copy[4096], *t, *eq;
		next = strchr(line, '\n');
		if (next) *next++ = 0; else next = line + strlen(line);
		strncpy(copy, line, sizeof copy - 1);
		copy[sizeof copy - 1] = 0;
		t = trim(copy);
		if (*t == '[') {
			char *c = strchr(t, ']');
			if (in && !done && key && val) { fprintf(f, "%s=%s\n", key, val); done = 1; }
			if (c) *c = 0;
			in = strcasecmp(trim(t + 1), section) == 0;
			if (in) seen = 1;
			if (in && !key) continue;
		} else if (in) {
			if (!key) continue;
			if ((eq = strchr(t, '=')) != NULL) {
				*eq = 0;
				if (strcasecmp(trim(t), key) == 0) {
					if (val && !done) fprintf(f, "%s=%s\n", key, val);
					done = 1;
					continue;
				}
			}
		}
		fprintf(f, "%s\n", line);
	}
	if (key && val && !done) {
		if (!seen || !in) fprintf(f, "[%s]\n", section);
		fprintf(f, "%s=%s\n", key, val);
	}
	fclose(f);
	free(all);
	return 1;
}
