/*
 * Stands in for the native library "chameleon" that 001_part/src/Module1.cs imports: its string
 * and date records and the three functions Module1 calls. Built by 002_ELMStart/ELMStart.csproj
 * with cc -shared -fPIC into the output folder as libchameleon.so.
 */
#include <stdbool.h>
#include <stdint.h>

/* A string record: 44 bytes holding the characters, NUL-terminated (at most 43 of them). */
typedef struct { char chars[44]; } chameleon_string;

/* A date record: the seconds since 1970-01-01 00:00 UTC. */
typedef struct { int32_t unix_seconds; } chameleon_date;

const char *StringData(const chameleon_string *text)
{
    return text->chars;
}

chameleon_date *ConstructDate(chameleon_date *target)
{
    target->unix_seconds = 0;
    return target;
}

bool SetUnixTime(chameleon_date *target, int unix_seconds)
{
    target->unix_seconds = unix_seconds;
    return true;
}
