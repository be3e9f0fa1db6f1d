/*
 * Stand-in for the firmware: kernel32's GetSystemFirmwareTable for Mono on Linux.
 * Only the 'RSMB' provider (the SMBIOS tables) is served. The structure table is read from the
 * file named by ALROVEL_SMBIOS_TABLE, or else from /sys/firmware/dmi/tables/DMI, and returned
 * behind the 8-byte header that Windows puts before it (calling method, SMBIOS major and minor
 * version, DMI revision, table length). The version comes from smbios_entry_point beside the
 * table file when there is one. Intel.Alrovel.Windows.Core.dll.config maps the DllImport here.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define RSMB_PROVIDER 0x52534D42u
#define HEADER_SIZE 8

static unsigned char *read_file(const char *path, long *length)
{
    FILE *file = fopen(path, "rb");
    unsigned char *data = NULL;
    long size = 0, chunk;
    unsigned char buffer[4096];

    if (file == NULL)
        return NULL;
    /* sysfs files report no size, so the file is read to its end. */
    while ((chunk = (long)fread(buffer, 1, sizeof buffer, file)) > 0)
    {
        unsigned char *grown = realloc(data, (size_t)(size + chunk));
        if (grown == NULL)
        {
            free(data);
            fclose(file);
            return NULL;
        }
        data = grown;
        memcpy(data + size, buffer, (size_t)chunk);
        size += chunk;
    }
    fclose(file);
    *length = size;
    return data;
}

static void read_version(const char *table_path, unsigned char *header)
{
    const char *slash = strrchr(table_path, '/');
    size_t dir_length = slash == NULL ? 0 : (size_t)(slash - table_path + 1);
    char *path = malloc(dir_length + sizeof "smbios_entry_point");
    unsigned char *entry;
    long length = 0;

    if (path == NULL)
        return;
    memcpy(path, table_path, dir_length);
    strcpy(path + dir_length, "smbios_entry_point");
    entry = read_file(path, &length);
    free(path);
    if (entry == NULL)
        return;
    if (length >= 10 && memcmp(entry, "_SM3_", 5) == 0)
    {
        header[1] = entry[7];
        header[2] = entry[8];
        header[3] = entry[9];
    }
    else if (length >= 8 && memcmp(entry, "_SM_", 4) == 0)
    {
        header[1] = entry[6];
        header[2] = entry[7];
    }
    free(entry);
}

/* Returns the bytes written, the size needed when the buffer is too small, or 0 on failure. */
uint32_t GetSystemFirmwareTable(uint32_t provider, uint32_t table_id, void *buffer, uint32_t buffer_size)
{
    const char *path = getenv("ALROVEL_SMBIOS_TABLE");
    unsigned char *table;
    long length = 0;
    uint32_t needed;
    unsigned char header[HEADER_SIZE] = { 0 };

    (void)table_id;
    if (provider != RSMB_PROVIDER)
        return 0;
    if (path == NULL || *path == '\0')
        path = "/sys/firmware/dmi/tables/DMI";
    table = read_file(path, &length);
    if (table == NULL)
        return 0;

    needed = (uint32_t)length + HEADER_SIZE;
    if (buffer != NULL && buffer_size >= needed)
    {
        read_version(path, header);
        header[4] = (unsigned char)(length & 0xFF);
        header[5] = (unsigned char)((length >> 8) & 0xFF);
        header[6] = (unsigned char)((length >> 16) & 0xFF);
        header[7] = (unsigned char)((length >> 24) & 0xFF);
        memcpy(buffer, header, HEADER_SIZE);
        memcpy((unsigned char *)buffer + HEADER_SIZE, table, (size_t)length);
    }
    free(table);
    return needed;
}
