/* Stand-in for the native activation library FTAStub (its Flex_* entry points), built as
 * libFTAStub.so. The licence server behind it can't be had: every checkout, plain or personalized, with or
 * without the grace period, is refused. FTA_PERSONALIZED=1 in the environment makes the library report a
 * personalized installation (its checkouts are refused the same way). */
#include <stdlib.h>
#include <string.h>

#define FLEX_OK 0
#define FLEX_BAD_ARG 5
#define FLEX_NO_FEATURE 12
#define FLEX_UNPERS 55
#define FLEX_NO_GRACE_REC 57
#define FLEX_ENABLE_GRACE_PERIOD 8
#define API_VERSION 0x05020001u

static const char *last_error = "";

int IsPersonalized(void)
{
    const char *p = getenv("FTA_PERSONALIZED");
    return p != NULL && strcmp(p, "1") == 0;
}

unsigned int Flex_GetAPIVersion(void) { return API_VERSION; }

/* No licence is held for any feature, and no grace period was ever started. */
static int refuse(const char *feature, int suppressFinder, int personalized)
{
    int rc;
    if (feature == NULL || feature[0] == '\0')
        rc = FLEX_BAD_ARG;
    else if (personalized && !IsPersonalized())
        rc = FLEX_UNPERS;
    else if (suppressFinder & FLEX_ENABLE_GRACE_PERIOD)
        rc = FLEX_NO_GRACE_REC;
    else
        rc = FLEX_NO_FEATURE;
    last_error = rc == FLEX_BAD_ARG ? "No feature named." : rc == FLEX_UNPERS ? "The installation is not personalized."
        : rc == FLEX_NO_GRACE_REC ? "No grace period for this feature." : "No licence for this feature.";
    return rc;
}

static int checkout(void **job, int *serial, int *type, const char *feature, int suppressFinder, int personalized)
{
    *job = NULL;
    *serial = 0;
    *type = 0;
    return refuse(feature, suppressFinder, personalized);
}

int Flex_CheckOutLicenseNET(void **job, const char *feature, const char *version, int *serial, int lockNew, void *fxn, int *type, int suppressFinder, int systemType)
{ return checkout(job, serial, type, feature, suppressFinder, 0); }

int Flex_CheckOutLicense(void **job, const char *feature, const char *version, int *serial, int lockNew, void *fxn, int *type, int suppressFinder)
{ return checkout(job, serial, type, feature, suppressFinder, 0); }

int Flex_CheckOutPers(void **job, const char *feature, const char *version, int *serial, int lockNew, void *fxn, int *type, int suppressFinder, int systemType, void *pers)
{ return checkout(job, serial, type, feature, suppressFinder, 1); }

int Flex_CheckOutPersNET(void **job, const char *feature, const char *version, int *serial, int lockNew, void *fxn, int *type, int suppressFinder, int systemType, void *pers)
{ return checkout(job, serial, type, feature, suppressFinder, 1); }

int Flex_CheckOutLicenseInfoNET(const char *feature, const char *version, int lockNew, void *fxn, int suppressFinder, int systemType, void *info)
{ return refuse(feature, suppressFinder, 0); }

int Flex_CheckOutPersInfo(const char *feature, const char *version, int lockNew, void *fxn, int suppressFinder, int systemType, void *info, void *pers)
{ return refuse(feature, suppressFinder, 1); }

int Flex_CheckOutPersInfoNET(const char *feature, const char *version, int lockNew, void *fxn, int suppressFinder, int systemType, void *info, void *pers)
{ return refuse(feature, suppressFinder, 1); }

void Flex_CheckInLicense(void *job, const char *feature, int keepConnection) { }

int Flex_GraceRegHwnd(void *hwnd) { return FLEX_OK; }

int Flex_GraceClearAllGracePeriods(void) { return FLEX_OK; }

int Flex_Unload(void) { return FLEX_OK; }

int Flex_GetSearchList(const char **searchList) { *searchList = ""; return FLEX_OK; }

void *Flex_GetFeatureList(void *job, int searchAll) { return NULL; }

int Flex_GetFeatureInfo(void *job, const char *feature, void *info, void *vendorCode) { return FLEX_NO_FEATURE; }

int Flex_GetFeatureInfoEx(void *job, const char *feature, void *info, int *bufLen) { *bufLen = 0; return FLEX_NO_FEATURE; }

const char *Flex_GetErrorString(void *job) { return last_error; }

void *Flex_GetErrorInfo(void *job) { return NULL; }
