/*
 * Stand-in for the device's system library coredll.dll: only the two wave volume functions that
 * FormMain calls. It is not the device. The level of the default wave device is kept system-wide
 * in a small text file, so that another program (a shell, a second start, a test) can read and
 * change it: the path is $COREDLL_VOLUME_FILE, or /tmp/coredll-volume when that is unset. The
 * file holds the 32-bit value as a number (0x hex or decimal); a missing file reads as 0.
 * Built by SetVolume.csproj into libcoredll.so, which Mono loads for the name coredll.dll.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

static const char *volume_file(void)
{
	const char *path = getenv("COREDLL_VOLUME_FILE");
	return path && *path ? path : "/tmp/coredll-volume";
}

int waveOutGetVolume(void *device, uint32_t *volume)
{
	long value = 0;
	FILE *file = fopen(volume_file(), "r");
	if (file)
	{
		if (fscanf(file, "%li", &value) != 1)
			value = 0;
		fclose(file);
	}
	*volume = (uint32_t)value;
	return 0;
}

int waveOutSetVolume(void *device, uint32_t volume)
{
	FILE *file = fopen(volume_file(), "w");
	if (file)
	{
		fprintf(file, "0x%08X\n", volume);
		fclose(file);
	}
	return 0;
}
