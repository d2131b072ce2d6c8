/* Stand-in for DTWUTIL.DLL, the product's native utility library, which can't be had here.
 * 003's start-up (BRINEMEXWrapperLibrary.PInvoke.DtwUtil) asks it for an internal configuration
 * switch by name ("EfileTestMode"). This replacement reads the switch from the process
 * environment: a variable of that name set to 1, true, yes or on (any case) is on, any other
 * value is off; the call returns nonzero when the variable is set, zero when it is not.
 * Built by stubs/DTWUTIL/DTWUTIL.csproj with gcc into a shared object named DTWUTIL.DLL beside
 * BRINEMEX.dll; stubs/BRINEMEX.dll.config maps the Windows DLL's decorated export name to it. */
#include <stdlib.h>
#include <strings.h>

int GetLanraNoInternalConfig(const char *name, int *value)
{
    const char *text = (name && *name) ? getenv(name) : NULL;
    if (value) *value = 0;
    if (!text) return 0;
    if (value)
        *value = !strcasecmp(text, "1") || !strcasecmp(text, "true")
              || !strcasecmp(text, "yes") || !strcasecmp(text, "on");
    return 1;
}
