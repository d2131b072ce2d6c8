/* Stand-in for T1Convc.dll, the native translator from the tax authorities' data (as WIGL text,
 * after the year's XSL) to the calculation's keyword records, which can't be had here. 001 and
 * 022 probe it at registration (PInvoke.FlatWrapper.IsReady) and, for years before 2020, send it
 * WIGL text and read back keyword records (021 KeywordBufferImporter: an Int16 keyword id, then
 * the value's text up to a zero byte).
 * This replacement translates each keyword block "~K<id>[E<instance>]~<value>~/K" into one such
 * record (the instance is not part of the record) and skips every other WIGL token. It returns 1
 * with the length written in *cbLen, or 0 when the input holds a malformed keyword block or the
 * records do not fit in maxCount bytes. The language, year and member are not needed for that.
 * Built by stubs/T1Convc/T1Convc.csproj with gcc into a shared object named T1Convc.dll beside
 * BRINEMEX.dll, where Mono finds it by name. */
#include <stdlib.h>
#include <string.h>

unsigned char Web2DT_Xlat(char lang, int year, int memberId, const unsigned char *buff,
                          unsigned int buffLen, unsigned char *buffOut, unsigned int maxCount,
                          unsigned int *cbLen)
{
    unsigned int in = 0, out = 0;
    (void)lang; (void)year; (void)memberId;
    if (!buff || !buffOut || !cbLen) return 0;
    while (in + 1 < buffLen) {
        if (buff[in] != '~' || buff[in + 1] != 'K') { in++; continue; }
        in += 2;
        /* keyword id, optional instance, then "~" */
        long id = 0;
        unsigned int digits = 0;
        while (in < buffLen && buff[in] >= '0' && buff[in] <= '9') { id = id * 10 + (buff[in++] - '0'); digits++; }
        if (!digits || id > 32767) return 0;
        if (in < buffLen && buff[in] == 'E') { in++; while (in < buffLen && buff[in] >= '0' && buff[in] <= '9') in++; }
        if (in >= buffLen || buff[in] != '~') return 0;
        in++;
        /* value up to the closing "~/K" */
        unsigned int start = in;
        while (in + 2 < buffLen && !(buff[in] == '~' && buff[in + 1] == '/' && buff[in + 2] == 'K')) in++;
        if (in + 2 >= buffLen) return 0;
        unsigned int len = in - start;
        if (out + 2 + len + 1 > maxCount) return 0;
        buffOut[out++] = (unsigned char)(id & 0xFF);
        buffOut[out++] = (unsigned char)(id >> 8);
        memcpy(buffOut + out, buff + start, len);
        out += len;
        buffOut[out++] = 0;
        in += 3;
    }
    *cbLen = out;
    return 1;
}
