/* Stand-in for gadget.dll, the native licence library of 002 (Modules.WinContext.Secure.Gadget),
 * which can't be had here. No licence is installed and none can be: the registered user's
 * information and the product's secrets are empty, and SpinInt, the activation-key check,
 * refuses every key (UF_BAD_CHECKDIG, nothing decoded). The customer-info calls hand back the
 * text they are given (the number as text), so a return file's password derives from the
 * user's password as UX asks; the key derivation itself stays in 002.
 * Built by stubs/gadget/gadget.csproj with gcc into a shared object named gadget.dll beside
 * BRINEMEX.dll; stubs/BRINEMEX.dll.config maps the Windows DLL's decorated export names to these.
 * Strings are returned in malloc'd memory, which the marshaller frees. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define UF_BAD_CHECKDIG (-2)

static char *copy(const char *text)
{
    char *out = malloc(strlen(text) + 1);
    if (out) strcpy(out, text);
    return out;
}

char *GetUserInfo1(void) { return copy(""); }

char *GetUserInfo(void) { return copy(""); }

void GetUserIce(char *buffer) { if (buffer) buffer[0] = 0; }

void GetUserIceVine(char *buffer) { if (buffer) buffer[0] = 0; }

char *GetCustInfoM(const char *text) { return copy(text ? text : ""); }

char *GetCustInfoS(int value)
{
    char text[16];
    snprintf(text, sizeof text, "%d", value);
    return copy(text);
}

int SpinInt(const char *key, char *serial, int *count, short year, int *isFree, int *hasPhone, int *hasEfile)
{
    (void)key; (void)year;
    if (serial) serial[0] = 0;
    if (count) *count = 0;
    if (isFree) *isFree = 0;
    if (hasPhone) *hasPhone = 0;
    if (hasEfile) *hasEfile = 0;
    return UF_BAD_CHECKDIG;
}
