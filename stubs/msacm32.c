/*
 * Stand-in für Windows' msacm32.dll (Audio Compression Manager), nur für Linux.
 * Enthält nur die Funktionen, die NAudios AcmStream (WaveFormatConversionStream) aufruft,
 * und wandelt PCM zwischen Kanalzahlen bei gleicher Samplerate und Bittiefe (8 und 16 Bit):
 * nach Mono wird je Frame der Mittelwert der Kanäle genommen, aus Mono wird das Sample in
 * jeden Kanal kopiert, gleiche Formate werden kopiert. Alles andere: ACMERR_NOTPOSSIBLE.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MMSYSERR_NOERROR 0
#define ACMERR_NOTPOSSIBLE 512
#define ACM_STREAMSIZEF_DESTINATION 1
#define ACMSTREAMHEADER_STATUSF_DONE 0x10000
#define ACMSTREAMHEADER_STATUSF_PREPARED 0x20000

#pragma pack(push, 2)
typedef struct
{
    uint16_t wFormatTag;
    int16_t nChannels;
    int32_t nSamplesPerSec;
    int32_t nAvgBytesPerSec;
    int16_t nBlockAlign;
    int16_t wBitsPerSample;
    int16_t cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

/* Layout wie NAudios AcmStreamHeaderStruct */
typedef struct
{
    int32_t cbStruct;
    int32_t fdwStatus;
    void *dwUser;
    uint8_t *pbSrc;
    int32_t cbSrcLength;
    int32_t cbSrcLengthUsed;
    void *dwSrcUser;
    uint8_t *pbDst;
    int32_t cbDstLength;
    int32_t cbDstLengthUsed;
    void *dwDstUser;
} ACMSTREAMHEADER;

typedef struct
{
    WAVEFORMATEX src;
    WAVEFORMATEX dst;
} STREAM;

int acmStreamOpen(STREAM **phas, void *had, const WAVEFORMATEX *src, const WAVEFORMATEX *dst,
                  void *filter, void *callback, void *instance, int32_t flags)
{
    if (src->wFormatTag != 1 || dst->wFormatTag != 1 || src->nSamplesPerSec != dst->nSamplesPerSec
        || src->wBitsPerSample != dst->wBitsPerSample || (src->wBitsPerSample != 8 && src->wBitsPerSample != 16)
        || (src->nChannels != dst->nChannels && src->nChannels != 1 && dst->nChannels != 1))
    {
        return ACMERR_NOTPOSSIBLE;
    }
    STREAM *stream = malloc(sizeof(STREAM));
    stream->src = *src;
    stream->dst = *dst;
    *phas = stream;
    return MMSYSERR_NOERROR;
}

int acmStreamSize(STREAM *has, int32_t cbInput, int32_t *pdwOutputBytes, int32_t flags)
{
    if (flags & ACM_STREAMSIZEF_DESTINATION)
    {
        *pdwOutputBytes = cbInput / has->dst.nBlockAlign * has->src.nBlockAlign;
    }
    else
    {
        *pdwOutputBytes = cbInput / has->src.nBlockAlign * has->dst.nBlockAlign;
    }
    return MMSYSERR_NOERROR;
}

int acmStreamPrepareHeader(STREAM *has, ACMSTREAMHEADER *pash, int32_t flags)
{
    pash->fdwStatus |= ACMSTREAMHEADER_STATUSF_PREPARED;
    return MMSYSERR_NOERROR;
}

int acmStreamUnprepareHeader(STREAM *has, ACMSTREAMHEADER *pash, int32_t flags)
{
    pash->fdwStatus &= ~ACMSTREAMHEADER_STATUSF_PREPARED;
    return MMSYSERR_NOERROR;
}

static int GetSample(const uint8_t *p, int bits)
{
    return bits == 8 ? p[0] : (int16_t)(p[0] | p[1] << 8);
}

static void SetSample(uint8_t *p, int bits, int value)
{
    p[0] = (uint8_t)value;
    if (bits == 16)
    {
        p[1] = (uint8_t)(value >> 8);
    }
}

int acmStreamConvert(STREAM *has, ACMSTREAMHEADER *pash, int32_t flags)
{
    int bits = has->src.wBitsPerSample;
    int bytes = bits / 8;
    int srcChannels = has->src.nChannels;
    int dstChannels = has->dst.nChannels;
    int frames = pash->cbSrcLength / has->src.nBlockAlign;
    if (frames > pash->cbDstLength / has->dst.nBlockAlign)
    {
        frames = pash->cbDstLength / has->dst.nBlockAlign;
    }
    for (int f = 0; f < frames; f++)
    {
        const uint8_t *in = pash->pbSrc + f * has->src.nBlockAlign;
        uint8_t *out = pash->pbDst + f * has->dst.nBlockAlign;
        if (srcChannels == dstChannels)
        {
            memcpy(out, in, has->src.nBlockAlign);
        }
        else if (dstChannels == 1)
        {
            int sum = 0;
            for (int c = 0; c < srcChannels; c++)
            {
                sum += GetSample(in + c * bytes, bits);
            }
            SetSample(out, bits, sum / srcChannels);
        }
        else
        {
            for (int c = 0; c < dstChannels; c++)
            {
                memcpy(out + c * bytes, in, bytes);
            }
        }
    }
    pash->cbSrcLengthUsed = frames * has->src.nBlockAlign;
    pash->cbDstLengthUsed = frames * has->dst.nBlockAlign;
    pash->fdwStatus |= ACMSTREAMHEADER_STATUSF_DONE;
    return MMSYSERR_NOERROR;
}

int acmStreamReset(STREAM *has, int32_t flags)
{
    return MMSYSERR_NOERROR;
}

int acmStreamClose(STREAM *has, int32_t flags)
{
    free(has);
    return MMSYSERR_NOERROR;
}
