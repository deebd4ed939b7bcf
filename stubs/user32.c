/* Stand-in for the Windows window manager (user32.dll): there is no window here. */
void *GetActiveWindow(void) { return 0; }
int ShowWindowAsync(void *window, int command) { return 0; }
