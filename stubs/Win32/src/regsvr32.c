/*
 * Stand-in for regsvr32.exe, the Windows program that registers a COM component: built as the native
 * program regsvr32.exe, found on PATH. "regsvr32 [/u] [/s] FILE" loads FILE and calls its
 * DllRegisterServer, or DllUnregisterServer with /u; /s leaves out the report of the result, which
 * regsvr32 shows in a message box and this program prints. Exit codes as regsvr32's: 0 done,
 * 1 bad arguments, 3 FILE not loaded, 4 no such entry point, 5 the entry point failed.
 */
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>

typedef unsigned int (*reg_function)(void);

int main(int argc, char **argv)
{
    int silent = 0, unregister = 0;
    const char *file = NULL;
    for (int i = 1; i < argc; i++)
    {
        if ((argv[i][0] == '/' || argv[i][0] == '-') && argv[i][1] && !argv[i][2] && strchr("sSuU", argv[i][1]))
        {
            if (argv[i][1] == 's' || argv[i][1] == 'S') silent = 1;
            else unregister = 1;
        }
        else if (!file) file = argv[i];
        else { fprintf(stderr, "regsvr32: unrecognized argument: %s\n", argv[i]); return 1; }
    }
    if (!file)
    {
        fprintf(stderr, "Usage: regsvr32 [/u] [/s] dllname\n");
        return 1;
    }
    const char *entry = unregister ? "DllUnregisterServer" : "DllRegisterServer";
    char path[4096];
    snprintf(path, sizeof path, strchr(file, '/') ? "%s" : "./%s", file);     /* a bare name is in the current folder */
    void *module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
    if (!module)
    {
        if (!silent) fprintf(stderr, "The module \"%s\" failed to load.\n%s\n", file, dlerror());
        return 3;
    }
    reg_function function = (reg_function)dlsym(module, entry);
    if (!function)
    {
        if (!silent) fprintf(stderr, "The module \"%s\" was loaded but the entry-point %s was not found.\n", file, entry);
        dlclose(module);
        return 4;
    }
    unsigned int result = function();
    dlclose(module);
    if (result != 0)
    {
        if (!silent) fprintf(stderr, "The module \"%s\" was loaded but the call to %s failed with error code 0x%08x.\n", file, entry, result);
        return 5;
    }
    if (!silent) printf("%s in %s succeeded.\n", entry, file);
    return 0;
}
