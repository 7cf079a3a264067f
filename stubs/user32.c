/* Stand-in for MessageBoxW from Windows' user32.dll: writes "caption: text" to
   standard error as UTF-8 (the launcher's texts stay in the Basic Multilingual
   Plane) and answers IDOK, as if the user had pressed OK. */
#include <stdio.h>

static void put_utf8(const unsigned short *s)
{
    for (; s && *s; s++) {
        unsigned long c = *s;
        if (c < 0x80) {
            fputc((int)c, stderr);
        } else if (c < 0x800) {
            fputc(0xC0 | (int)(c >> 6), stderr);
            fputc(0x80 | (int)(c & 0x3F), stderr);
        } else {
            fputc(0xE0 | (int)(c >> 12), stderr);
            fputc(0x80 | (int)((c >> 6) & 0x3F), stderr);
            fputc(0x80 | (int)(c & 0x3F), stderr);
        }
    }
}

int MessageBoxW(void *hWnd, const unsigned short *text, const unsigned short *caption, unsigned type)
{
    (void)hWnd;
    (void)type;
    put_utf8(caption);
    fputs(": ", stderr);
    put_utf8(text);
    fputc('\n', stderr);
    fflush(stderr);
    return 1;
}
