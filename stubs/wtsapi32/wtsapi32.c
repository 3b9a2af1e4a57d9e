/* A stand-in for Windows' wtsapi32.dll (Terminal Services API), built with gcc as libwtsapi32.so for Mono.
   It serves the sessions of the text file named by the environment variable WTSAPI32_SESSIONS, one a line,
   fields separated by tabs: id, station, state (0 Active .. 9 Init), user, domain, client,
   protocol (0 Console, 1 ICA, 2 RDP), initial program, working directory, application name.
   Lines that do not start with a digit are skipped. Every server is served from that file, and
   WTSLogoffSession removes the session's line from it. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int SessionId; char *pWinStationName; int State; } WTS_SESSION_INFO;

static char *load(void)
{
	const char *path = getenv("WTSAPI32_SESSIONS");
	FILE *f = path ? fopen(path, "rb") : NULL;
	char *s;
	long n;
	if (!f)
		return NULL;
	fseek(f, 0, SEEK_END);
	n = ftell(f);
	rewind(f);
	s = calloc(n + 1, 1);
	fread(s, 1, n, f);
	fclose(f);
	return s;
}

/* The start of the session's line, or NULL. */
static char *find(char *s, int id)
{
	while (s && *s) {
		if (isdigit((unsigned char)*s) && atoi(s) == id)
			return s;
		s = strchr(s, '\n');
		if (s)
			s++;
	}
	return NULL;
}

/* Cuts the line in place into its ten fields (missing ones are empty) and returns the next line. */
static char *fields(char *line, char **f)
{
	char *end = line + strcspn(line, "\n"), *next = *end ? end + 1 : end;
	int i;
	*end = 0;
	for (i = 0; i < 10; i++) {
		f[i] = line;
		line += strcspn(line, "\t\r");
		if (*line)
			*line++ = 0;
	}
	return next;
}

void *WTSOpenServer(const char *pServerName)
{
	return strdup(pServerName ? pServerName : "");
}

void WTSCloseServer(void *hServer)
{
	free(hServer);
}

void WTSFreeMemory(void *pMemory)
{
	free(pMemory);
}

/* One block: the entries, then the file's text that their station names point into. */
int WTSEnumerateSessions(void *hServer, unsigned Reserved, unsigned Version, WTS_SESSION_INFO **ppSessionInfo, unsigned *pCount)
{
	char *s = load(), *text, *f[10];
	size_t n = 1, len;
	WTS_SESSION_INFO *info;
	*ppSessionInfo = NULL;
	*pCount = 0;
	if (!s)
		return 0;
	for (text = s; *text; text++)
		n += *text == '\n';
	len = strlen(s) + 1;
	info = malloc(n * sizeof *info + len);
	text = memcpy(info + n, s, len);
	free(s);
	while (*text) {
		text = fields(text, f);
		if (isdigit((unsigned char)*f[0])) {
			info[*pCount].SessionId = atoi(f[0]);
			info[*pCount].pWinStationName = f[1];
			info[(*pCount)++].State = atoi(f[2]);
		}
	}
	*ppSessionInfo = info;
	return 1;
}

/* The field of each info class (-1: not served); the connect state is an int, the protocol a 16-bit value. */
static const int column[] = {7, 9, 8, -1, -1, 3, 1, 4, 2, -1, 5, -1, -1, -1, -1, -1, 6};

int WTSQuerySessionInformation(void *hServer, int SessionId, int WTSInfoClass, char **ppBuffer, unsigned *pBytesReturned)
{
	char *s = load(), *line = find(s, SessionId), *f[10];
	*ppBuffer = NULL;
	*pBytesReturned = 0;
	if (line && WTSInfoClass >= 0 && WTSInfoClass <= 16 && column[WTSInfoClass] >= 0) {
		fields(line, f);
		if (WTSInfoClass == 8) {
			*ppBuffer = malloc(*pBytesReturned = sizeof(int));
			*(int *)*ppBuffer = atoi(f[2]);
		} else if (WTSInfoClass == 16) {
			*ppBuffer = malloc(*pBytesReturned = sizeof(unsigned short));
			*(unsigned short *)*ppBuffer = atoi(f[6]);
		} else {
			*ppBuffer = strdup(f[column[WTSInfoClass]]);
			*pBytesReturned = strlen(*ppBuffer) + 1;
		}
	}
	free(s);
	return *ppBuffer != NULL;
}

int WTSLogoffSession(void *hServer, int SessionId, int bWait)
{
	char *s = load(), *line = find(s, SessionId), *next;
	FILE *f = line ? fopen(getenv("WTSAPI32_SESSIONS"), "wb") : NULL;
	if (f) {
		next = line + strcspn(line, "\n");
		fwrite(s, 1, line - s, f);
		fputs(*next ? next + 1 : next, f);
		fclose(f);
	}
	free(s);
	return f != NULL;
}
