/*
 * Stand-in for Windows' winmm.dll MCI string interface, so that Player's Mp3 class can run
 * under Mono on Linux. Built into libwinmm.so, it answers the commands Mp3 sends to an
 * "mpegvideo" device: the file's length comes from its MPEG audio frames (read by libmpg123),
 * and the position is timed with a monotonic clock. It plays no sound.
 */
#include <mpg123.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

#define MCIERR_UNRECOGNIZED_COMMAND 261
#define MCIERR_INVALID_DEVICE_NAME 263
#define MCIERR_FILE_NOT_FOUND 275

static struct
{
    int open, playing;
    char alias[64];
    long long length, held, started;
} dev;

static long long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000LL + t.tv_nsec / 1000000;
}

/* Where play started plus the time passed since, never past the length. */
static long long position(void)
{
    long long p = dev.held + (dev.playing ? now_ms() - dev.started : 0);
    return p < dev.length ? p : dev.length;
}

static int open_file(const char *file, const char *alias)
{
    long rate;
    int channels, encoding;
    off_t samples = -1;
    mpg123_handle *mh;
    mpg123_init();
    mh = mpg123_new(NULL, NULL);
    if (mh && mpg123_param(mh, MPG123_ADD_FLAGS, MPG123_QUIET, 0) == MPG123_OK
        && mpg123_open(mh, file) == MPG123_OK && mpg123_scan(mh) == MPG123_OK
        && mpg123_getformat(mh, &rate, &channels, &encoding) == MPG123_OK)
        samples = mpg123_length(mh);
    mpg123_delete(mh);
    if (samples < 0) return MCIERR_FILE_NOT_FOUND;
    dev.open = 1;
    dev.playing = 0;
    dev.held = 0;
    dev.length = samples * 1000LL / rate;
    snprintf(dev.alias, sizeof dev.alias, "%s", alias);
    return 0;
}

int mciSendString(const char *command, char *ret, int len, void *hwnd)
{
    char file[4096], verb[16], alias[64];
    const char *rest;
    long long value = -1, to = 0;
    int n = 0;
    (void)hwnd;
    if (sscanf(command, "open \"%4095[^\"]\" type mpegvideo alias %63s", file, alias) == 2)
        return open_file(file, alias);
    if (sscanf(command, "%15s %63s %n", verb, alias, &n) != 2 || !dev.open || strcmp(alias, dev.alias))
        return MCIERR_INVALID_DEVICE_NAME;
    rest = command + n;
    if (!strcmp(verb, "set") && (!strcmp(rest, "time format milliseconds") || !strcmp(rest, "seek exactly on")))
        return 0;
    if (!strcmp(verb, "status") && !strcmp(rest, "length"))
        value = dev.length;
    else if (!strcmp(verb, "status") && !strcmp(rest, "position"))
        value = position();
    else if (!strcmp(verb, "play") && !*rest)
    {
        if (!dev.playing) dev.started = now_ms();
        dev.playing = 1;
    }
    else if ((!strcmp(verb, "pause") || !strcmp(verb, "stop")) && !*rest)
    {
        dev.held = position();
        dev.playing = 0;
    }
    else if (!strcmp(verb, "seek") && (!strcmp(rest, "to start") || sscanf(rest, "to %lld", &to) == 1))
    {
        dev.held = to < dev.length ? to : dev.length;
        dev.playing = 0;
    }
    else if (!strcmp(verb, "close") && !*rest)
        dev.open = 0;
    else
        return MCIERR_UNRECOGNIZED_COMMAND;
    if (value >= 0 && ret && len > 0) snprintf(ret, len, "%lld", value);
    return 0;
}
