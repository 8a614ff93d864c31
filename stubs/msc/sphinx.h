/* The speech recogniser both SDK stand-ins hand their audio to (stubs/msc, stubs/usc): Debian's
 * pocketsphinx with its US English model, fed 16 kHz 16-bit mono PCM as it arrives. */
#ifndef STUB_SPHINX_H
#define STUB_SPHINX_H

typedef struct recog recog_t;

/* A decoder of its own (one per SDK session, as pocketsphinx decoders are not shared between
 * threads); NULL when the model can't be loaded. */
recog_t *recog_open(void);
/* Decodes n samples; returns how many milliseconds of silence follow the speech heard so far in
 * this utterance, or -1 while no speech has been heard. */
long recog_feed(recog_t *r, const short *pcm, long n);
/* Ends the utterance and returns the words heard in it ("" for none); valid until the next call. */
const char *recog_finish(recog_t *r);
void recog_close(recog_t *r);

#endif
