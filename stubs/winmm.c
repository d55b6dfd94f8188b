/*
 * Stand-in for Windows' Winmm.dll (the sound device), which this platform lacks. It plays
 * nothing: PlaySound only writes what it was asked to do, one line a call, appended to the file
 * named by WINMM_LOG, else to standard error.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static void log_line(const char *format, unsigned long bytes, int flags)
{
    const char *path = getenv("WINMM_LOG");
    FILE *out = path ? fopen(path, "a") : stderr;
    if (!out)
        return;
    fprintf(out, format, bytes, flags);
    fputc('\n', out);
    if (path)
        fclose(out);
}

int PlaySound(const void *sound, void *module, int flags)
{
    const unsigned char *data = sound;
    (void)module;
    if (!data)
    {
        log_line("stop", 0, 0);
        return 1;
    }
    if (memcmp(data, "RIFF", 4) == 0 && memcmp(data + 8, "WAVE", 4) == 0)
    {
        /* The RIFF chunk size is little-endian and leaves out its own 8-byte header. */
        unsigned long size = data[4] | data[5] << 8 | data[6] << 16 | (unsigned long)data[7] << 24;
        log_line("play %lu bytes, flags %d", size + 8, flags);
        return 1;
    }
    log_line("not a wave", 0, 0);
    return 0;
}
