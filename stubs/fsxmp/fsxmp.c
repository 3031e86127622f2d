/* Stand-in for the native fsxmp.dll (GetXmp) that XMPDriver calls: returns the file's
   <x:xmpmeta ...>...</x:xmpmeta> packet found by scanning the file's bytes. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* GetXmp(path, buffer, ref count): with buffer NULL, sets *count to the packet's size;
   otherwise copies up to *count bytes of the packet into buffer. Returns 0 when the file
   can't be read or holds no packet. */
int GetXmp(const char *path, char *xmp, int *count)
{
    static const char open_tag[] = "<x:xmpmeta", close_tag[] = "</x:xmpmeta>";
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *data = malloc(size > 0 ? size : 1);
    int ok = data && fread(data, 1, size, f) == (size_t)size;
    fclose(f);
    char *start = ok ? memmem(data, size, open_tag, sizeof open_tag - 1) : NULL;
    char *end = start ? memmem(start, size - (start - data), close_tag, sizeof close_tag - 1) : NULL;
    if (!end) { free(data); return 0; }
    int len = (int)(end + sizeof close_tag - 1 - start);
    if (xmp) {
        if (len > *count) len = *count;
        memcpy(xmp, start, len);
        xmp[len] = 0;
    }
    *count = len;
    free(data);
    return 1;
}
