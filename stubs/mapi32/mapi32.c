/* Stand-in for Simple MAPI's MAPISendMail (mapi32.dll): instead of handing the mail to a mail client,
   it delivers it into a new folder under $MAPI_STANDIN (default $HOME/MapiOutbox): message.eml with the
   recipients, subject and text, and a copy of each attached file. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sys/stat.h>

typedef struct { uint32_t reserved, recipClass; char *name, *address; uint32_t eIDSize; void *entryID; } MapiRecipDesc;
typedef struct { uint32_t reserved, flags, position; char *path, *name; void *type; } MapiFileDesc;
typedef struct {
    uint32_t reserved; char *subject, *noteText, *messageType, *dateReceived, *conversationID;
    uint32_t flags; MapiRecipDesc *originator; uint32_t recipCount; MapiRecipDesc *recips;
    uint32_t fileCount; MapiFileDesc *files;
} MapiMessage;

#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb"), *out;
    if (!in) return 0;
    if (!(out = fopen(to, "wb"))) { fclose(in); return 0; }
    char buf[65536];
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    return fclose(out) == 0;
}

uint32_t MAPISendMail(void *session, void *hwnd, MapiMessage *message, uint32_t flags, uint32_t reserved)
{
    char dir[4096], path[4096];
    const char *root = getenv("MAPI_STANDIN");
    if (root && *root) snprintf(dir, sizeof dir, "%s", root);
    else snprintf(dir, sizeof dir, "%s/MapiOutbox", getenv("HOME") ? getenv("HOME") : ".");
    mkdir(dir, 0777);
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    snprintf(dir + strlen(dir), sizeof dir - strlen(dir), "/%lld%09ld", (long long)ts.tv_sec, ts.tv_nsec);
    if (mkdir(dir, 0777) != 0) return MAPI_E_FAILURE;

    for (uint32_t i = 0; i < message->fileCount; i++) {
        MapiFileDesc *f = &message->files[i];
        for (char *c = f->path; *c; c++) if (*c == '\\') *c = '/';   /* Windows path from the caller */
        const char *name = f->name ? f->name : strrchr(f->path, '/') ? strrchr(f->path, '/') + 1 : f->path;
        snprintf(path, sizeof path, "%s/%s", dir, name);
        if (!copy_file(f->path, path)) return MAPI_E_ATTACHMENT_NOT_FOUND;
    }

    snprintf(path, sizeof path, "%s/message.eml", dir);
    FILE *eml = fopen(path, "w");
    if (!eml) return MAPI_E_FAILURE;
    for (uint32_t i = 0; i < message->recipCount; i++) {
        MapiRecipDesc *r = &message->recips[i];
        fprintf(eml, "%s: %s <%s>\r\n", r->recipClass == 2 ? "Cc" : r->recipClass == 3 ? "Bcc" : "To",
                r->name ? r->name : "", r->address ? r->address : "");
    }
    fprintf(eml, "Subject: %s\r\n", message->subject ? message->subject : "");
    for (uint32_t i = 0; i < message->fileCount; i++)
        fprintf(eml, "X-Attachment: %s\r\n", message->files[i].name ? message->files[i].name : message->files[i].path);
    fprintf(eml, "\r\n%s", message->noteText ? message->noteText : "");
    return fclose(eml) == 0 ? 0 : MAPI_E_FAILURE;
}
