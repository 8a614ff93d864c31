/* Stands in for the Xunfei speech SDK msc.dll (SubRecog/XunfeiRecogSession.cs): the six functions
 * the program calls, with the states it reads. The audio written to a session is recognised by
 * Debian's pocketsphinx (sphinx.c) with the US English model, the only one packaged, whatever the
 * session's language. The appid is not checked. Endpoints follow the SDK's defaults: the speech
 * has ended after 1.8 s of silence (vad_eos), and 5 s without speech is a timeout (vad_bos).
 * Results are in the platform's "Auto" character set, which the program reads them in: UTF-8
 * under Mono on Linux. */
#include <stdio.h>
#include <stdlib.h>
#include <pthread.h>
#include "sphinx.h"

#define MSP_ERROR_GENERAL 10100
#define MSP_ERROR_INVALID_HANDLE 10108
#define MSP_AUDIO_SAMPLE_LAST 4
#define MSP_EP_LOOKING_FOR_SPEECH 0
#define MSP_EP_IN_SPEECH 1
#define MSP_EP_AFTER_SPEECH 3
#define MSP_EP_TIMEOUT 4
#define MSP_REC_STATUS_INCOMPLETE 2
#define MSP_REC_STATUS_COMPLETE 5
#define VAD_EOS_MS 1800
#define VAD_BOS_MS 5000

typedef struct
{
    char id[32];    /* first, so the session id the program holds is the session itself */
    recog_t *r;
    long fed;       /* samples written */
    int ep;
    const char *text;   /* set once the speech has ended */
} session_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static long count;

int MSPLogin(const char *usr, const char *pwd, const char *params)
{
    return 0;
}

int MSPLogout(void)
{
    return 0;
}

const char *QISRSessionBegin(const char *grammarList, const char *params, int *errorCode)
{
    session_t *s = calloc(1, sizeof(session_t));
    pthread_mutex_lock(&lock);
    s->r = recog_open();
    snprintf(s->id, sizeof(s->id), "stand-in-%ld", ++count);
    pthread_mutex_unlock(&lock);
    if (s->r == NULL)
    {
        free(s);
        s = NULL;
    }
    if (errorCode != NULL) *errorCode = s == NULL ? MSP_ERROR_GENERAL : 0;
    return s == NULL ? NULL : s->id;
}

int QISRAudioWrite(const char *sessionID, const void *waveData, unsigned int waveLen, int audioStatus, int *epStatus, int *recogStatus)
{
    session_t *s = (session_t *)sessionID;
    if (s == NULL) return MSP_ERROR_INVALID_HANDLE;
    if (s->text == NULL)
    {
        long silence = recog_feed(s->r, waveData, waveLen / 2);
        s->fed += waveLen / 2;
        s->ep = silence >= VAD_EOS_MS ? MSP_EP_AFTER_SPEECH : silence >= 0 ? MSP_EP_IN_SPEECH
            : s->fed / 16 >= VAD_BOS_MS ? MSP_EP_TIMEOUT : MSP_EP_LOOKING_FOR_SPEECH;
        if (s->ep == MSP_EP_AFTER_SPEECH || s->ep == MSP_EP_TIMEOUT || audioStatus == MSP_AUDIO_SAMPLE_LAST)
            s->text = recog_finish(s->r);
    }
    if (epStatus != NULL) *epStatus = s->ep;
    if (recogStatus != NULL) *recogStatus = s->text != NULL ? MSP_REC_STATUS_COMPLETE : MSP_REC_STATUS_INCOMPLETE;
    return 0;
}

const char *QISRGetResult(const char *sessionID, int *rsltStatus, int waitTime, int *errorCode)
{
    session_t *s = (session_t *)sessionID;
    if (errorCode != NULL) *errorCode = s == NULL ? MSP_ERROR_INVALID_HANDLE : 0;
    if (s == NULL) return NULL;
    if (rsltStatus != NULL) *rsltStatus = s->text != NULL ? MSP_REC_STATUS_COMPLETE : MSP_REC_STATUS_INCOMPLETE;
    return s->text;
}

int QISRSessionEnd(const char *sessionID, const char *hints)
{
    session_t *s = (session_t *)sessionID;
    if (s == NULL) return MSP_ERROR_INVALID_HANDLE;
    recog_close(s->r);
    free(s);
    return 0;
}
