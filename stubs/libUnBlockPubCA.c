/* Stand-in for the card vendor's native library libUnBlockPubCA.dll and for the readers and cards
 * that it drives. The folder "readers" in the current directory holds one file for each reader
 * that has a card in it: the file's name is the reader's name, its first line is the card's SO PIN
 * in hex digits and its second line is the card's PIN. */
#include <dirent.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

#define WRONG_PIN 0xA0
#define NO_CARD 0xE0

typedef struct
{
    char path[1024];
    char sopin[256];
    char pin[256];
} card;

/* Converts inlen bytes of in between two encodings into out; returns the bytes written. */
static size_t convert(const char *to, const char *from, const char *in, size_t inlen, char *out, size_t outlen)
{
    iconv_t cd = iconv_open(to, from);
    char *inp = (char *)in, *outp = out;
    size_t left = outlen;
    iconv(cd, &inp, &inlen, &outp, &left);
    iconv_close(cd);
    return outlen - left;
}

static void read_line(FILE *f, char *line, int size)
{
    if (!fgets(line, size, f))
        line[0] = 0;
    line[strcspn(line, "\r\n")] = 0;
}

/* Reads the card in the reader; returns 0 when the reader has no card. */
static int read_card(const uint16_t *reader, card *c)
{
    size_t n = 0, used;
    FILE *f;
    if (!reader)
        return 0;
    while (reader[n])
        n++;
    strcpy(c->path, "readers/");
    used = strlen(c->path);
    used += convert("UTF-8", "UTF-16LE", (const char *)reader, n * 2, c->path + used, sizeof c->path - used - 1);
    c->path[used] = 0;
    f = fopen(c->path, "r");
    if (!f)
        return 0;
    read_line(f, c->sopin, sizeof c->sopin);
    read_line(f, c->pin, sizeof c->pin);
    fclose(f);
    return 1;
}

static int write_pin(const card *c, const uint8_t *pin, int len)
{
    FILE *f = fopen(c->path, "w");
    if (!f)
        return NO_CARD;
    fprintf(f, "%s\n%.*s\n", c->sopin, len, (const char *)pin);
    fclose(f);
    return 0;
}

int CIOP_ListReaders(uint8_t *buffer, int *len)
{
    char names[65536];
    size_t used = 0;
    int given = *len;
    struct dirent *entry;
    DIR *dir = opendir("readers");
    while (dir && (entry = readdir(dir)))
    {
        if (entry->d_name[0] == '.')
            continue;
        used += convert("UTF-16LE", "UTF-8", entry->d_name, strlen(entry->d_name), names + used, sizeof names - used - 4);
        names[used++] = 0;
        names[used++] = 0;
    }
    if (dir)
        closedir(dir);
    names[used++] = 0;
    names[used++] = 0;
    *len = (int)used;
    if (!buffer)
        return 0;
    if (given < (int)used)
        return -1;
    memcpy(buffer, names, used);
    return 0;
}

int PubCACardUnblockPIN(const uint16_t *reader, const uint8_t *soPin, int soPinLen, const uint8_t *newPin, int newPinLen)
{
    card user;
    char digits[3];
    if (!read_card(reader, &user))
        return NO_CARD;
    if (strlen(user.sopin) != (size_t)soPinLen * 2)
        return WRONG_PIN;
    for (int i = 0; i < soPinLen; i++)
    {
        sprintf(digits, "%02X", soPin[i]);
        if (strncasecmp(digits, user.sopin + 2 * i, 2) != 0)
            return WRONG_PIN;
    }
    return write_pin(&user, newPin, newPinLen);
}

int PubCACardUnblockPINwithSAM(const uint16_t *samReader, const uint16_t *userReader, const uint8_t *samPin, int samPinLen, const uint8_t *newPin, int newPinLen)
{
    card sam, user;
    if (!read_card(samReader, &sam) || !read_card(userReader, &user))
        return NO_CARD;
    if (strlen(sam.pin) != (size_t)samPinLen || memcmp(sam.pin, samPin, samPinLen) != 0)
        return WRONG_PIN;
    return write_pin(&user, newPin, newPinLen);
}
