/*
 * Stand-in for the native antivirus engine library kave8.dll, which cannot be had. It is a Linux
 * shared object (built by kave8.csproj with gcc into <install>/av/bin/kave8.dll) that exports the
 * 57 names kavsdk8l3.Wrapper resolves, with the argument layout of kave8.NET's delegates on x86_64
 * (StdCall is ignored there, SysV ABI; LPWSTR is UTF-16, BOOL 4 bytes, structures packed to 1).
 *
 * What it really does: the only signature it knows is the EICAR test string (anywhere in a file or
 * a memory block, threat "EICAR-Test-File", KDT_VIRWARE, KDD_HIGH); the cleaning mode is honoured
 * (an EICAR object cannot be cured: delete, or copy it into the backup storage first, then delete);
 * a folder given to kaveScanFile is scanned with its subfolders (symbolic links, special files and
 * /proc-like file systems left out); the file monitor watches folders with inotify and scans a file
 * once it is closed after writing, moved in, or created whole (a hard link); the backup storage (quarantine) is a folder of <id>.dat (object bytes, XOR-masked so
 * they are not found again) and <id>.meta files; databases are updated by copying the files of a
 * local update folder into the bases folder; URLs are checked against <bases>/urls.deny. It has no
 * cloud, no archives, no licence of its own: it makes no key and reports a licence only from a key
 * file found in the licensing folder that states its expiry (YYYY-MM-DD); scanning does not depend
 * on it. Calls before kaveInitializeEx answer E_UNEXPECTED; what no job calls answers E_NOTIMPL.
 *
 * Callback protocol (PFNCALLBACKW, dwObjectId = the id the scan call returned; the monitor gives
 * each object its own id):
 *   EVENT_OBJECT_BEGIN  name = object; return CLBK_CANCEL_OBJECT skips it (KAV_S_R_SKIPPED),
 *                       CLBK_CANCEL_ALL stops the call (KAV_S_R_CANCELED). Exclusions ride on this.
 *   EVENT_INPROGRESS    (kaveEnableInprogressEvents(TRUE) only) pEventData = DWORD * percent of the object.
 *   EVENT_OK            clean object.
 *   EVENT_DETECT        pEventData = KAV_DETECT_INFO * (below); CLBK_CANCEL_ALL stops the call.
 *   EVENT_VERDICT_CURABILITY, EVENT_REQUEST   cleaning mode KAV_REQUEST only: pEventData = DWORD *
 *                       KVC_NON_CURABLE, then KAV_DETECT_INFO *; the answer to EVENT_REQUEST decides:
 *                       CLBK_DELETE_OBJECT / CLBK_CLEAN_DELETE_OBJECT delete, CLBK_CLEAN_OBJECT fails
 *                       (EVENT_CLEANFAILED), CLBK_CANCEL_ALL stops, anything else leaves the object.
 *   EVENT_BACKUPSUCCEEDED pEventData = ULONGLONG * backup id; EVENT_BACKUPFAILED (object not deleted).
 *   EVENT_DELETED       pEventData = DWORD * KDLT_NORMAL.   EVENT_BACKUPDELETED  pEventData = ULONGLONG * id.
 *   EVENT_CLEANFAILED   cure asked (KAV_CLEAN_SKIP, CLBK_CLEAN_OBJECT) or object in memory.
 *   EVENT_ERROR         pEventData = DWORD * Win32 error (2 not found, 5 access denied, 1460 timeout).
 *   EVENT_RESULT        pEventData = DWORD * KAV_RESULT of the object: CLEAN, INFECTED (left in place),
 *                       DISINFECTED (threat removed: deleted or quarantined), SKIPPED, CANCELED,
 *                       ACCESSDENIED, NONSCANNED (timeout), FAILURE (missing).
 *   EVENT_UPDATE_STARTED, EVENT_UPDATE_DOWNLOAD_PROGRESS (DWORD * percent; CLBK_CANCEL_ALL or
 *                       CLBK_CANCEL_OBJECT cancels), EVENT_UPDATE_COMPLETED / _CANCELED /
 *                       _FAILED (DWORD * ResultCode).
 * A scan call's result is the object's; for a folder: CANCELED if stopped, else INFECTED if a
 * threat was left, else DISINFECTED if one was removed, else CLEAN. A missing path returns
 * KAV_E_READ_ERROR with KAV_S_R_FAILURE.
 *
 * Settings (KAV_SETTINGS): databasesFolder = the bases folder (created if missing), backupFolder = the
 * backup storage unless kaveQBSetStoragePath names another, disableBackup = delete without backup,
 * updateSources = KAV_UPDATE_SOURCE[] (below) naming local folders ("file://" allowed), licensingFolder
 * is searched for a *.key file. File monitor (kaveLoadMonitor(FILE_MONITOR, &fms.s, cb) with
 * fms = KAV_FILE_MONITOR_SETTINGS2, dwSettingsStructSize = 42): the folders to watch are pIncludeMask,
 * UTF-8, separated by ';' (none: $HOME), with their subfolders; dwCleaningMode, dwTimeout and
 * dwSizeLimitMB apply (scanning modes change nothing with one signature). kave8.NET lays that structure out with 32-bit offsets, so on
 * x86_64 pUserContext's upper half is dwScanningMode and pExcludeMask overlaps pIncludeMask: the
 * monitor reads pIncludeMask (upper 16 bits dropped, where enWorkingMode lands), never pExcludeMask,
 * and passes the lower 32 bits of pUserContext.
 * Paths may use '\' (turned into '/').
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/eventfd.h>
#include <sys/inotify.h>
#include <sys/stat.h>
#include <sys/vfs.h>
#include <time.h>
#include <unistd.h>

typedef uint32_t DWORD;
typedef int32_t BOOL;
typedef uint16_t WCHAR;
typedef uint64_t ULONGLONG;
typedef DWORD (*PFNCALLBACKW)(DWORD enEvent, DWORD dwObjectId, const WCHAR *pwszObjectName, void *pEventData, void *pUserContext);

/* ResultCode */
#define S_OK 0x00000000u
#define S_FALSE 0x00000001u
#define E_FAIL 0x80004005u
#define E_UNEXPECTED 0x8000FFFFu
#define E_INVALIDARG 0x80070057u
#define E_OUTOFMEMORY 0x8007000Eu
#define E_NOTIMPL 0x80004001u
#define KAV_E_LICENSE_EXPIRED_OR_MISSING 0x8004025du
#define KAV_E_TIMEOUT 0x8004025fu
#define KAV_E_WRITE_ERROR 0x80040261u
#define KAV_E_READ_ERROR 0x80040265u
#define KAV_E_UPDATE_IN_PROGRESS 0x8004026cu
#define KAV_E_DOWNLOAD_ERROR 0x80040272u
/* Event */
#define EVENT_ERROR 1
#define EVENT_INPROGRESS 2
#define EVENT_DETECT 4
#define EVENT_DELETED 12
#define EVENT_OK 14
#define EVENT_REQUEST 16
#define EVENT_VERDICT_CURABILITY 26
#define EVENT_RESULT 32
#define EVENT_BACKUPSUCCEEDED 34
#define EVENT_BACKUPFAILED 35
#define EVENT_BACKUPDELETED 45
#define EVENT_CLEANFAILED 64
#define EVENT_OBJECT_BEGIN 257
#define EVENT_UPDATE_STARTED 500
#define EVENT_UPDATE_DOWNLOAD_PROGRESS 501
#define EVENT_UPDATE_COMPLETED 502
#define EVENT_UPDATE_CANCELED 503
#define EVENT_UPDATE_FAILED 504
/* KAV_RESULT */
enum { R_CLEAN, R_INFECTED, R_DISINFECTED, R_SUSPICIOUS, R_NONSCANNED, R_CORRUPTED, R_ACCESSDENIED, R_CANCELED, R_FAILURE, R_SKIPPED };
/* CALLBACK_RESULT */
enum { CLBK_OK, CLBK_CANCEL_OBJECT, CLBK_CANCEL_ALL, CLBK_CLEAN_OBJECT, CLBK_DELETE_OBJECT, CLBK_CLEAN_DELETE_OBJECT };
/* CleaningMode */
enum { KAV_SKIP = 1, KAV_DELETE, KAV_CLEAN_DELETE, KAV_CLEAN_SKIP, KAV_REQUEST };
#define KDT_VIRWARE 1
#define KDT_MALICIOUS_URL 513
#define KDD_HIGH 1
#define FILE_MONITOR 1

