/*
 * Stand-in for the native exports of the media SDK library WinXYSDK.dll that the engine calls through
 * DllImport (VellaLix.Utils.Common.RestStringSign, PasswordProtection). The real library signs REST requests
 * with the SDK's own key and protects stored passwords with the machine's store; this stand-in, built as
 * libWinXYSDK.dll.so (the name Mono probes for WinXYSDK.dll) for the tests on Linux, signs with plain SHA-256 over the same input (no key) and protects
 * passwords with a reversible byte mask.
 */
#include <stdint.h>
#include <string.h>

static const uint32_t K[64] = {
    0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5, 0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
    0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3, 0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
    0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc, 0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
    0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7, 0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
    0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13, 0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
    0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3, 0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
    0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5, 0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
    0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208, 0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2
};

#define ROR(x, n) (((x) >> (n)) | ((x) << (32 - (n))))

typedef struct { uint32_t h[8]; uint8_t block[64]; size_t used; uint64_t total; } Sha256;

static void sha256_block(Sha256 *s, const uint8_t *p)
{
    uint32_t w[64], a, b, c, d, e, f, g, h, t1, t2;
    int i;
    for (i = 0; i < 16; i++)
        w[i] = (uint32_t)p[4 * i] << 24 | (uint32_t)p[4 * i + 1] << 16 | (uint32_t)p[4 * i + 2] << 8 | p[4 * i + 3];
    for (i = 16; i < 64; i++)
        w[i] = w[i - 16] + (ROR(w[i - 15], 7) ^ ROR(w[i - 15], 18) ^ (w[i - 15] >> 3)) + w[i - 7]
             + (ROR(w[i - 2], 17) ^ ROR(w[i - 2], 19) ^ (w[i - 2] >> 10));
    a = s->h[0]; b = s->h[1]; c = s->h[2]; d = s->h[3]; e = s->h[4]; f = s->h[5]; g = s->h[6]; h = s->h[7];
    for (i = 0; i < 64; i++) {
        t1 = h + (ROR(e, 6) ^ ROR(e, 11) ^ ROR(e, 25)) + ((e & f) ^ (~e & g)) + K[i] + w[i];
        t2 = (ROR(a, 2) ^ ROR(a, 13) ^ ROR(a, 22)) + ((a & b) ^ (a & c) ^ (b & c));
        h = g; g = f; f = e; e = d + t1; d = c; c = b; b = a; a = t1 + t2;
    }
    s->h[0] += a; s->h[1] += b; s->h[2] += c; s->h[3] += d; s->h[4] += e; s->h[5] += f; s->h[6] += g; s->h[7] += h;
}

static void sha256_update(Sha256 *s, const uint8_t *p, size_t len)
{
    while (len--) {
        s->block[s->used++] = *p++;
        s->total++;
        if (s->used == 64) { sha256_block(s, s->block); s->used = 0; }
    }
}

void getSHA256Signature(const uint8_t *uri, int uriLen, const uint8_t *data, int dataLen, uint8_t *sig)
{
    static const uint32_t H0[8] = { 0x6a09e667, 0xbb67ae85, 0x3c6ef372, 0xa54ff53a, 0x510e527f, 0x9b05688c, 0x1f83d9ab, 0x5be0cd19 };
    Sha256 s;
    uint64_t bits;
    uint8_t pad = 0x80, zero = 0;
    int i;
    memcpy(s.h, H0, sizeof H0); s.used = 0; s.total = 0;
    sha256_update(&s, uri, (size_t)uriLen);
    if (data != NULL && dataLen > 0) sha256_update(&s, data, (size_t)dataLen);
    bits = s.total * 8;
    sha256_update(&s, &pad, 1);
    while (s.used != 56) sha256_update(&s, &zero, 1);
    for (i = 7; i >= 0; i--) { uint8_t byte = (uint8_t)(bits >> (8 * i)); sha256_update(&s, &byte, 1); }
    for (i = 0; i < 32; i++) sig[i] = (uint8_t)(s.h[i / 4] >> (24 - 8 * (i % 4)));
}

static int mask(const uint8_t *in, int len, uint8_t *out)
{
    int i;
    for (i = 0; i < len; i++) out[i] = in[i] ^ (uint8_t)(0x5a + i);
    return len;
}

int protectPassword(const uint8_t *plain, int len, uint8_t *output) { return mask(plain, len, output); }

int unprotectPassword(const uint8_t *encrypted, int len, uint8_t *output) { return mask(encrypted, len, output); }
