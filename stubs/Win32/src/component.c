/*
 * Stand-in for the COM components that SolsaZa registers (XShow40.ocx, Redemption64.dll): one small
 * library built under both names. Registering records the component in the folder named by the setting
 * (environment variable) ComRegistryFolder, else <temp>/jaltalio-stubs/comregistry: a file named as the
 * component's file, holding the path it was registered from. Unregistering removes that file.
 * It holds no COM classes.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define S_OK 0
#define SELFREG_E_CLASS 0x80040201u     /* the component could not record itself */

unsigned int DllRegisterServer(void);

/* The registry folder (made when missing) and the record of this component's file in it. */
static int record_path(char *record, size_t size, char *module, size_t module_size)
{
    Dl_info info;
    char folder[PATH_MAX];
    const char *setting = getenv("ComRegistryFolder"), *temp = getenv("TMPDIR");
    if (!dladdr((void *)DllRegisterServer, &info) || !info.dli_fname) return 0;
    if (!realpath(info.dli_fname, module)) snprintf(module, module_size, "%s", info.dli_fname);
    if (setting && *setting) snprintf(folder, sizeof folder, "%s", setting);
    else snprintf(folder, sizeof folder, "%s/jaltalio-stubs/comregistry", temp && *temp ? temp : "/tmp");
    for (char *p = folder + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(folder, 0777); *p = '/'; }
    if (mkdir(folder, 0777) != 0 && errno != EEXIST) return 0;
    char name[PATH_MAX];
    snprintf(name, sizeof name, "%s", module);
    snprintf(record, size, "%s/%s", folder, basename(name));
    return 1;
}

unsigned int DllRegisterServer(void)
{
    char record[2 * PATH_MAX], module[PATH_MAX];
    if (!record_path(record, sizeof record, module, sizeof module)) return SELFREG_E_CLASS;
    FILE *f = fopen(record, "w");
    if (!f) return SELFREG_E_CLASS;
    fprintf(f, "%s\n", module);
    return fclose(f) == 0 ? S_OK : SELFREG_E_CLASS;
}

unsigned int DllUnregisterServer(void)
{
    char record[2 * PATH_MAX], module[PATH_MAX];
    if (!record_path(record, sizeof record, module, sizeof module)) return SELFREG_E_CLASS;
    return unlink(record) == 0 || errno == ENOENT ? S_OK : SELFREG_E_CLASS;
}
