/*
 * Stand-in for Windows' Winmm.dll (the sound device), which this platform lacks. It plays
 * nothing: PlaySound only writes what it was asked to do, one line a call, appended to the file
 * named by WINMM_LOG, else to standard error.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Playback from memory goes on after the call and reads the caller's buffer until it stops, so
   the stand-in keeps where the sound is and a copy of it, and at stop says if it was kept. */
static const unsigned char *playing;
static unsigned char played[1 << 16];
static unsigned long played_size;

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
        log_line(playing && memcmp(playing, played, played_size) ? "stop, sound overwritten" : "stop", 0, 0);
        playing = NULL;
        return 1;
    }
    if (memcmp(data, "RIFF", 4) == 0 && memcmp(data + 8, "WAVE", 4) == 0)
    {
        /* The RIFF chunk size is little-endian and leaves out its own 8-byte header. */
        unsigned long size = data[4] | data[5] << 8 | data[6] << 16 | (unsigned long)data[7] << 24;
        log_line("play %lu bytes, flags %d", size + 8, flags);
        played_size = size + 8 < sizeof played ? size + 8 : sizeof played;
        memcpy(played, data, played_size);
        playing = data;
        return 1;
    }
    log_line("not a wave", 0, 0);
    return 0;
}
