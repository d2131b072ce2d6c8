/* Stand-in for the three kernel32.dll calls with which 001 (PInvoke.PInvokeHelper) probes
 * T1Convc.dll: LoadLibrary, GetProcAddress and FreeLibrary, which Mono has no Windows loader
 * for. They load, look up and unload a shared object by path (dlopen, dlsym, dlclose), with the
 * Win32 results: a handle or NULL, an address or NULL, nonzero on success.
 * Built by stubs/T1Convc/T1Convc.csproj with gcc into win32loader.so beside BRINEMEX.dll;
 * stubs/BRINEMEX.dll.config sends BRINEMEX's kernel32.dll calls of these names here. */
#include <dlfcn.h>

void *LoadLibrary(const char *path) { return path ? dlopen(path, RTLD_NOW | RTLD_LOCAL) : 0; }

void *GetProcAddress(void *module, const char *name) { return module && name ? dlsym(module, name) : 0; }

int FreeLibrary(void *module) { return module && dlclose(module) == 0; }
