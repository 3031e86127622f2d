/* Stand-in for advapi32 LogonUser, which 029's LansaRelIdentity calls to check a Basic logon
   against the Windows accounts. Here the accounts are the lines "user:password" of the file named
   by the environment variable LANSAREL_USERS; the domain is not used. Returns 1 (and a token, the
   account's line number) when the user and password match a line, else 0. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

unsigned int LogonUser(const char *user, const char *domain, const char *password,
                       int logonType, int provider, void **token)
{
    const char *path = getenv("LANSAREL_USERS");
    FILE *f = path ? fopen(path, "r") : NULL;
    char line[512];
    long n = 0;
    if (!f || !user || !password) { if (f) fclose(f); return 0; }
    while (fgets(line, sizeof line, f)) {
        char *sep = strchr(line, ':');
        n++;
        if (!sep) continue;
        *sep = 0;
        sep[1 + strcspn(sep + 1, "\r\n")] = 0;
        if (strcmp(line, user) == 0 && strcmp(sep + 1, password) == 0) {
            fclose(f);
            *token = (void *)n;
            return 1;
        }
    }
    fclose(f);
    return 0;
}
