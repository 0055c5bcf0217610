/* Stand-in for the Windows user32 function ToAscii, which Mono lacks: it turns a virtual key code
   (letters, digits, numpad digits, minus, comma, period) into its character for the Shift state
   that keyState marks (a US keyboard layout). Mapped to user32.dll by the library's .dll.config. */
int ToAscii(unsigned int virtualKey, unsigned int scanCode, const unsigned char *keyState, char *buffer, unsigned int flags)
{
    static const char shiftedDigits[] = ")!@#$%^&*(";
    int shift = keyState != 0 && (keyState[16] & 0x80) != 0;
    char c = 0;

    (void)scanCode;
    (void)flags;

    if (virtualKey >= 'A' && virtualKey <= 'Z')
        c = (char)(shift ? virtualKey : virtualKey + ('a' - 'A'));
    else if (virtualKey >= '0' && virtualKey <= '9')
        c = shift ? shiftedDigits[virtualKey - '0'] : (char)virtualKey;
    else if (virtualKey >= 96 && virtualKey <= 105)
        c = (char)('0' + virtualKey - 96);
    else if (virtualKey == 109 || virtualKey == 189)
        c = shift && virtualKey == 189 ? '_' : '-';
    else if (virtualKey == 188)
        c = shift ? '<' : ',';
    else if (virtualKey == 190)
        c = shift ? '>' : '.';

    if (c == 0)
        return 0;

    buffer[0] = c;
    buffer[1] = 0;
    return 1;
}