#pragma pack(push, 1)
/* One update source, 12 bytes: url (offset 4) names a local folder. */
typedef struct { DWORD structSize; const WCHAR *url; } KAV_UPDATE_SOURCE;
typedef struct {
	DWORD structSize; const WCHAR *tempFolder; const WCHAR *databasesFolder; const WCHAR *licensingFolder;
	DWORD licensingMode; const WCHAR *backupFolder; BOOL disableBackup; KAV_UPDATE_SOURCE *updateSources;
	DWORD updateSourcesCount; BOOL useOnlyCustomSources; DWORD integrationMode; DWORD scannerHostType;
	DWORD updatePeriodMinutes; PFNCALLBACKW userCallback; const char *activationCode; void *fileFormats;
	DWORD fileFormatsCount; const WCHAR *updatesCertFile; BOOL useReducedBases;
} KAV_SETTINGS;
/* pEventData of EVENT_DETECT and EVENT_REQUEST, 20 bytes: type at 4, danger at 8, threat name at 12. */
typedef struct { DWORD structSize; DWORD detectType; DWORD detectDanger; const WCHAR *threatName; } KAV_DETECT_INFO;
typedef struct { DWORD numberOfViruses, y, mo, d, h, mi, s; } KAV_DATABASES_INFO;
typedef struct { WCHAR KeyFileName[256]; DWORD expDateYear, expDateMonth, expDateDay; } KAV_LICENSE_INFO;
typedef struct { DWORD structSize, urlCheckTimeoutMs; uint8_t onDemandDelayed; DWORD onDemandTimeoutMs; uint8_t onAccessDelayed; DWORD onAccessTimeoutMs, cacheSizeKb; } KAV_KSN_SETTINGS;
typedef struct { DWORD structSize; WCHAR ksnRegion[64]; DWORD whiteApplications, malwareApplications, blockedThreats; ULONGLONG responseTimestamp; } KAV_KSN_INFO;
typedef struct { DWORD structSize; WCHAR objectPath[260]; WCHAR threatName[256]; ULONGLONG objectSize; DWORD y, mo, d, h, mi, s; } KAV_QB_OBJECT_INFO;
typedef struct { DWORD structSize; DWORD proxyType; const WCHAR *host; DWORD port; const WCHAR *userName; const WCHAR *password; DWORD method; } KAV_PROXY_SETTINGS;
#pragma pack(pop)

#define KAV_EXPORT(ord, fn) extern __typeof__(fn) ord __attribute__((alias(#fn), visibility("default")));
#define THREAT_NAME "EICAR-Test-File"
#define QB_MASK 0xA5

/* ---------- strings ---------- */

static size_t wlen(const WCHAR *w) { size_t n = 0; while (w && w[n]) n++; return n; }

/* UTF-16 -> UTF-8 (malloc); a path's '\' becomes '/'. */
static char *w2u(const WCHAR *w, int path)
{
	if (!w) return NULL;
	size_t n = wlen(w), o = 0;
	char *s = malloc(n * 3 + 1);
	for (size_t i = 0; i < n; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (path && c == '\\') c = '/';
		if (c < 0x80) s[o++] = c;
		else if (c < 0x800) { s[o++] = 0xC0 | c >> 6; s[o++] = 0x80 | (c & 63); }
		else if (c < 0x10000) { s[o++] = 0xE0 | c >> 12; s[o++] = 0x80 | (c >> 6 & 63); s[o++] = 0x80 | (c & 63); }
		else { s[o++] = 0xF0 | c >> 18; s[o++] = 0x80 | (c >> 12 & 63); s[o++] = 0x80 | (c >> 6 & 63); s[o++] = 0x80 | (c & 63); }
	}
	s[o] = 0;
	return s;
}

/* UTF-8 -> UTF-16 into out[cap] (NUL-terminated, cut to fit); returns the length. */
static size_t u2wbuf(const char *s, WCHAR *out, size_t cap)
{
	size_t o = 0;
	const unsigned char *p = (const unsigned char *)(s ? s : "");
	while (*p && o + 1 < cap) {
		uint32_t c = *p++;
		if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = (c & 7) << 18 | (p[0] & 63) << 12 | (p[1] & 63) << 6 | (p[2] & 63); p += 3; }
		else if (c >= 0xE0 && p[0] && p[1]) { c = (c & 15) << 12 | (p[0] & 63) << 6 | (p[1] & 63); p += 2; }
		else if (c >= 0xC0 && p[0]) { c = (c & 31) << 6 | (p[0] & 63); p += 1; }
		if (c >= 0x10000) {
			if (o + 2 >= cap) break;
			c -= 0x10000; out[o++] = 0xD800 + (c >> 10); out[o++] = 0xDC00 + (c & 0x3FF);
		} else out[o++] = c;
	}
	out[o] = 0;
	return o;
}

static WCHAR *u2w(const char *s)
{
	size_t cap = strlen(s ? s : "") + 1;
	WCHAR *w = malloc(cap * sizeof(WCHAR));
	u2wbuf(s, w, cap);
	return w;
}

static char *xstrdup(const char *s) { return s ? strdup(s) : NULL; }

static char *join(const char *a, const char *b)
{
	char *r;
	if (asprintf(&r, "%s/%s", a, b) < 0) return NULL;
	return r;
}

static void mkdirs(const char *path)
{
	char *p = xstrdup(path);
	if (!p) return;
	for (char *q = p + 1; *q; q++)
		if (*q == '/') { *q = 0; mkdir(p, 0755); *q = '/'; }
	mkdir(p, 0755);
	free(p);
}

