/* Stand-in for the native plugin sqlite_unity_plugin: the file MD5 and the zip calls that the
   launcher's scripts import, on minizip and OpenSSL. One archive is open at a time, as its caller
   uses it. A C bool is a 4-byte int, as the runtime marshals it. */
#include <minizip/unzip.h>
#include <openssl/evp.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

static char *s_buffer = NULL;
static int s_buffer_size = 0;
static char s_path[4096];
static FILE *s_output = NULL;

/* The file's MD5 in hex, from malloc: the runtime frees a returned string. */
char *MD5_file(const char *path)
{
    unsigned char data[8192], md[EVP_MAX_MD_SIZE];
    unsigned int md_len = 0, i;
    size_t n;
    char *hex;
    EVP_MD_CTX *ctx;
    FILE *f = fopen(path, "rb");
    if (f == NULL)
        return NULL;
    ctx = EVP_MD_CTX_new();
    EVP_DigestInit_ex(ctx, EVP_md5(), NULL);
    while ((n = fread(data, 1, sizeof data, f)) > 0)
        EVP_DigestUpdate(ctx, data, n);
    EVP_DigestFinal_ex(ctx, md, &md_len);
    EVP_MD_CTX_free(ctx);
    fclose(f);
    hex = malloc(md_len * 2 + 1);
    for (i = 0; i < md_len; i++)
        sprintf(hex + i * 2, "%02x", md[i]);
    hex[md_len * 2] = '\0';
    return hex;
}

int MallocUnZipBuffer(int size)
{
    free(s_buffer);
    s_buffer = malloc(size);
    s_buffer_size = s_buffer != NULL ? size : 0;
    return s_buffer != NULL;
}

void FreeUnZipBuffer(void)
{
    free(s_buffer);
    s_buffer = NULL;
    s_buffer_size = 0;
}

void *OpenZipArchive(const char *path)
{
    return unzOpen64(path);
}

void *CloseZipArchive(void *zip)
{
    unzClose(zip);
    return NULL;
}

int GotoFirstFileInZipArchive(void *zip)
{
    return unzGoToFirstFile(zip) == UNZ_OK;
}

int GotoNextFileInZipArchive(void *zip)
{
    return unzGoToNextFile(zip) == UNZ_OK;
}

/* The current entry's path (held here until the next call), uncompressed size, and where it stands
   in the archive's directory. */
int GetCurrentFileInfoInZipArchive(void *zip, char **path, unsigned long long *size,
                                   unsigned long long *file_num, unsigned long long *file_pos)
{
    unz_file_info64 info;
    unz64_file_pos pos;
    if (unzGetCurrentFileInfo64(zip, &info, s_path, sizeof s_path, NULL, 0, NULL, 0) != UNZ_OK
        || unzGetFilePos64(zip, &pos) != UNZ_OK)
        return 0;
    *path = s_path;
    *size = info.uncompressed_size;
    *file_num = pos.num_of_file;
    *file_pos = pos.pos_in_zip_directory;
    return 1;
}

int GotoFilePosInZipArchive(void *zip, int file_num, int file_pos)
{
    unz64_file_pos pos;
    pos.num_of_file = file_num;
    pos.pos_in_zip_directory = file_pos;
    return unzGoToFilePos64(zip, &pos) == UNZ_OK;
}

int IsCurrentFileNameStartWith(void *zip, const char *prefix)
{
    char name[4096];
    if (unzGetCurrentFileInfo64(zip, NULL, name, sizeof name, NULL, 0, NULL, 0) != UNZ_OK)
        return 0;
    return strncmp(name, prefix, strlen(prefix)) == 0;
}

int BeginUnCompress(void *zip, const char *path)
{
    if (unzOpenCurrentFile(zip) != UNZ_OK)
        return 0;
    s_output = fopen(path, "wb");
    if (s_output == NULL) {
        unzCloseCurrentFile(zip);
        return 0;
    }
    return 1;
}

/* Inflates up to one buffer into the output: the bytes written, 0 at the entry's end (or where it
   can't be read), -1 where the output can't take them. */
int UnCompress(void *zip)
{
    int n = unzReadCurrentFile(zip, s_buffer, s_buffer_size);
    if (n <= 0)
        return 0;
    if (fwrite(s_buffer, 1, n, s_output) != (size_t)n)
        return -1;
    return n;
}

int EndUnCompress(void *zip)
{
    int ok = fclose(s_output) == 0;
    s_output = NULL;
    return unzCloseCurrentFile(zip) == UNZ_OK && ok;
}
