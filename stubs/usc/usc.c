/* Stands in for the YunZiSheng speech SDK libusc.dll (SubRecog/YunZiShengRecogSession.cs): the
 * functions the program calls. The audio fed is recognised by Debian's pocketsphinx
 * (../msc/sphinx.c) with the US English model, the only one packaged, whatever the language
 * option; keys and options are taken and not checked. usc_feed_buffer answers
 * USC_RECOGNIZER_SPEAK_END when pocketsphinx's voice detector finds the end of speech, and the
 * words heard since the last result are then read with usc_get_result, as after
 * usc_stop_recognizer; a result after earlier words of the same recognition starts with a space,
 * since the program joins them as they come. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include "sphinx.h"

#define USC_ASR_OK 0
#define USC_RECOGNIZER_SPEAK_END 101
#define USC_ASR_NO_HANDLE_INPUT -91138
#define USC_ASR_SERVICE_FAILED -91001

typedef struct
{
    recog_t *r;
    int said;       /* words were given in this recognition */
    char *result;
} service_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static void take(service_t *s, const char *text)
{
    free(s->result);
    s->result = malloc(strlen(text) + 2);
    strcpy(s->result, s->said && *text ? " " : "");
    strcat(s->result, text);
    if (*text) s->said = 1;
}

int usc_create_service(int64_t *handle)
{
    service_t *s = calloc(1, sizeof(service_t));
    pthread_mutex_lock(&lock);
    s->r = recog_open();
    pthread_mutex_unlock(&lock);
    if (s->r == NULL)
    {
        free(s);
        *handle = 0;
        return USC_ASR_SERVICE_FAILED;
    }
    *handle = (int64_t)(intptr_t)s;
    return USC_ASR_OK;
}

int usc_set_option(int64_t handle, int option_id, const char *value)
{
    return handle == 0 ? USC_ASR_NO_HANDLE_INPUT : USC_ASR_OK;
}

int usc_login_service(int64_t handle)
{
    return handle == 0 ? USC_ASR_NO_HANDLE_INPUT : USC_ASR_OK;
}

int usc_start_recognizer(int64_t handle)
{
    service_t *s = (service_t *)(intptr_t)handle;
    if (s == NULL) return USC_ASR_NO_HANDLE_INPUT;
    recog_finish(s->r);
    s->said = 0;
    take(s, "");
    return USC_ASR_OK;
}

int usc_feed_buffer(int64_t handle, const char *buffer, int len)
{
    service_t *s = (service_t *)(intptr_t)handle;
    if (s == NULL) return USC_ASR_NO_HANDLE_INPUT;
    if (recog_feed(s->r, (const short *)buffer, len / 2) <= 0) return USC_ASR_OK;
    take(s, recog_finish(s->r));
    return USC_RECOGNIZER_SPEAK_END;
}

const char *usc_get_result(int64_t handle)
{
    service_t *s = (service_t *)(intptr_t)handle;
    return s != NULL && s->result != NULL ? s->result : "";
}

int usc_stop_recognizer(int64_t handle)
{
    service_t *s = (service_t *)(intptr_t)handle;
    if (s == NULL) return USC_ASR_NO_HANDLE_INPUT;
    take(s, recog_finish(s->r));
    return USC_ASR_OK;
}

void usc_release_service(int64_t handle)
{
    service_t *s = (service_t *)(intptr_t)handle;
    if (s == NULL) return;
    recog_close(s->r);
    free(s->result);
    free(s);
}
