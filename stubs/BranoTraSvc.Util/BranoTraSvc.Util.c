/*
 * Stand-in for BranoTraSvc.Util.dll, the audio driver's native library, which can't be had off the
 * machine the driver is installed on. It exports the functions that SydaRex calls (CalmeVo,
 * BranoTraEventLog, RegistryHelper, DriverHelper) over plain device state: per endpoint factor a
 * volume, a mute and an active flag, channel mode, per-channel volume, AGC and ear protection, and
 * a small in-memory registry. A Set is seen by the next Get. Every int function returns 0 for
 * success, as the bridge expects.
 *
 * Built by SydaRex.Util.csproj into libBranoTraSvc.Util.so, which Mono loads for
 * DllImport("BranoTraSvc.Util.dll"). Log lines go to the file named by SYDAREX_LOG (stderr when
 * unset). SYDAREX_RESET_AUDIOSVC, when set, is the flag SupportResetAudioSvc reports (else 1).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERR (-1)
#define FACTORS 16
#define CHANNELS 8
#define REG_ENTRIES 64
#define TEXT 512

typedef uint16_t wchar16;

/* Endpoint factors 4 (headphone), 6 (speaker) and 8 (microphone) are plugged. */
static int ep_active[FACTORS] = { 0, 0, 0, 0, 1, 0, 1, 0, 1 };
static int ep_volume[FACTORS] = { 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50, 50 };
static int ep_mute[FACTORS];
static float ch_volume[FACTORS][CHANNELS];
static int ch_volume_set[FACTORS][CHANNELS];

static int channel_mode = 1;          /* Stereo */
static int channel_mode_support = 31; /* Stereo, 3.1 A, 3.1 B, 5.1, 4 channel */
static int agc_enabled;
static int unmute_enabled;
static int apo_disabled;
static int epv_status;
static int epv_volume = 30;

static int valid_factor(int factor) { return factor >= 0 && factor < FACTORS; }

