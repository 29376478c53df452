/*
 * Stand-in for the native sound driver library "SndDrv" (libSndDrv.so) that src/SndDrv.cs binds
 * with [DllImport("SndDrv")]: a streaming/memory sound engine with BGM, SE and voice. No sound is decoded or
 * played. It keeps only the state the game polls or would see: initialised or not, the sounds loaded into each
 * memory bank (SdMemLoadBankCnt), which stream handles are playing (SdAtHandleStatus), pause and volumes.
 * A sound file that cannot be read does not load or start (-1), as with the real driver. A started stream is
 * reported playing until it is stopped: with no decoding there is no end of the sound to reach.
 * Strings arrive as UTF-8 const char* (the .NET default on Linux).
 */
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define BANKS 8
#define HANDLES 16
#define GROUPS 16

static int initialized;
static int paused;
static int master_volume = 100;
static int group_volume[GROUPS];
static int group_mute[GROUPS];

static char **bank_paths[BANKS]; /* the loaded sounds of each bank */
static int bank_size[BANKS];
static int bank_cnt[BANKS];      /* load count (SdMemLoadBankCntClear zeroes it, the sounds stay loaded) */

static int at_playing[HANDLES];  /* 0 stopped, 1 playing, 2 paused */
static int str_playing;
static int next_se_id;

static int readable(const char *path) { return path != NULL && access(path, R_OK) == 0; }
static int bank_ok(int bank) { return bank >= 0 && bank < BANKS; }
static int handle_ok(int h) { return h >= 0 && h < HANDLES; }

static int loaded_anywhere(const char *path)
{
	for (int b = 0; b < BANKS; b++)
		for (int i = 0; i < bank_size[b]; i++)
			if (strcmp(bank_paths[b][i], path) == 0) return 1;
	return 0;
}

int SdMemUnLoadBankAll(int bank)
{
	if (!bank_ok(bank)) return -1;
	for (int i = 0; i < bank_size[bank]; i++) free(bank_paths[bank][i]);
	free(bank_paths[bank]);
	bank_paths[bank] = NULL;
	bank_size[bank] = 0;
	bank_cnt[bank] = 0;
	return 0;
}

int SndQuit(void);

/* Starts the driver afresh: what an earlier run in the same process loaded or played is gone. */
int SndInit(int mode)
{
	(void)mode;
	SndQuit();
	for (int g = 0; g < GROUPS; g++) { group_volume[g] = 100; group_mute[g] = 0; }
	master_volume = 100;
	initialized = 1;
	return 0;
}

int SndQuit(void)
{
	for (int b = 0; b < BANKS; b++) SdMemUnLoadBankAll(b);
	memset(at_playing, 0, sizeof at_playing);
	str_playing = 0;
	paused = 0;
	initialized = 0;
	return 0;
}

/* Loads one sound into a bank; returns its slot in the bank, or -1. Each load counts once. */
int SdMemLoadBank(int bank, const char *path)
{
	if (!initialized || !bank_ok(bank) || !readable(path)) return -1;
	char **grown = realloc(bank_paths[bank], (bank_size[bank] + 1) * sizeof(char *));
	if (grown == NULL) return -1;
	bank_paths[bank] = grown;
	grown[bank_size[bank]] = strdup(path);
	bank_cnt[bank]++;
	return bank_size[bank]++;
}

int SdMemUnLoadBank(int bank, const char *path)
{
	if (!bank_ok(bank) || path == NULL) return -1;
	for (int i = 0; i < bank_size[bank]; i++)
	{
		if (strcmp(bank_paths[bank][i], path) != 0) continue;
		free(bank_paths[bank][i]);
		bank_paths[bank][i] = bank_paths[bank][--bank_size[bank]];
		if (bank_cnt[bank] > 0) bank_cnt[bank]--;
		return 0;
	}
	return -1;
}

int SdMemLoadBankCnt(int mp_idx) { return bank_ok(mp_idx) ? bank_cnt[mp_idx] : 0; }

