/*
 * Stand-in for the card reader's Module.dll, a device DLL: the three exports the program calls,
 * __stdcall, with the signatures of Singleton's delegates. The card on the reader is the text
 * file card.txt in the working folder, holding the card's 4 bytes as 8 hex digits.
 * Build: i686-w64-mingw32-gcc -shared -Wl,--kill-at -o Module.dll Module.c
 */
#include <stdio.h>
#include <string.h>
#include <windows.h>

#define NO_CARD 0x4E

/* port is "\\.\" followed by the comm setting; an empty name can't be opened. */
__declspec(dllexport) HANDLE __stdcall CommOpenWithBaut(const char *port, int baud)
{
    (void)baud;
    if (strlen(port) <= strlen("\\\\.\\"))
    {
        return 0;
    }
    return (HANDLE)1;
}

__declspec(dllexport) int __stdcall CommClose(HANDLE hComHandle)
{
    (void)hComHandle;
    return 0;
}

/* Fills cardId with the card's 4 bytes, most significant first. */
__declspec(dllexport) int __stdcall RF_GetCardID(HANDLE hComHandle, unsigned char *cardId)
{
    unsigned int value;
    int read;
    FILE *card = fopen("card.txt", "r");
    (void)hComHandle;
    if (card == NULL)
    {
        return NO_CARD;
    }
    read = fscanf(card, "%8x", &value);
    fclose(card);
    if (read != 1)
    {
        return NO_CARD;
    }
    cardId[0] = (unsigned char)(value >> 24);
    cardId[1] = (unsigned char)(value >> 16);
    cardId[2] = (unsigned char)(value >> 8);
    cardId[3] = (unsigned char)value;
    return 0;
}