static void to_utf8(const wchar16 *src, char *dst, size_t size)
{
    size_t n = 0;
    if (src == NULL) { dst[0] = 0; return; }
    for (; *src && n + 4 < size; src++) {
        uint32_t c = *src;
        if (c >= 0xD800 && c < 0xDC00 && src[1] >= 0xDC00 && src[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (src[1] - 0xDC00);
            src++;
        }
        if (c < 0x80) dst[n++] = (char)c;
        else if (c < 0x800) { dst[n++] = (char)(0xC0 | (c >> 6)); dst[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { dst[n++] = (char)(0xE0 | (c >> 12)); dst[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); dst[n++] = (char)(0x80 | (c & 0x3F)); }
        else { dst[n++] = (char)(0xF0 | (c >> 18)); dst[n++] = (char)(0x80 | ((c >> 12) & 0x3F)); dst[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); dst[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    dst[n] = 0;
}

static void write_log(int level, const char *function, int line, const char *msg)
{
    const char *path = getenv("SYDAREX_LOG");
    FILE *out = (path && *path) ? fopen(path, "a") : NULL;
    fprintf(out ? out : stderr, "%d %s:%d %s\n", level, function, line, msg);
    if (out) fclose(out);
}

/* ---- logging ---- */
void NortazoFileLogMsg(int level, const wchar16 *function, int lineNum, const wchar16 *msg)
{
    char f[TEXT], m[4 * TEXT];
    to_utf8(function, f, sizeof f);
    to_utf8(msg, m, sizeof m);
    write_log(level, f, lineNum, m);
}

void LogMsgToEvt(int level, const wchar16 *eventMsg)
{
    char m[4 * TEXT];
    to_utf8(eventMsg, m, sizeof m);
    write_log(level, "LogMsgToEvt", 0, m);
}

/* ---- registry ---- */
struct reg_entry { int used, hive, is_string; char key[TEXT], name[TEXT], text[TEXT]; uint32_t number; };
static struct reg_entry reg[REG_ENTRIES];

static struct reg_entry *reg_find(int hive, const char *key, const char *name, int create)
{
    int i;
    for (i = 0; i < REG_ENTRIES; i++)
        if (reg[i].used && reg[i].hive == hive && strcmp(reg[i].key, key) == 0 && strcmp(reg[i].name, name) == 0)
            return &reg[i];
    if (!create) return NULL;
    for (i = 0; i < REG_ENTRIES; i++)
        if (!reg[i].used) {
            memset(&reg[i], 0, sizeof reg[i]);
            reg[i].used = 1; reg[i].hive = hive;
            strcpy(reg[i].key, key); strcpy(reg[i].name, name);
            return &reg[i];
        }
    return NULL;
}

/* A key is held as an entry with an empty value name. */
int CreateKey(int hive, const wchar16 *key)
{
    char k[TEXT];
    to_utf8(key, k, sizeof k);
    return reg_find(hive, k, "", 1) ? 0 : ERR;
}

int KeyExists(int hive, const wchar16 *key)
{
    char k[TEXT];
    int i;
    to_utf8(key, k, sizeof k);
    for (i = 0; i < REG_ENTRIES; i++)
        if (reg[i].used && reg[i].hive == hive && strcmp(reg[i].key, k) == 0) return 1;
    return 0;
}

static struct reg_entry *reg_value(int hive, const wchar16 *key, const wchar16 *valueName, int create)
{
    char k[TEXT], n[TEXT];
    to_utf8(key, k, sizeof k);
    to_utf8(valueName, n, sizeof n);
    if (create) reg_find(hive, k, "", 1);
    return reg_find(hive, k, n, create);
}

int WriteRegistryInt32(int hive, const wchar16 *key, const wchar16 *valueName, uint32_t value)
{
    struct reg_entry *e = reg_value(hive, key, valueName, 1);
    if (!e) return ERR;
    e->is_string = 0; e->number = value;
    return 0;
}

int WriteRegistryString(int hive, const wchar16 *key, const wchar16 *valueName, const wchar16 *value)
{
    struct reg_entry *e = reg_value(hive, key, valueName, 1);
    if (!e) return ERR;
    e->is_string = 1; to_utf8(value, e->text, sizeof e->text);
    return 0;
}

int ReadRegistryInt32(int hive, const wchar16 *key, const wchar16 *valueName, uint32_t *value)
{
    struct reg_entry *e = reg_value(hive, key, valueName, 0);
    if (!e || e->is_string) return ERR;
    *value = e->number;
    return 0;
}

int ReadRegistryString(int hive, const wchar16 *key, const wchar16 *valueName, wchar16 *value, uint32_t valueLen)
{
    struct reg_entry *e = reg_value(hive, key, valueName, 0);
    uint32_t i;
    if (!e || !e->is_string || value == NULL || valueLen == 0) return ERR;
    /* Plain ASCII copy back into the caller's UTF-16 buffer. */
    for (i = 0; i + 1 < valueLen && e->text[i]; i++) value[i] = (unsigned char)e->text[i];
    value[i] = 0;
    return 0;
}

/* ---- endpoints ---- */
int IsEndpointActive(int factor, int *active)
{
    if (!valid_factor(factor)) return ERR;
    *active = ep_active[factor];
    return 0;
}

int GetVolume(int factor, int *volume)
{
    if (!valid_factor(factor)) return ERR;
    *volume = ep_volume[factor];
    return 0;
}

int SetVolume(int factor, int volume)
{
    if (!valid_factor(factor)) return ERR;
    ep_volume[factor] = volume;
    return 0;
}

int GetMute(int factor, int *mute)
{
    if (!valid_factor(factor)) return ERR;
    *mute = ep_mute[factor];
    return 0;
}

int SetMute(int factor, int mute)
{
    if (!valid_factor(factor)) return ERR;
    ep_mute[factor] = mute;
    return 0;
}

/* The device holds no default level of its own, so 0 is reported. */
int GetDefaultVol(int endpointEx, int *vol)
{
    if (!valid_factor(endpointEx)) return ERR;
    *vol = 0;
    return 0;
}

/* The app sends 0..100; the device reports 0.0..1.0. A channel never set is at full level. */
int SetChannelVolumn(int factor, int chNum, float volume)
{
    if (!valid_factor(factor) || chNum < 0 || chNum >= CHANNELS) return ERR;
    ch_volume[factor][chNum] = volume / 100.0f;
    ch_volume_set[factor][chNum] = 1;
    return 0;
}

int GetChannelVolume(int factor, int chNum, float *volume)
{
    if (!valid_factor(factor) || chNum < 0 || chNum >= CHANNELS) return ERR;
    *volume = ch_volume_set[factor][chNum] ? ch_volume[factor][chNum] : 1.0f;
    return 0;
}

/* ---- channel mode and capabilities ---- */
int SupportMultiChannelModeSelection(int *support) { *support = channel_mode_support; return 0; }
int GetChannelMode(int *modeType) { *modeType = channel_mode; return 0; }
int SetChannelMode(int modeType) { channel_mode = modeType; return 0; }
int GetUwpShowFourChannelSupported(int *support) { *support = 1; return 0; }
/* 4: every language the app knows. */
int SupportLanguage(int *support) { *support = 4; return 0; }

int SupportResetAudioSvc(int *support)
{
    const char *flag = getenv("SYDAREX_RESET_AUDIOSVC");
    *support = (flag && *flag) ? atoi(flag) : 1;
    return 0;
}

int GetDriverVersion(char *version)
{
    strcpy(version, "1.0.0.0");
    return 0;
}

int SvcGetSDCASupported(int *support) { *support = 1; return 0; }
int SetDefaultAPOStatus(int disable) { apo_disabled = disable; return 0; }
int SetRotation(void) { return 0; }

/* ---- AGC ---- */
int EnableAGC(int *enable) { agc_enabled = *enable; return 0; }

/* ---- jacks and lines ---- */
/* No jack or volume event ever happens here, so the window and callback are not kept. */
int InitializeJackCtl(void *windowHandle, void *statusChange) { (void)windowHandle; (void)statusChange; return 0; }
int UnInitializeJackCtl(void) { return 0; }
int InitializeLineCtl(void *windowHandle) { (void)windowHandle; return 0; }
int UnInitializeLineCtl(void) { return 0; }
int InitializeMicCall(void *windowHandle) { (void)windowHandle; return 0; }
int RegisterVolumeChangedCallback(void *callback) { (void)callback; return 0; }

/* Headphone (JackType 2) on port 4, as the endpoints above hold it plugged. */
int GetJackTypeFromDrv(int *type) { *type = 2; return 0; }
int GetActiveJackTypeFromOS(int *activeType) { *activeType = 2; return 0; }
int GetPluggedJackPort(int *port) { *port = 4; return 0; }
int SupportUAJ(int *support) { *support = 1; return 0; }
int GetRetryCount(int *count) { *count = 3; return 0; }
int EnableUnmute(int *enable) { unmute_enabled = *enable; return 0; }
int SupportFastPlugAndUnplug(int *support) { *support = 0; return 0; }

/* ---- ear protection ---- */
int SupportEarProtection(int *support) { *support = 1; return 0; }
int GetEarProtectionDefaultVol(int *volume) { *volume = epv_volume; return 0; }
void SetEPVStatus(int enable) { epv_status = enable; }
void SetSecurityEPV(int volume) { epv_volume = volume; }
