/*
 * Stand-in for the two functions of Windows CE's coredll.dll that Balls.MessageHandler imports.
 * There is no device hardware key here to register, so both only report success. Built into
 * libcoredll.so, where Mono looks for DllImport("coredll.dll").
 */
int RegisterHotKey(void *hWnd, int id, int fsModifiers, int vlc)
{
	return 1;
}

int UnregisterFunc1(unsigned int fsModifiers, int id)
{
	return 1;
}