static uint64_t now_ms(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return (uint64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000;
}

/* ---------- the signature ---------- */

static unsigned char g_eicar[68];

/* Built from two halves at run time so that this library and its source do not hold the string. */
static void eicar_init(void)
{
	static const char a[] = "X5O!P%@AP[4\\PZX54(P^)7CC)7}$";
	static const char b[] = "EICAR-STANDARD-ANTIVIRUS-TEST-FILE!$H+H*";
	volatile size_t n = sizeof a - 1;
	memcpy(g_eicar, a, n);
	memcpy(g_eicar + n, b, sizeof b - 1);
}

/* ---------- engine state ---------- */

typedef struct active_scan { DWORD id; volatile int cancel; struct active_scan *next; } active_scan;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t g_idle = PTHREAD_COND_INITIALIZER;
static struct {
	int initialized;
	char *tempFolder, *basesFolder, *licensingFolder, *backupFolder, *storage, *activationCode;
	BOOL disableBackup;
	char **updateSources;
	DWORD updateSourcesCount;
	PFNCALLBACKW callback;
	BOOL inprogress, ksnEnabled;
	KAV_KSN_SETTINGS ksn;
	char *proxyContext, *proxyHost, *proxyUser, *proxyPassword;
	DWORD proxyPort, proxyMethod;
	DWORD cleanObjects, detectedObjects, removedObjects;
	int updating;
	volatile int updateCancel;
	active_scan *scans;
} g;
static DWORD g_nextId = 1;

static DWORD new_id(void) { return __atomic_fetch_add(&g_nextId, 1, __ATOMIC_SEQ_CST); }

static void count(DWORD *c) { pthread_mutex_lock(&g_lock); (*c)++; pthread_mutex_unlock(&g_lock); }

/* One scan call (or one monitored object): what it reports to and how it treats threats. */
typedef struct {
	PFNCALLBACKW cb;
	void *ctx;
	DWORD id, cleaning, timeout;
	uint64_t start;
	BOOL inprogress, disableBackup;
	char *storage;
	active_scan *act;
	int stop;              /* CLBK_CANCEL_ALL, cancel, or timeout: the whole call ends */
	int timedOut;
	int leftInfected, removed;
} scan_ctx;

static DWORD notify(scan_ctx *sc, DWORD ev, const char *name, void *data)
{
	if (!sc->cb) return CLBK_OK;
	WCHAR *w = name ? u2w(name) : NULL;
	DWORD r = sc->cb(ev, sc->id, w, data, sc->ctx);
	free(w);
	return r;
}

static int cancelled(scan_ctx *sc)
{
	if (sc->act && sc->act->cancel) sc->stop = 1;
	if (sc->timeout && now_ms() - sc->start > sc->timeout) sc->stop = sc->timedOut = 1;
	return sc->stop;
}

/* Snapshot of the settings a scan needs; with register_it, a running scan that cancel calls reach. */
static void scan_begin(scan_ctx *sc, DWORD cleaning, DWORD timeout, void *ctx, int register_it)
{
	memset(sc, 0, sizeof *sc);
	pthread_mutex_lock(&g_lock);
	sc->cb = g.callback;
	sc->inprogress = g.inprogress;
	sc->disableBackup = g.disableBackup;
	sc->storage = xstrdup(g.storage);
	pthread_mutex_unlock(&g_lock);
	sc->ctx = ctx;
	sc->cleaning = cleaning;
	sc->timeout = timeout;
	sc->start = now_ms();
	sc->id = new_id();
	if (register_it) {
		sc->act = calloc(1, sizeof *sc->act);
		sc->act->id = sc->id;
		pthread_mutex_lock(&g_lock);
		sc->act->next = g.scans;
		g.scans = sc->act;
		pthread_mutex_unlock(&g_lock);
	}
}

static void scan_end(scan_ctx *sc)
{
	if (sc->act) {
		pthread_mutex_lock(&g_lock);
		for (active_scan **p = &g.scans; *p; p = &(*p)->next)
			if (*p == sc->act) { *p = sc->act->next; break; }
		pthread_cond_broadcast(&g_idle);
		pthread_mutex_unlock(&g_lock);
		free(sc->act);
	}
	free(sc->storage);
}

static DWORD aggregate(scan_ctx *sc)
{
	if (sc->stop && !sc->timedOut) return R_CANCELED;
	if (sc->leftInfected) return R_INFECTED;
	if (sc->removed) return R_DISINFECTED;
	return R_CLEAN;
}

/* ---------- backup storage ---------- */

static int qb_paths(const char *storage, ULONGLONG id, char **dat, char **meta)
{
	if (!storage) return -1;
	if (asprintf(dat, "%s/%llu.dat", storage, (unsigned long long)id) < 0) return -1;
	if (asprintf(meta, "%s/%llu.meta", storage, (unsigned long long)id) < 0) { free(*dat); return -1; }
	return 0;
}

static int is_id_name(const char *n, const char *ext, ULONGLONG *id)
{
	char *end;
	unsigned long long v = strtoull(n, &end, 10);
	if (end == n || strcmp(end, ext) != 0) return 0;
	*id = v;
	return 1;
}

/* Copies a file's bytes, masked, with its path and threat; returns the new id, or 0. */
static ULONGLONG qb_store(const char *storage, const char *path)
{
	if (!storage) return 0;
	mkdirs(storage);
	ULONGLONG id = 0, v;
	DIR *d = opendir(storage);
	if (!d) return 0;
	for (struct dirent *e; (e = readdir(d));)
		if (is_id_name(e->d_name, ".meta", &v) && v > id) id = v;
	closedir(d);
	/* last.id keeps ids from being given twice once the storage has been emptied. */
	char *last = join(storage, "last.id");
	FILE *l = fopen(last, "r");
	unsigned long long lv = 0;
	if (l) { if (fscanf(l, "%llu", &lv) == 1 && lv > id) id = lv; fclose(l); }
	id++;
	if ((l = fopen(last, "w"))) { fprintf(l, "%llu\n", (unsigned long long)id); fclose(l); }
	free(last);
	char *dat, *meta;
	if (qb_paths(storage, id, &dat, &meta)) return 0;
	FILE *in = fopen(path, "rb");
	FILE *out = in ? fopen(dat, "wb") : NULL;
	unsigned char buf[65536];
	size_t n, total = 0;
	int ok = in && out;
	while (ok && (n = fread(buf, 1, sizeof buf, in)) > 0) {
		for (size_t i = 0; i < n; i++) buf[i] ^= QB_MASK;
		ok = fwrite(buf, 1, n, out) == n;
		total += n;
	}
	if (in) fclose(in);
	if (out && fclose(out)) ok = 0;
	FILE *m = ok ? fopen(meta, "w") : NULL;
	if (m) {
		fprintf(m, "%s\n%s\n%zu\n%lld\n", path, THREAT_NAME, total, (long long)time(NULL));
		ok = fclose(m) == 0;
	} else ok = 0;
	if (!ok) { unlink(dat); unlink(meta); id = 0; }
	free(dat); free(meta);
	return id;
}

typedef struct { char path[4096], threat[512]; ULONGLONG size; time_t stored; } qb_meta;

static int qb_read(const char *storage, ULONGLONG id, qb_meta *m)
{
	char *dat, *meta;
	if (qb_paths(storage, id, &dat, &meta)) return -1;
	FILE *f = fopen(meta, "r");
	free(dat); free(meta);
	if (!f) return -1;
	long long t = 0;
	unsigned long long sz = 0;
	int ok = fgets(m->path, sizeof m->path, f) && fgets(m->threat, sizeof m->threat, f) && fscanf(f, "%llu %lld", &sz, &t) == 2;
	fclose(f);
	m->path[strcspn(m->path, "\n")] = 0;
	m->threat[strcspn(m->threat, "\n")] = 0;
	m->size = sz;
	m->stored = t;
	return ok ? 0 : -1;
}

static unsigned char *qb_load(const char *storage, ULONGLONG id, size_t *len)
{
	char *dat, *meta;
	if (qb_paths(storage, id, &dat, &meta)) return NULL;
	FILE *f = fopen(dat, "rb");
	free(dat); free(meta);
	if (!f) return NULL;
	size_t cap = 65536, n = 0, r;
	unsigned char *b = malloc(cap);
	while ((r = fread(b + n, 1, cap - n, f)) > 0)
		if ((n += r) == cap) b = realloc(b, cap *= 2);
	fclose(f);
	for (size_t i = 0; i < n; i++) b[i] ^= QB_MASK;
	*len = n;
	return b;
}

static int qb_remove(const char *storage, ULONGLONG id)
{
	char *dat, *meta;
	if (qb_paths(storage, id, &dat, &meta)) return -1;
	int r = unlink(meta);
	unlink(dat);
	free(dat); free(meta);
	return r;
}

/* ---------- scanning ---------- */

static DWORD report(scan_ctx *sc, const char *name, DWORD result)
{
	notify(sc, EVENT_RESULT, name, &result);
	return result;
}

static void report_error(scan_ctx *sc, const char *name, DWORD win32)
{
	notify(sc, EVENT_ERROR, name, &win32);
}

/* A threat was found in the object: report it and apply the cleaning mode. path is the file (NULL
 * for memory), qbid the backup object being rescanned (0 otherwise). Returns the object's KAV_RESULT. */
static DWORD on_detect(scan_ctx *sc, const char *name, const char *path, const unsigned char *mem, size_t memlen, ULONGLONG qbid)
{
	WCHAR threat[32];
	u2wbuf(THREAT_NAME, threat, 32);
	KAV_DETECT_INFO info = { sizeof info, KDT_VIRWARE, KDD_HIGH, threat };
	count(&g.detectedObjects);
	if (notify(sc, EVENT_DETECT, name, &info) == CLBK_CANCEL_ALL) sc->stop = 1;
	int del = 0;
	switch (sc->cleaning) {
	case KAV_DELETE: case KAV_CLEAN_DELETE: del = 1; break;
	case KAV_CLEAN_SKIP: notify(sc, EVENT_CLEANFAILED, name, NULL); break;
	case KAV_REQUEST: {
		DWORD curability = 0; /* KVC_NON_CURABLE */
		notify(sc, EVENT_VERDICT_CURABILITY, name, &curability);
		DWORD r = notify(sc, EVENT_REQUEST, name, &info);
		if (r == CLBK_DELETE_OBJECT || r == CLBK_CLEAN_DELETE_OBJECT) del = 1;
		else if (r == CLBK_CLEAN_OBJECT) notify(sc, EVENT_CLEANFAILED, name, NULL);
		else if (r == CLBK_CANCEL_ALL) sc->stop = 1;
		break;
	}
	}
	if (del && qbid) {
		if (qb_remove(sc->storage, qbid) == 0) {
			notify(sc, EVENT_BACKUPDELETED, name, &qbid);
			sc->removed = 1;
			count(&g.removedObjects);
			return R_DISINFECTED;
		}
	} else if (del && path) {
		ULONGLONG id = 0;
		if (!sc->disableBackup) {
			id = qb_store(sc->storage, path);
			notify(sc, id ? EVENT_BACKUPSUCCEEDED : EVENT_BACKUPFAILED, name, id ? &id : NULL);
		}
		if (sc->disableBackup || id) {
			if (unlink(path) == 0) {
				DWORD type = 0; /* KDLT_NORMAL */
				notify(sc, EVENT_DELETED, name, &type);
				sc->removed = 1;
				count(&g.removedObjects);
				return R_DISINFECTED;
			}
			report_error(sc, name, errno == EACCES || errno == EPERM ? 5 : 2);
			if (id) qb_remove(sc->storage, id);
		}
	} else if (del && mem) {
		notify(sc, EVENT_CLEANFAILED, name, NULL);
	}
	sc->leftInfected = 1;
	return R_INFECTED;
}

/* Memory block: the whole object at once. */
static DWORD scan_buffer(scan_ctx *sc, const char *name, const unsigned char *mem, size_t len, ULONGLONG qbid)
{
	DWORD r = notify(sc, EVENT_OBJECT_BEGIN, name, NULL);
	if (r == CLBK_CANCEL_ALL) { sc->stop = 1; return report(sc, name, R_CANCELED); }
	if (r == CLBK_CANCEL_OBJECT) return report(sc, name, R_SKIPPED);
	if (sc->inprogress) { DWORD pc = 100; notify(sc, EVENT_INPROGRESS, name, &pc); }
	if (mem && memmem(mem, len, g_eicar, sizeof g_eicar))
		return report(sc, name, on_detect(sc, name, NULL, mem, len, qbid));
	count(&g.cleanObjects);
	notify(sc, EVENT_OK, name, NULL);
	return report(sc, name, R_CLEAN);
}

/* One regular file, read in chunks (cancel and timeout are checked between them). */
static DWORD scan_one_file(scan_ctx *sc, const char *path)
{
	DWORD r = notify(sc, EVENT_OBJECT_BEGIN, path, NULL);
	if (r == CLBK_CANCEL_ALL) { sc->stop = 1; return report(sc, path, R_CANCELED); }
	if (r == CLBK_CANCEL_OBJECT) return report(sc, path, R_SKIPPED);
	int fd = open(path, O_RDONLY | O_CLOEXEC | O_NONBLOCK);
	if (fd < 0) {
		int denied = errno == EACCES || errno == EPERM;
		report_error(sc, path, denied ? 5 : 2);
		return report(sc, path, denied ? R_ACCESSDENIED : R_FAILURE);
	}
	struct stat st;
	fstat(fd, &st);
	static const size_t CHUNK = 1 << 20;
	unsigned char *buf = malloc(CHUNK + sizeof g_eicar);
	size_t keep = 0;
	uint64_t done = 0;
	int found = 0;
	ssize_t n;
	while (!found && !cancelled(sc) && (n = read(fd, buf + keep, CHUNK)) > 0) {
		size_t have = keep + n;
		found = memmem(buf, have, g_eicar, sizeof g_eicar) != NULL;
		keep = have < sizeof g_eicar - 1 ? have : sizeof g_eicar - 1;
		memmove(buf, buf + have - keep, keep);
		done += n;
		if (sc->inprogress && st.st_size > 0) {
			DWORD pc = done >= (uint64_t)st.st_size ? 100 : (DWORD)(done * 100 / st.st_size);
			notify(sc, EVENT_INPROGRESS, path, &pc);
		}
	}
	close(fd);
	free(buf);
	if (found) return report(sc, path, on_detect(sc, path, path, NULL, 0, 0));
	if (sc->timedOut) { report_error(sc, path, 1460); return report(sc, path, R_NONSCANNED); }
	if (sc->stop) return report(sc, path, R_CANCELED);
	count(&g.cleanObjects);
	notify(sc, EVENT_OK, path, NULL);
	return report(sc, path, R_CLEAN);
}

/* Pseudo file systems are not descended into (a scan of "/" skips /proc, /sys and the like). */
static int pseudo_fs(const char *path)
{
	struct statfs s;
	if (statfs(path, &s)) return 1;
	switch ((unsigned long)s.f_type) {
	case 0x9fa0: case 0x62656572: case 0x1cd1: case 0x27e0eb: case 0x63677270: case 0x64626720:
	case 0x73636673: case 0x74726163: case 0xcafe4a11: case 0x62656570: case 0x65735543:
	case 0x6165676C: case 0x42494e4d: case 0x19800202: case 0x0187:
		return 1;
	}
	return 0;
}

/* A file, or a folder with its subfolders (symbolic links and special files are left out). */
static DWORD scan_path(scan_ctx *sc, const char *path, int top)
{
	struct stat st;
	if ((top ? stat(path, &st) : lstat(path, &st)) != 0) {
		if (top) { report_error(sc, path, errno == EACCES ? 5 : 2); report(sc, path, R_FAILURE); }
		return R_FAILURE;
	}
	if (S_ISREG(st.st_mode)) return scan_one_file(sc, path);
	if (!S_ISDIR(st.st_mode) || pseudo_fs(path)) return R_SKIPPED;
	DIR *d = opendir(path);
	if (!d) {
		report_error(sc, path, 5);
		return report(sc, path, R_ACCESSDENIED);
	}
	for (struct dirent *e; !cancelled(sc) && (e = readdir(d));) {
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
		char *child = join(strcmp(path, "/") ? path : "", e->d_name);
		scan_path(sc, child, 0);
		free(child);
	}
	closedir(d);
	return aggregate(sc);
}

/* ---------- daemon ---------- */

static void free_settings(void)
{
	free(g.tempFolder); free(g.basesFolder); free(g.licensingFolder); free(g.backupFolder); free(g.activationCode);
	for (DWORD i = 0; i < g.updateSourcesCount; i++) free(g.updateSources[i]);
	free(g.updateSources);
	g.tempFolder = g.basesFolder = g.licensingFolder = g.backupFolder = g.activationCode = NULL;
	g.updateSources = NULL;
	g.updateSourcesCount = 0;
}

/* The marshalled strings live only for the call: everything is copied. Caller holds g_lock. */
static DWORD apply_settings(const KAV_SETTINGS *s)
{
	if (!s || !s->databasesFolder) return E_INVALIDARG;
	char *oldBackup = xstrdup(g.backupFolder);
	free_settings();
	g.tempFolder = w2u(s->tempFolder, 1);
	g.basesFolder = w2u(s->databasesFolder, 1);
	g.licensingFolder = w2u(s->licensingFolder, 1);
	g.backupFolder = w2u(s->backupFolder, 1);
	g.activationCode = xstrdup(s->activationCode);
	g.disableBackup = s->disableBackup;
	g.callback = s->userCallback;
	if (s->updateSources && s->updateSourcesCount) {
		g.updateSources = calloc(s->updateSourcesCount, sizeof(char *));
		for (DWORD i = 0; i < s->updateSourcesCount; i++)
			if (s->updateSources[i].url) g.updateSources[g.updateSourcesCount++] = w2u(s->updateSources[i].url, 1);
	}
	/* The storage follows backupFolder unless kaveQBSetStoragePath chose another. */
	if (!g.storage || (oldBackup && !strcmp(g.storage, oldBackup))) {
		free(g.storage);
		g.storage = xstrdup(g.backupFolder);
	}
	free(oldBackup);
	mkdirs(g.basesFolder);
	if (g.tempFolder) mkdirs(g.tempFolder);
	if (g.backupFolder) mkdirs(g.backupFolder);
	return S_OK;
}

static DWORD kaveInitializeEx(KAV_SETTINGS *settings)
{
	pthread_mutex_lock(&g_lock);
	DWORD r = g.initialized ? S_FALSE : apply_settings(settings);
	if (r == S_OK) {
		eicar_init();
		g.initialized = 1;
		g.ksn.structSize = sizeof g.ksn;
	}
	pthread_mutex_unlock(&g_lock);
	return r;
}

static DWORD kaveSetSettings(KAV_SETTINGS *settings)
{
	pthread_mutex_lock(&g_lock);
	DWORD r = g.initialized ? apply_settings(settings) : E_UNEXPECTED;
	pthread_mutex_unlock(&g_lock);
	return r;
}

static int initialized(void)
{
	pthread_mutex_lock(&g_lock);
	int r = g.initialized;
	pthread_mutex_unlock(&g_lock);
	return r;
}

static DWORD kaveUnloadMonitor(DWORD type);
static DWORD kaveCancelAllScan(void);
static DWORD kaveWaitForAllScan(DWORD timeout);

static DWORD kaveUninitialize(void)
{
	if (!initialized()) return E_UNEXPECTED;
	kaveUnloadMonitor(FILE_MONITOR);
	kaveCancelAllScan();
	kaveWaitForAllScan(10000);
	pthread_mutex_lock(&g_lock);
	free_settings();
	free(g.proxyContext); free(g.proxyHost); free(g.proxyUser); free(g.proxyPassword);
	free(g.storage);
	active_scan *scans = g.scans;
	memset(&g, 0, sizeof g);
	g.scans = scans;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

/* Entries of <bases>/urls.deny: one host or URL a line, '#' starts a comment. */
static char **deny_list(const char *bases, size_t *n)
{
	*n = 0;
	char *path = bases ? join(bases, "urls.deny") : NULL;
	FILE *f = path ? fopen(path, "r") : NULL;
	free(path);
	if (!f) return NULL;
	char **list = NULL, line[4096];
	while (fgets(line, sizeof line, f)) {
		char *s = line, *e;
		while (*s == ' ' || *s == '\t') s++;
		for (e = s + strlen(s); e > s && strchr(" \t\r\n", e[-1]); e--);
		*e = 0;
		if (!*s || *s == '#') continue;
		list = realloc(list, (*n + 1) * sizeof *list);
		list[(*n)++] = strdup(s);
	}
	fclose(f);
	return list;
}

static void free_list(char **l, size_t n) { for (size_t i = 0; i < n; i++) free(l[i]); free(l); }

static DWORD kaveGetDatabasesInfo(KAV_DATABASES_INFO *info)
{
	if (!info) return E_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	char *bases = g.initialized ? xstrdup(g.basesFolder) : NULL;
	pthread_mutex_unlock(&g_lock);
	if (!bases) return E_UNEXPECTED;
	size_t n;
	free_list(deny_list(bases, &n), n);
	/* Date: the newest file of the bases folder; the built-in EICAR record dates from this library. */
	time_t newest = 0;
	Dl_info dl;
	struct stat st;
	if (dladdr((void *)kaveGetDatabasesInfo, &dl) && dl.dli_fname && stat(dl.dli_fname, &st) == 0) newest = st.st_mtime;
	DIR *d = opendir(bases);
	for (struct dirent *e; d && (e = readdir(d));) {
		char *p = join(bases, e->d_name);
		if (stat(p, &st) == 0 && S_ISREG(st.st_mode) && st.st_mtime > newest) newest = st.st_mtime;
		free(p);
	}
	if (d) closedir(d);
	free(bases);
	struct tm tm;
	localtime_r(&newest, &tm);
	info->numberOfViruses = 1 + n;
	info->y = tm.tm_year + 1900; info->mo = tm.tm_mon + 1; info->d = tm.tm_mday;
	info->h = tm.tm_hour; info->mi = tm.tm_min; info->s = tm.tm_sec;
	return S_OK;
}

/* A licence only from a *.key file in the licensing folder that states its expiry (YYYY-MM-DD). */
static DWORD kaveGetLicenseInfo(KAV_LICENSE_INFO *info)
{
	if (!info) return E_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	int init = g.initialized;
	char *folder = xstrdup(g.licensingFolder);
	pthread_mutex_unlock(&g_lock);
	if (!init) return E_UNEXPECTED;
	memset(info, 0, sizeof *info);
	DWORD r = KAV_E_LICENSE_EXPIRED_OR_MISSING;
	DIR *d = folder ? opendir(folder) : NULL;
	for (struct dirent *e; d && (e = readdir(d));) {
		size_t l = strlen(e->d_name);
		if (l < 5 || strcasecmp(e->d_name + l - 4, ".key")) continue;
		u2wbuf(e->d_name, info->KeyFileName, 256);
		char *p = join(folder, e->d_name), text[4096] = { 0 };
		FILE *f = fopen(p, "r");
		free(p);
		if (f) { fread(text, 1, sizeof text - 1, f); fclose(f); }
		for (char *q = text; *q; q++) {
			unsigned y, m, dd;
			if (sscanf(q, "%4u-%2u-%2u", &y, &m, &dd) == 3 && y > 1900 && m >= 1 && m <= 12 && dd >= 1 && dd <= 31) {
				info->expDateYear = y; info->expDateMonth = m; info->expDateDay = dd;
				time_t t = time(NULL);
				struct tm tm;
				localtime_r(&t, &tm);
				unsigned today = (tm.tm_year + 1900) * 10000 + (tm.tm_mon + 1) * 100 + tm.tm_mday;
				if (y * 10000 + m * 100 + dd >= today) r = S_OK;
				break;
			}
		}
		break;
	}
	if (d) closedir(d);
	free(folder);
	return r;
}

/* ---------- scanner ---------- */

static void put(DWORD *p, DWORD v) { if (p) *p = v; }

static DWORD kaveScanFile(const WCHAR *name, DWORD priority, DWORD scanning, DWORD cleaning, DWORD timeout, void *ctx, DWORD *objectId, DWORD *result)
{
	if (!initialized()) return E_UNEXPECTED;
	if (!name) return E_INVALIDARG;
	scan_ctx sc;
	scan_begin(&sc, cleaning, timeout, ctx, 1);
	put(objectId, sc.id);
	char *path = w2u(name, 1);
	struct stat st;
	int missing = stat(path, &st) != 0;
	DWORD res = scan_path(&sc, path, 1);
	DWORD ret = missing ? KAV_E_READ_ERROR : sc.timedOut ? KAV_E_TIMEOUT : S_OK;
	put(result, res);
	free(path);
	scan_end(&sc);
	return ret;
}

static DWORD kaveScanMemory(const void *mem, DWORD size, DWORD priority, DWORD scanning, DWORD cleaning, DWORD timeout, void *ctx, DWORD *objectId, DWORD *result)
{
	if (!initialized()) return E_UNEXPECTED;
	if (!mem && size) return E_INVALIDARG;
	scan_ctx sc;
	scan_begin(&sc, cleaning, timeout, ctx, 1);
	put(objectId, sc.id);
	put(result, scan_buffer(&sc, "memory", mem, size, 0));
	scan_end(&sc);
	return S_OK;
}

/* Host of a URL, lower case, without scheme, user, port or path. */
static void url_host(const char *url, char *host, size_t cap, const char **rest)
{
	const char *p = strstr(url, "://");
	p = p ? p + 3 : url;
	*rest = p;
	const char *at = strchr(p, '@'), *end = p + strcspn(p, "/?#");
	if (at && at < end) p = at + 1;
	size_t n = strcspn(p, ":/?#");
	if (n >= cap) n = cap - 1;
	for (size_t i = 0; i < n; i++) host[i] = (p[i] >= 'A' && p[i] <= 'Z') ? p[i] + 32 : p[i];
	host[n] = 0;
}

static int url_denied(char **list, size_t n, const char *url)
{
	char host[1024], ehost[1024];
	const char *rest, *erest;
	url_host(url, host, sizeof host, &rest);
	for (size_t i = 0; i < n; i++) {
		url_host(list[i], ehost, sizeof ehost, &erest);
		if (strpbrk(erest, "/?#")) {
			if (!strncasecmp(rest, erest, strlen(erest))) return 1;      /* a URL entry: prefix */
		} else {
			size_t hl = strlen(host), el = strlen(ehost);                /* a host entry: it or a subdomain */
			if (el && (!strcmp(host, ehost) || (hl > el && host[hl - el - 1] == '.' && !strcmp(host + hl - el, ehost)))) return 1;
		}
	}
	return 0;
}

static DWORD kaveCheckUrl(const WCHAR *url, DWORD priority, void *ctx, DWORD *objectId, DWORD *result)
{
	if (!initialized()) return E_UNEXPECTED;
	if (!url) return E_INVALIDARG;
	scan_ctx sc;
	scan_begin(&sc, KAV_SKIP, 0, ctx, 0);
	put(objectId, sc.id);
	pthread_mutex_lock(&g_lock);
	char *bases = xstrdup(g.basesFolder);
	pthread_mutex_unlock(&g_lock);
	size_t n;
	char **list = deny_list(bases, &n), *u = w2u(url, 0);
	DWORD res = R_CLEAN;
	if (url_denied(list, n, u)) {
		WCHAR threat[32];
		u2wbuf("Denied-URL", threat, 32);
		KAV_DETECT_INFO info = { sizeof info, KDT_MALICIOUS_URL, KDD_HIGH, threat };
		count(&g.detectedObjects);
		notify(&sc, EVENT_DETECT, u, &info);
		res = R_INFECTED;
	} else count(&g.cleanObjects);
	put(result, report(&sc, u, res));
	free_list(list, n);
	free(u);
	free(bases);
	scan_end(&sc);
	return S_OK;
}

static DWORD kaveWaitForAllScan(DWORD timeout)
{
	struct timespec until;
	clock_gettime(CLOCK_REALTIME, &until);
	until.tv_sec += timeout / 1000;
	until.tv_nsec += (timeout % 1000) * 1000000L;
	if (until.tv_nsec >= 1000000000L) { until.tv_sec++; until.tv_nsec -= 1000000000L; }
	DWORD r = S_OK;
	pthread_mutex_lock(&g_lock);
	while (g.scans && r == S_OK)
		if (timeout == 0xFFFFFFFFu) pthread_cond_wait(&g_idle, &g_lock);
		else if (pthread_cond_timedwait(&g_idle, &g_lock, &until) == ETIMEDOUT && g.scans) r = KAV_E_TIMEOUT;
	pthread_mutex_unlock(&g_lock);
	return r;
}

static DWORD kaveCancelAllScan(void)
{
	pthread_mutex_lock(&g_lock);
	for (active_scan *a = g.scans; a; a = a->next) a->cancel = 1;
	if (g.updating) g.updateCancel = 1;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveCancelScan(DWORD id)
{
	DWORD r = S_FALSE;
	pthread_mutex_lock(&g_lock);
	for (active_scan *a = g.scans; a; a = a->next)
		if (a->id == id) { a->cancel = 1; r = S_OK; }
	pthread_mutex_unlock(&g_lock);
	return r;
}

/* Kept for the updater; the stand-in downloads nothing, so they are only stored. */
static DWORD kaveRegisterProxySettings(const WCHAR *context, DWORD count, KAV_PROXY_SETTINGS *settings)
{
	if (!initialized()) return E_UNEXPECTED;
	if (count && !settings) return E_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	free(g.proxyContext); free(g.proxyHost); free(g.proxyUser); free(g.proxyPassword);
	g.proxyContext = w2u(context, 0);
	g.proxyHost = count ? w2u(settings->host, 0) : NULL;
	g.proxyUser = count ? w2u(settings->userName, 0) : NULL;
	g.proxyPassword = count ? w2u(settings->password, 0) : NULL;
	g.proxyPort = count ? settings->port : 0;
	g.proxyMethod = count ? settings->method : 0;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveSetKsnSettings(KAV_KSN_SETTINGS *s)
{
	if (!s) return E_INVALIDARG;
	if (!initialized()) return E_UNEXPECTED;
	pthread_mutex_lock(&g_lock);
	g.ksn = *s;
	g.ksn.structSize = sizeof g.ksn;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveGetKsnSettings(KAV_KSN_SETTINGS *s)
{
	if (!s) return E_INVALIDARG;
	if (!initialized()) return E_UNEXPECTED;
	pthread_mutex_lock(&g_lock);
	*s = g.ksn;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveEnableKSN(BOOL enable)
{
	if (!initialized()) return E_UNEXPECTED;
	pthread_mutex_lock(&g_lock);
	g.ksnEnabled = enable != 0;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveIsEnabledKSN(BOOL *enabled)
{
	if (!enabled) return E_INVALIDARG;
	if (!initialized()) return E_UNEXPECTED;
	pthread_mutex_lock(&g_lock);
	*enabled = g.ksnEnabled;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

/* No cloud here: with KSN on, the figures are this engine's own since it was initialized. */
static DWORD kaveGetKsnInfo(KAV_KSN_INFO *info)
{
	if (!info) return E_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	DWORD r = !g.initialized || !g.ksnEnabled ? E_UNEXPECTED : S_OK;
	if (r == S_OK) {
		memset(info, 0, sizeof *info);
		info->structSize = sizeof *info;
		u2wbuf("local", info->ksnRegion, 64);
		info->whiteApplications = g.cleanObjects;
		info->malwareApplications = g.detectedObjects;
		info->blockedThreats = g.removedObjects;
		info->responseTimestamp = (ULONGLONG)time(NULL);
	}
	pthread_mutex_unlock(&g_lock);
	return r;
}

static DWORD kaveEnableInprogressEvents(BOOL enable)
{
	pthread_mutex_lock(&g_lock);
	g.inprogress = enable != 0;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveIsEnabledInprogressEvents(BOOL *enabled)
{
	if (!enabled) return E_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	*enabled = g.inprogress;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static int copy_file(const char *from, const char *to)
{
	char *tmp;
	if (asprintf(&tmp, "%s.part", to) < 0) return -1;
	FILE *in = fopen(from, "rb"), *out = in ? fopen(tmp, "wb") : NULL;
	char buf[65536];
	size_t n;
	int ok = in && out;
	while (ok && (n = fread(buf, 1, sizeof buf, in)) > 0) ok = fwrite(buf, 1, n, out) == n;
	if (in) fclose(in);
	if (out && fclose(out)) ok = 0;
	if (ok) ok = rename(tmp, to) == 0;
	else unlink(tmp);
	free(tmp);
	return ok ? 0 : -1;
}

/* Copies the files of the first local update folder into the bases folder. */
static DWORD kaveUpdateDatabases(void)
{
	pthread_mutex_lock(&g_lock);
	if (!g.initialized || g.updating) {
		DWORD r = g.initialized ? KAV_E_UPDATE_IN_PROGRESS : E_UNEXPECTED;
		pthread_mutex_unlock(&g_lock);
		return r;
	}
	g.updating = 1;
	g.updateCancel = 0;
	char *bases = xstrdup(g.basesFolder), *src = NULL;
	for (DWORD i = 0; i < g.updateSourcesCount && !src; i++) {
		const char *s = g.updateSources[i];
		if (!strncasecmp(s, "file://", 7)) s += 7;
		struct stat st;
		if (!strstr(s, "://") && stat(s, &st) == 0 && S_ISDIR(st.st_mode)) src = strdup(s);
	}
	pthread_mutex_unlock(&g_lock);
	scan_ctx sc;
	scan_begin(&sc, KAV_SKIP, 0, NULL, 0);
	notify(&sc, EVENT_UPDATE_STARTED, NULL, NULL);
	DWORD r = S_OK;
	char **files = NULL;
	size_t n = 0;
	DIR *d = src ? opendir(src) : NULL;
	if (!d) r = KAV_E_DOWNLOAD_ERROR;
	for (struct dirent *e; d && (e = readdir(d));) {
		char *p = join(src, e->d_name);
		struct stat st;
		if (stat(p, &st) == 0 && S_ISREG(st.st_mode)) { files = realloc(files, (n + 1) * sizeof *files); files[n++] = strdup(e->d_name); }
		free(p);
	}
	if (d) closedir(d);
	int canceled = 0;
	for (size_t i = 0; i < n && r == S_OK && !canceled; i++) {
		char *from = join(src, files[i]), *to = join(bases, files[i]);
		if (copy_file(from, to)) r = KAV_E_WRITE_ERROR;
		free(from); free(to);
		DWORD pc = (DWORD)((i + 1) * 100 / n);
		DWORD cb = notify(&sc, EVENT_UPDATE_DOWNLOAD_PROGRESS, files[i], &pc);
		canceled = cb == CLBK_CANCEL_ALL || cb == CLBK_CANCEL_OBJECT || g.updateCancel;
	}
	if (canceled && r == S_OK) { notify(&sc, EVENT_UPDATE_CANCELED, NULL, NULL); r = S_FALSE; }
	else if (r == S_OK) notify(&sc, EVENT_UPDATE_COMPLETED, NULL, NULL);
	else notify(&sc, EVENT_UPDATE_FAILED, NULL, &r);
	free_list(files, n);
	free(src);
	free(bases);
	scan_end(&sc);
	pthread_mutex_lock(&g_lock);
	g.updating = 0;
	pthread_mutex_unlock(&g_lock);
	return r;
}

/* ---------- file monitor ---------- */

typedef struct {
	int ifd, stopfd;
	pthread_t thread;
	PFNCALLBACKW cb;
	void *ctx;
	DWORD cleaning, timeout, sizeLimitMB;
	char **roots;
	size_t nroots;
	int *wds;
	char **wdPaths;
	size_t nw;
	char **pending;        /* created, not yet closed after writing */
	uint64_t *pendingAt;
	size_t npending;
} monitor_t;

static monitor_t *g_monitor;
static pthread_mutex_t g_monitorLock = PTHREAD_MUTEX_INITIALIZER;

static uint32_t rd32(const void *p, size_t off) { uint32_t v; memcpy(&v, (const char *)p + off, 4); return v; }
static uint64_t rd64(const void *p, size_t off) { uint64_t v; memcpy(&v, (const char *)p + off, 8); return v; }

static void monitor_scan(monitor_t *m, const char *path)
{
	struct stat st;
	if (stat(path, &st) || !S_ISREG(st.st_mode)) return;
	if (m->sizeLimitMB && (uint64_t)st.st_size > (uint64_t)m->sizeLimitMB << 20) return;
	scan_ctx sc;
	scan_begin(&sc, m->cleaning, m->timeout, m->ctx, 0);
	sc.cb = m->cb;
	scan_one_file(&sc, path);
	scan_end(&sc);
}

/* Watches a folder and its subfolders; with scan set, also scans the files already there. */
static void monitor_add(monitor_t *m, const char *path, int scan)
{
	int wd = inotify_add_watch(m->ifd, path, IN_CLOSE_WRITE | IN_MOVED_TO | IN_CREATE | IN_ONLYDIR);
	if (wd < 0) return;
	m->wds = realloc(m->wds, (m->nw + 1) * sizeof *m->wds);
	m->wdPaths = realloc(m->wdPaths, (m->nw + 1) * sizeof *m->wdPaths);
	m->wds[m->nw] = wd;
	m->wdPaths[m->nw++] = strdup(path);
	DIR *d = opendir(path);
	for (struct dirent *e; d && (e = readdir(d));) {
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, "..")) continue;
		char *child = join(path, e->d_name);
		struct stat st;
		if (lstat(child, &st) == 0) {
			if (S_ISDIR(st.st_mode)) monitor_add(m, child, scan);
			else if (scan && S_ISREG(st.st_mode)) monitor_scan(m, child);
		}
		free(child);
	}
	if (d) closedir(d);
}

/* Drops path from the pending files (the entry's string is freed unless it is path itself). */
static void pending_take(monitor_t *m, const char *path)
{
	for (size_t i = 0; i < m->npending; i++)
		if (!strcmp(m->pending[i], path)) {
			if (m->pending[i] != path) free(m->pending[i]);
			m->pending[i] = m->pending[--m->npending];
			m->pendingAt[i] = m->pendingAt[m->npending];
			return;
		}
}

static const char *monitor_wd_path(monitor_t *m, int wd)
{
	for (size_t i = 0; i < m->nw; i++) if (m->wds[i] == wd) return m->wdPaths[i];
	return NULL;
}

static void *monitor_thread(void *arg)
{
	monitor_t *m = arg;
	char buf[64 * 1024] __attribute__((aligned(__alignof__(struct inotify_event))));
	struct pollfd fds[2] = { { m->ifd, POLLIN, 0 }, { m->stopfd, POLLIN, 0 } };
	for (;;) {
		if (poll(fds, 2, m->npending ? 250 : -1) < 0 && errno != EINTR) break;
		if (fds[1].revents) break;
		ssize_t len = fds[0].revents & POLLIN ? read(m->ifd, buf, sizeof buf) : 0;
		for (char *p = buf; len > 0 && p < buf + len;) {
			struct inotify_event *ev = (struct inotify_event *)p;
			p += sizeof *ev + ev->len;
			const char *dir = monitor_wd_path(m, ev->wd);
			if (!dir || !ev->len) continue;
			char *path = join(dir, ev->name);
			if (ev->mask & IN_ISDIR) {
				if (ev->mask & (IN_CREATE | IN_MOVED_TO)) monitor_add(m, path, 1);
			} else if (ev->mask & (IN_CLOSE_WRITE | IN_MOVED_TO)) {
				pending_take(m, path);
				monitor_scan(m, path);
			} else if (ev->mask & IN_CREATE) {
				m->pending = realloc(m->pending, (m->npending + 1) * sizeof *m->pending);
				m->pendingAt = realloc(m->pendingAt, (m->npending + 1) * sizeof *m->pendingAt);
				m->pendingAt[m->npending] = now_ms();
				m->pending[m->npending++] = path;
				path = NULL;
			}
			free(path);
		}
		/* A file created without a write that is closed (a hard link: Mono's File.Move) is
		 * scanned once it has been there a quarter of a second. */
		for (size_t i = 0; i < m->npending;)
			if (now_ms() - m->pendingAt[i] >= 250) {
				char *path = m->pending[i];
				pending_take(m, path);
				monitor_scan(m, path);
				free(path);
			} else i++;
	}
	return NULL;
}

static void monitor_free(monitor_t *m)
{
	for (size_t i = 0; i < m->nroots; i++) free(m->roots[i]);
	for (size_t i = 0; i < m->nw; i++) free(m->wdPaths[i]);
	for (size_t i = 0; i < m->npending; i++) free(m->pending[i]);
	free(m->roots); free(m->wds); free(m->wdPaths); free(m->pending); free(m->pendingAt);
	if (m->ifd >= 0) close(m->ifd);
	if (m->stopfd >= 0) close(m->stopfd);
	free(m);
}

/* KAV_FILE_MONITOR_SETTINGS2 as kave8.NET lays it out (see the top of the file). */
static monitor_t *monitor_new(const void *s, PFNCALLBACKW cb)
{
	monitor_t *m = calloc(1, sizeof *m);
	DWORD size = rd32(s, 0);
	m->cb = cb;
	m->cleaning = KAV_SKIP;
	m->ctx = (void *)(uintptr_t)rd64(s, 8);
	const char *include = NULL;
	if (size >= 42) {
		m->ctx = (void *)(uintptr_t)rd32(s, 8);
		m->cleaning = rd32(s, 16);
		m->timeout = rd32(s, 20);
		m->sizeLimitMB = rd32(s, 24);
		include = (const char *)(uintptr_t)(rd64(s, 32) & 0x0000FFFFFFFFFFFFull);
	}
	char *list = xstrdup(include && *include ? include : getenv("HOME"));
	for (char *save = NULL, *t = list ? strtok_r(list, ";", &save) : NULL; t; t = strtok_r(NULL, ";", &save)) {
		if (!*t) continue;
		m->roots = realloc(m->roots, (m->nroots + 1) * sizeof *m->roots);
		m->roots[m->nroots] = strdup(t);
		for (char *c = m->roots[m->nroots]; *c; c++) if (*c == '\\') *c = '/';
		m->nroots++;
	}
	free(list);
	m->ifd = inotify_init1(IN_NONBLOCK | IN_CLOEXEC);
	m->stopfd = eventfd(0, EFD_CLOEXEC);
	if (m->ifd < 0 || m->stopfd < 0) { monitor_free(m); return NULL; }
	for (size_t i = 0; i < m->nroots; i++) monitor_add(m, m->roots[i], 0);
	if (pthread_create(&m->thread, NULL, monitor_thread, m)) { monitor_free(m); return NULL; }
	return m;
}

static void monitor_stop(monitor_t *m)
{
	uint64_t one = 1;
	if (write(m->stopfd, &one, sizeof one) < 0) {}
	pthread_join(m->thread, NULL);
	monitor_free(m);
}

static DWORD kaveLoadMonitor(DWORD type, void *settings, PFNCALLBACKW cb)
{
	if (type != FILE_MONITOR) return E_NOTIMPL;
	if (!settings) return E_INVALIDARG;
	if (!initialized()) return E_UNEXPECTED;
	pthread_mutex_lock(&g_monitorLock);
	if (g_monitor) monitor_stop(g_monitor);
	g_monitor = monitor_new(settings, cb);
	DWORD r = g_monitor ? S_OK : E_FAIL;
	pthread_mutex_unlock(&g_monitorLock);
	return r;
}

static DWORD kaveUnloadMonitor(DWORD type)
{
	if (type != FILE_MONITOR) return E_NOTIMPL;
	pthread_mutex_lock(&g_monitorLock);
	DWORD r = g_monitor ? S_OK : S_FALSE;
	if (g_monitor) monitor_stop(g_monitor);
	g_monitor = NULL;
	pthread_mutex_unlock(&g_monitorLock);
	return r;
}

/* New settings for the running monitor: it restarts with them and the same callback. */
static DWORD kaveSetMonitorSettings(DWORD type, void *settings)
{
	if (type != FILE_MONITOR) return E_NOTIMPL;
	if (!settings) return E_INVALIDARG;
	pthread_mutex_lock(&g_monitorLock);
	DWORD r = E_UNEXPECTED;
	if (g_monitor) {
		PFNCALLBACKW cb = g_monitor->cb;
		monitor_stop(g_monitor);
		g_monitor = monitor_new(settings, cb);
		r = g_monitor ? S_OK : E_FAIL;
	}
	pthread_mutex_unlock(&g_monitorLock);
	return r;
}

/* ---------- backup storage (quarantine) ---------- */

static char *storage_path(void)
{
	pthread_mutex_lock(&g_lock);
	char *s = xstrdup(g.storage);
	pthread_mutex_unlock(&g_lock);
	return s;
}

static DWORD kaveQBSetStoragePath(const WCHAR *path)
{
	if (!path) return E_INVALIDARG;
	char *p = w2u(path, 1);
	mkdirs(p);
	pthread_mutex_lock(&g_lock);
	free(g.storage);
	g.storage = p;
	pthread_mutex_unlock(&g_lock);
	return S_OK;
}

static DWORD kaveQBGetStoragePath(WCHAR *buf, DWORD *size)
{
	if (!size) return E_INVALIDARG;
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	WCHAR *w = u2w(s);
	DWORD need = (DWORD)wlen(w) + 1, r = S_OK;
	if (!buf || *size < need) { r = E_INVALIDARG; *size = need; }
	else { memcpy(buf, w, need * sizeof(WCHAR)); *size = need - 1; }
	free(w);
	free(s);
	return r;
}

static DWORD kaveQBGetUsedSpace(ULONGLONG *used)
{
	if (!used) return E_INVALIDARG;
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	ULONGLONG total = 0, id;
	DIR *d = opendir(s);
	for (struct dirent *e; d && (e = readdir(d));) {
		if (!is_id_name(e->d_name, ".dat", &id) && !is_id_name(e->d_name, ".meta", &id)) continue;
		char *p = join(s, e->d_name);
		struct stat st;
		if (stat(p, &st) == 0) total += st.st_size;
		free(p);
	}
	if (d) closedir(d);
	free(s);
	*used = total;
	return S_OK;
}

static int cmp_id(const void *a, const void *b)
{
	ULONGLONG x = *(const ULONGLONG *)a, y = *(const ULONGLONG *)b;
	return x < y ? -1 : x > y;
}

/* Null ids asks for the count only; a buffer shorter than the count gets E_INVALIDARG and the count. */
static DWORD kaveQBGetIds(ULONGLONG *ids, DWORD *count)
{
	if (!count) return E_INVALIDARG;
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	ULONGLONG *all = NULL, id;
	DWORD n = 0;
	DIR *d = opendir(s);
	for (struct dirent *e; d && (e = readdir(d));)
		if (is_id_name(e->d_name, ".meta", &id)) { all = realloc(all, (n + 1) * sizeof *all); all[n++] = id; }
	if (d) closedir(d);
	free(s);
	if (n) qsort(all, n, sizeof *all, cmp_id);
	DWORD r = S_OK;
	if (ids && *count < n) r = E_INVALIDARG;
	else if (ids && n) memcpy(ids, all, n * sizeof *all);
	*count = n;
	free(all);
	return r;
}

static DWORD kaveQBGetObjectInfo(ULONGLONG id, KAV_QB_OBJECT_INFO *info)
{
	if (!info) return E_INVALIDARG;
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	qb_meta m;
	int ok = qb_read(s, id, &m) == 0;
	free(s);
	if (!ok) return E_INVALIDARG;
	memset(info, 0, sizeof *info);
	info->structSize = sizeof *info;
	u2wbuf(m.path, info->objectPath, 260);
	u2wbuf(m.threat, info->threatName, 256);
	info->objectSize = m.size;
	struct tm tm;
	localtime_r(&m.stored, &tm);
	info->y = tm.tm_year + 1900; info->mo = tm.tm_mon + 1; info->d = tm.tm_mday;
	info->h = tm.tm_hour; info->mi = tm.tm_min; info->s = tm.tm_sec;
	return S_OK;
}

static DWORD kaveQBDeleteObject(ULONGLONG id)
{
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	DWORD r = qb_remove(s, id) == 0 ? S_OK : E_INVALIDARG;
	free(s);
	return r;
}

/* Back to where it was, or to restorePath (a folder keeps the file's name); an existing file is
 * not overwritten. The object leaves the storage. */
static DWORD kaveQBRestoreObject(ULONGLONG id, const WCHAR *restorePath)
{
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	qb_meta m;
	size_t len = 0;
	unsigned char *data = qb_read(s, id, &m) == 0 ? qb_load(s, id, &len) : NULL;
	if (!data) { free(s); return E_INVALIDARG; }
	char *target = restorePath ? w2u(restorePath, 1) : strdup(m.path);
	struct stat st;
	if (stat(target, &st) == 0 && S_ISDIR(st.st_mode)) {
		const char *base = strrchr(m.path, '/');
		char *t = join(target, base ? base + 1 : m.path);
		free(target);
		target = t;
	}
	char *slash = strrchr(target, '/');
	if (slash && slash != target) { *slash = 0; mkdirs(target); *slash = '/'; }
	DWORD r = KAV_E_WRITE_ERROR;
	int fd = open(target, O_WRONLY | O_CREAT | O_EXCL | O_CLOEXEC, 0644);
	if (fd >= 0) {
		int ok = write(fd, data, len) == (ssize_t)len;
		if (close(fd) || !ok) unlink(target);
		else { r = S_OK; qb_remove(s, id); }
	}
	free(target);
	free(data);
	free(s);
	return r;
}

static DWORD kaveQBRescanObject(ULONGLONG id, DWORD priority, DWORD scanning, DWORD cleaning, DWORD timeout, void *ctx, DWORD *result)
{
	if (!initialized()) return E_UNEXPECTED;
	char *s = storage_path();
	if (!s) return E_UNEXPECTED;
	qb_meta m;
	size_t len = 0;
	unsigned char *data = qb_read(s, id, &m) == 0 ? qb_load(s, id, &len) : NULL;
	free(s);
	if (!data) return E_INVALIDARG;
	scan_ctx sc;
	scan_begin(&sc, cleaning, timeout, ctx, 1);
	put(result, scan_buffer(&sc, m.path, data, len, id));
	scan_end(&sc);
	free(data);
	return S_OK;
}

/* ---------- critical areas ---------- */

static void scan_list(scan_ctx *sc, const char **paths, size_t n)
{
	for (size_t i = 0; i < n && !cancelled(sc); i++) {
		struct stat st;
		if (paths[i] && stat(paths[i], &st) == 0) scan_path(sc, paths[i], 1);
	}
}

/* SYSTEM_MEMORY: the images of the running processes; BOOT_SECTORS: the first sector of each disk;
 * STARTUP_OBJECTS / STARTUP_QSCAN: the autostart folders and shell start files. */
static DWORD kaveScanCriticalArea(int area, DWORD priority, DWORD scanning, DWORD cleaning, DWORD timeout, void *ctx, DWORD *objectId, DWORD *result)
{
	if (!initialized()) return E_UNEXPECTED;
	if (area < 0 || area > 3) return E_INVALIDARG;
	scan_ctx sc;
	scan_begin(&sc, cleaning, timeout, ctx, 1);
	put(objectId, sc.id);
	if (area == 0) {
		char **seen = NULL;
		size_t n = 0;
		DIR *d = opendir("/proc");
		for (struct dirent *e; d && (e = readdir(d));) {
			char link[300], exe[4096];
			if (e->d_name[0] < '1' || e->d_name[0] > '9') continue;
			snprintf(link, sizeof link, "/proc/%s/exe", e->d_name);
			ssize_t l = readlink(link, exe, sizeof exe - 1);
			if (l <= 0) continue;
			exe[l] = 0;
			size_t i = 0;
			while (i < n && strcmp(seen[i], exe)) i++;
			if (i == n) { seen = realloc(seen, (n + 1) * sizeof *seen); seen[n++] = strdup(exe); }
		}
		if (d) closedir(d);
		scan_list(&sc, (const char **)seen, n);
		free_list(seen, n);
	} else if (area == 1) {
		DIR *d = opendir("/sys/block");
		for (struct dirent *e; d && (e = readdir(d)) && !cancelled(&sc);) {
			if (e->d_name[0] == '.' || !strncmp(e->d_name, "loop", 4) || !strncmp(e->d_name, "ram", 3) || !strncmp(e->d_name, "zram", 4)) continue;
			char dev[300];
			unsigned char sector[512];
			snprintf(dev, sizeof dev, "/dev/%s", e->d_name);
			if (notify(&sc, EVENT_OBJECT_BEGIN, dev, NULL) == CLBK_CANCEL_ALL) { sc.stop = 1; break; }
			int fd = open(dev, O_RDONLY | O_CLOEXEC);
			ssize_t got = fd >= 0 ? read(fd, sector, sizeof sector) : -1;
			if (fd >= 0) close(fd);
			if (got < 0) { report_error(&sc, dev, 5); report(&sc, dev, R_ACCESSDENIED); continue; }
			if (memmem(sector, got, g_eicar, sizeof g_eicar)) {
				DWORD cleaning = sc.cleaning;
				sc.cleaning = KAV_SKIP; /* a boot sector is reported, never deleted */
				report(&sc, dev, on_detect(&sc, dev, NULL, NULL, 0, 0));
				sc.cleaning = cleaning;
			} else { count(&g.cleanObjects); notify(&sc, EVENT_OK, dev, NULL); report(&sc, dev, R_CLEAN); }
		}
		if (d) closedir(d);
	} else {
		const char *home = getenv("HOME");
		char *h[4] = { 0 };
		if (home) {
			h[0] = join(home, ".config/autostart"); h[1] = join(home, ".config/systemd/user");
			h[2] = join(home, ".profile"); h[3] = join(home, ".bashrc");
		}
		const char *paths[] = { h[0], h[1], h[2], h[3], "/etc/xdg/autostart", "/etc/systemd/system", "/etc/init.d",
			"/etc/profile", "/etc/profile.d", "/etc/rc.local", "/etc/crontab", "/etc/cron.d" };
		scan_list(&sc, paths, sizeof paths / sizeof *paths);
		for (int i = 0; i < 4; i++) free(h[i]);
	}
	put(result, aggregate(&sc));
	DWORD r = sc.timedOut ? KAV_E_TIMEOUT : S_OK;
	scan_end(&sc);
	return r;
}

/* ---------- not implemented: no job of the service calls these ---------- */

static DWORD notimpl(void) { return E_NOTIMPL; }
static DWORD kaveInitializeExA(void *s) { return notimpl(); }
static DWORD kaveSetSettingsA(void *s) { return notimpl(); }
static DWORD kaveLoadMonitorA(DWORD t, void *s, void *cb) { return notimpl(); }
static DWORD kaveGetMonitorSettings(DWORD t, void *s, BOOL alloc) { return notimpl(); }
static DWORD kaveScanFileEx(const WCHAR *n, void *x, DWORD p, DWORD sm, DWORD cm, DWORD t, void *c, DWORD *id, DWORD *r) { return notimpl(); }
static DWORD kaveScanMemoryEx(const void *m, DWORD sz, void *x, DWORD p, DWORD sm, DWORD cm, DWORD t, void *c, DWORD *id, DWORD *r) { return notimpl(); }
static DWORD kaveCheckUrlEx(const WCHAR *u, void *x, DWORD p, void *c, DWORD *id, DWORD *r) { return notimpl(); }
static DWORD kaveQBRescanObjectEx(ULONGLONG id, void *x, DWORD p, DWORD sm, DWORD cm, DWORD t, void *c, DWORD *r) { return notimpl(); }
static DWORD kaveEnableAutoReload(BOOL e) { return notimpl(); }
static DWORD kaveIsEnabledAutoReload(BOOL *e) { return notimpl(); }
static DWORD kaveSetEventFirstBytesBufferSize(DWORD s) { return notimpl(); }
static DWORD kaveGetEventFirstBytesBufferSize(DWORD *s) { return notimpl(); }
static DWORD kaveSetMonitorPorts(DWORD t, const DWORD *p, DWORD n) { return notimpl(); }
static DWORD kaveAddMonitorPorts(DWORD t, const DWORD *p, DWORD n) { return notimpl(); }
static DWORD kaveRemoveMonitorPorts(DWORD t, const DWORD *p, DWORD n) { return notimpl(); }
static DWORD kaveGetMonitorPorts(DWORD t, DWORD *p, DWORD *n) { return notimpl(); }
static DWORD kaveAddTrustedProcess(const WCHAR *p, DWORD f) { return notimpl(); }
static DWORD kaveRemoveTrustedProcess(const WCHAR *p) { return notimpl(); }
static DWORD kaveRemoveAllTrustedProcesses(void) { return notimpl(); }
static DWORD kaveSetCallbackInterval(DWORD i) { return notimpl(); }
static DWORD kaveGetCallbackInterval(DWORD *i) { return notimpl(); }
static DWORD kaveSetMaxDepth(DWORD d) { return notimpl(); }
static DWORD kaveGetMaxDepth(DWORD *d) { return notimpl(); }
static DWORD kavePreventInfectionOnShutdown(BOOL e) { return notimpl(); }
static DWORD kaveRegisterPassword(const WCHAR *p) { return notimpl(); }

/* ---------- the export names kavsdk8l3.Wrapper resolves ---------- */

KAV_EXPORT(kavef52, kaveInitializeEx)
KAV_EXPORT(kavef53, kaveInitializeExA)
KAV_EXPORT(kavef03, kaveUninitialize)
KAV_EXPORT(kavef14, kaveGetDatabasesInfo)
KAV_EXPORT(kavef12, kaveGetLicenseInfo)
KAV_EXPORT(kavef04, kaveScanFile)
KAV_EXPORT(kavef77, kaveScanFileEx)
KAV_EXPORT(kavef07, kaveScanMemory)
KAV_EXPORT(kavef81, kaveScanMemoryEx)
KAV_EXPORT(kavef75, kaveCheckUrl)
KAV_EXPORT(kavef103, kaveCheckUrlEx)
KAV_EXPORT(kavef30, kaveWaitForAllScan)
KAV_EXPORT(kavef31, kaveCancelAllScan)
KAV_EXPORT(kavef32, kaveCancelScan)
KAV_EXPORT(kavef38, kaveEnableAutoReload)
KAV_EXPORT(kavef39, kaveIsEnabledAutoReload)
KAV_EXPORT(kavef86, kaveRegisterProxySettings)
KAV_EXPORT(kavef87, kaveSetKsnSettings)
KAV_EXPORT(kavef88, kaveGetKsnSettings)
KAV_EXPORT(kavef90, kaveEnableKSN)
KAV_EXPORT(kavef91, kaveIsEnabledKSN)
KAV_EXPORT(kavef202, kaveSetEventFirstBytesBufferSize)
KAV_EXPORT(kavef203, kaveGetEventFirstBytesBufferSize)
KAV_EXPORT(kavef204, kaveEnableInprogressEvents)
KAV_EXPORT(kavef205, kaveIsEnabledInprogressEvents)
KAV_EXPORT(kavef300, kaveSetSettings)
KAV_EXPORT(kavef301, kaveSetSettingsA)
KAV_EXPORT(kavef302, kaveUpdateDatabases)
KAV_EXPORT(kavef33, kaveLoadMonitor)
KAV_EXPORT(kavef34, kaveLoadMonitorA)
KAV_EXPORT(kavef35, kaveUnloadMonitor)
KAV_EXPORT(kavef36, kaveSetMonitorSettings)
KAV_EXPORT(kavef37, kaveGetMonitorSettings)
KAV_EXPORT(kavef97, kaveSetMonitorPorts)
KAV_EXPORT(kavef98, kaveAddMonitorPorts)
KAV_EXPORT(kavef99, kaveRemoveMonitorPorts)
KAV_EXPORT(kavef100, kaveGetMonitorPorts)
KAV_EXPORT(kavef44, kaveAddTrustedProcess)
KAV_EXPORT(kavef46, kaveRemoveTrustedProcess)
KAV_EXPORT(kavef89, kaveRemoveAllTrustedProcesses)
KAV_EXPORT(kavef55, kaveQBSetStoragePath)
KAV_EXPORT(kavef57, kaveQBGetStoragePath)
KAV_EXPORT(kavef59, kaveQBGetUsedSpace)
KAV_EXPORT(kavef60, kaveQBGetIds)
KAV_EXPORT(kavef61, kaveQBGetObjectInfo)
KAV_EXPORT(kavef63, kaveQBRescanObject)
KAV_EXPORT(kavef64, kaveQBDeleteObject)
KAV_EXPORT(kavef65, kaveQBRestoreObject)
KAV_EXPORT(kavef83, kaveQBRescanObjectEx)
KAV_EXPORT(kavef206, kaveSetCallbackInterval)
KAV_EXPORT(kavef207, kaveGetCallbackInterval)
KAV_EXPORT(kavef200, kaveSetMaxDepth)
KAV_EXPORT(kavef201, kaveGetMaxDepth)
KAV_EXPORT(kavef08, kaveScanCriticalArea)
KAV_EXPORT(kavef107, kavePreventInfectionOnShutdown)
KAV_EXPORT(kavef110, kaveGetKsnInfo)
KAV_EXPORT(kavef51, kaveRegisterPassword)
