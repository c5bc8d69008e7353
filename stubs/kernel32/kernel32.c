/* Stands in for Windows' kernel32.dll LoadLibrary: loads a shared library of this machine with dlopen. A Windows
 * library name "dir/Name.dll" that is not found is looked for as "dir/libName.so", the name Mono's DllImport uses. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

__attribute__((visibility("default"))) void *LoadLibrary(const char *fileName)
{
    void *handle;
    const char *slash, *dot;
    char *path;
    size_t dirLength, nameLength;

    if (fileName == NULL)
        return NULL;

    handle = dlopen(fileName, RTLD_NOW | RTLD_GLOBAL);
    if (handle != NULL)
        return handle;

    dot = strrchr(fileName, '.');
    if (dot == NULL || strcasecmp(dot, ".dll") != 0)
        return NULL;

    slash = strrchr(fileName, '/');
    dirLength = slash == NULL ? 0 : (size_t)(slash - fileName + 1);
    nameLength = (size_t)(dot - fileName) - dirLength;
    path = malloc(dirLength + nameLength + sizeof("lib.so"));
    if (path == NULL)
        return NULL;

    sprintf(path, "%.*slib%.*s.so", (int)dirLength, fileName, (int)nameLength, fileName + dirLength);
    handle = dlopen(path, RTLD_NOW | RTLD_GLOBAL);
    free(path);
    return handle;
}

__attribute__((visibility("default"))) void *LoadLibraryA(const char *fileName)
{
    return LoadLibrary(fileName);
}
