/* The pocketsphinx part of the SDK stand-ins (see sphinx.h); ../usc builds it too. */
#include <stdlib.h>
#include <string.h>
#include <pocketsphinx.h>
#include "sphinx.h"

struct recog
{
    ps_decoder_t *ps;
    int started;    /* an utterance is open */
    long silence;   /* samples since speech was last heard, -1 before any */
    char *text;
};

recog_t *recog_open(void)
{
    cmd_ln_t *config = cmd_ln_init(NULL, ps_args(), TRUE,
        "-hmm", MODELDIR "/en-us/en-us", "-lm", MODELDIR "/en-us/en-us.lm.bin",
        "-dict", MODELDIR "/en-us/cmudict-en-us.dict", "-logfn", "/dev/null", NULL);
    if (config == NULL) return NULL;
    recog_t *r = calloc(1, sizeof(recog_t));
    r->ps = ps_init(config);
    cmd_ln_free_r(config);
    if (r->ps == NULL)
    {
        free(r);
        return NULL;
    }
    r->silence = -1;
    return r;
}

long recog_feed(recog_t *r, const short *pcm, long n)
{
    if (!r->started)
    {
        ps_start_utt(r->ps);
        r->started = 1;
        r->silence = -1;
    }
    ps_process_raw(r->ps, pcm, n, FALSE, FALSE);
    if (ps_get_in_speech(r->ps)) r->silence = 0;
    else if (r->silence >= 0) r->silence += n;
    return r->silence < 0 ? -1 : r->silence / 16;
}

const char *recog_finish(recog_t *r)
{
    free(r->text);
    r->text = NULL;
    if (r->started)
    {
        ps_end_utt(r->ps);
        r->started = 0;
        const char *hyp = ps_get_hyp(r->ps, NULL);
        if (hyp != NULL) r->text = strdup(hyp);
    }
    return r->text != NULL ? r->text : "";
}

void recog_close(recog_t *r)
{
    if (r == NULL) return;
    if (r->started) ps_end_utt(r->ps);
    ps_free(r->ps);
    free(r->text);
    free(r);
}
