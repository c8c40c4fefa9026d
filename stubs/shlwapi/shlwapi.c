/* Stand-in for Windows' shlwapi.dll: PathRelativePathTo, the relative path from one file or folder to another.
 * Both paths must be absolute; parts are compared without regard to case, '/' and '\' both separate parts,
 * and the result uses the separator of pszFrom. Built into libshlwapi.so; Mono reaches it through the <dllmap>
 * of the assembly that imports "shlwapi.dll". */
#include <string.h>
#include <strings.h>

#define FILE_ATTRIBUTE_DIRECTORY 16
#define MAX_PATH 260
#define MAX_PARTS 128

static int split(char *path, char *parts[])
{
    int n = 0;
    for (char *p = strtok(path, "/\\"); p && n < MAX_PARTS; p = strtok(NULL, "/\\"))
        if (strcmp(p, ".") != 0)
            parts[n++] = p;
    return n;
}

int PathRelativePathTo(char *pszPath, const char *pszFrom, unsigned int dwAttrFrom, const char *pszTo, unsigned int dwAttrTo)
{
    char from[MAX_PATH], to[MAX_PATH];
    char *fromParts[MAX_PARTS], *toParts[MAX_PARTS];
    char sep = strchr(pszFrom, '\\') && !strchr(pszFrom, '/') ? '\\' : '/';
    if (!pszPath || !pszFrom || !pszTo || strlen(pszFrom) >= MAX_PATH || strlen(pszTo) >= MAX_PATH)
        return 0;
    strcpy(from, pszFrom);
    strcpy(to, pszTo);
    int nFrom = split(from, fromParts), nTo = split(to, toParts);
    if (!(dwAttrFrom & FILE_ATTRIBUTE_DIRECTORY) && nFrom > 0)
        nFrom--; /* from a file: from its folder */
    /* Windows paths must share their drive; rooted paths their root */
    if (nFrom > 0 && nTo > 0 && strchr(fromParts[0], ':') && strcasecmp(fromParts[0], toParts[0]) != 0)
        return 0;
    if ((pszFrom[0] == '/' || pszFrom[0] == '\\') != (pszTo[0] == '/' || pszTo[0] == '\\'))
        return 0;
    int common = 0;
    while (common < nFrom && common < nTo && strcasecmp(fromParts[common], toParts[common]) == 0)
        common++;
    if (common == 0 && nFrom > 0 && strchr(fromParts[0], ':'))
        return 0;
    char result[MAX_PATH] = "";
    size_t len = 0;
    if (common == nFrom)
        result[len++] = '.';
    for (int i = common; i < nFrom; i++)
    {
        if (len + 4 >= MAX_PATH) return 0;
        if (len) result[len++] = sep;
        result[len++] = '.';
        result[len++] = '.';
    }
    for (int i = common; i < nTo; i++)
    {
        size_t l = strlen(toParts[i]);
        if (len + l + 2 >= MAX_PATH) return 0;
        result[len++] = sep;
        memcpy(result + len, toParts[i], l);
        len += l;
    }
    result[len] = 0;
    strcpy(pszPath, result);
    return 1;
}