void SdMemLoadBankCntClear(int mp_idx) { if (bank_ok(mp_idx)) bank_cnt[mp_idx] = 0; }

/* The sound tables (sddata / wvdata csv): registered when readable. */
int SdDataParam(const char *path) { return initialized && readable(path) ? 0 : -1; }
int SdWaveParam(const char *path) { return initialized && readable(path) ? 0 : -1; }

/* An SE plays from a loaded sound; returns its id for SdMemStopPrm, or -1. */
int SdMemStartPrm(int sp_idx, const char *path, const char *vari, int msec, int vol, int pan, int loop, int grp,
	int ctl, int duc, int pitch)
{
	(void)sp_idx; (void)vari; (void)msec; (void)vol; (void)pan; (void)loop; (void)grp; (void)ctl; (void)duc; (void)pitch;
	if (!initialized || path == NULL || !loaded_anywhere(path)) return -1;
	return ++next_se_id;
}

void SdMemStopPrm(int sp_idx, int str_id, int msec) { (void)sp_idx; (void)str_id; (void)msec; }
void SdMemStopPrmAll(int fade) { (void)fade; }
void SdMemStopPrmPath(const char *path, int fade) { (void)path; (void)fade; }

/* A stream on handle at_idx; returns at_idx, or -1 when the file cannot be read. */
int SdAtStartPrm(int at_idx, const char *path, const char *vari, int msec, int vol, int pan, int loop, int grp, int ctl,
	int duc, int proc, int addr_idx, int ls, int le, int ln, int total_byte, const char *pack_path, int pack_idx)
{
	(void)vari; (void)msec; (void)vol; (void)pan; (void)loop; (void)grp; (void)ctl; (void)duc; (void)proc;
	(void)addr_idx; (void)ls; (void)le; (void)ln; (void)total_byte; (void)pack_path; (void)pack_idx;
	if (!handle_ok(at_idx)) return -1;
	at_playing[at_idx] = 0;
	if (!initialized || !readable(path)) return -1;
	at_playing[at_idx] = 1;
	return at_idx;
}

void SdAtStopPrm(int at_idx, int msec) { (void)msec; if (handle_ok(at_idx)) at_playing[at_idx] = 0; }

void SdAtPause(int at_idx, int on_off)
{
	if (handle_ok(at_idx) && at_playing[at_idx] != 0) at_playing[at_idx] = on_off ? 2 : 1;
}

void SdAtSetPan(int at_idx, int pan) { (void)at_idx; (void)pan; }

/* 0 stopped, 1 playing, 2 paused (the whole driver paused by SdPause counts as paused). */
int SdAtHandleStatus(int at_idx)
{
	if (!handle_ok(at_idx) || at_playing[at_idx] == 0) return 0;
	return paused ? 2 : at_playing[at_idx];
}

int SdStrStartPrm(int mp_idx, const char *path, const char *vari, int msec, int vol, int pan, int loop, int grp,
	int ctl, int duc)
{
	(void)mp_idx; (void)vari; (void)msec; (void)vol; (void)pan; (void)loop; (void)grp; (void)ctl; (void)duc;
	str_playing = initialized && readable(path);
	return str_playing ? 0 : -1;
}

int SdStrStatus(void) { return str_playing ? (paused ? 2 : 1) : 0; }
void SdStrStopPrm(int mp_idx, int ms) { (void)mp_idx; (void)ms; str_playing = 0; }

void SdPause(int on_off) { paused = on_off != 0; }

int SdSetGrpVol(int grp, int volume)
{
	if (grp < 0 || grp >= GROUPS) return -1;
	group_volume[grp] = volume;
	return 0;
}

int SdSetGrpVolMute(int grp, int on_off)
{
	if (grp < 0 || grp >= GROUPS) return -1;
	group_mute[grp] = on_off != 0;
	return 0;
}

void SdSetMasterVolume(int volume) { master_volume = volume; }
