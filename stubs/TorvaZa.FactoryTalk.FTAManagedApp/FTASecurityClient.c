/* Stand-in for the native activation security client FTASecurityClient, built as
 * libFTASecurityClient.so. The licence server behind it can't be had: no licence is held, so there is no
 * serial number to give (NULL). */
#include <stddef.h>

char *GetSerialNumber(void) { return NULL; }
