/*
 * Stand-in for the Windows shell (shell32.dll), which is not here: only SHGetFileInfo, which
 * Alleza.Tool.AstShell calls for a file's small icon, and user32.dll's DestroyIcon, with which
 * AstShell frees that icon. It does not look at the file; it hands back a blank 16x16 icon made
 * with libgdiplus, which Icon.FromHandle takes under Mono.
 * Mapped by Alleza.dll.config (dllmap shell32.dll and user32.dll -> libshell32.so); built by
 * Alleza.csproj.
 */
#include <stdint.h>
#include <stddef.h>

typedef struct {
	uint32_t GdiplusVersion;
	void *DebugEventCallback;
	int SuppressBackgroundThread;
	int SuppressExternalCodecs;
} GdiplusStartupInput;

/* The head of SHFILEINFO: the icon handle comes first. */
typedef struct {
	void *hIcon;
	int32_t iIcon;
	uint32_t dwAttributes;
} SHFILEINFO_HEAD;

extern int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, void **bitmap);
extern int GdipCreateHICONFromBitmap(void *bitmap, void **hicon);
extern int GdipDisposeImage(void *image);

#define PixelFormat32bppARGB 0x0026200A
#define SHGFI_ICON 0x100

void *SHGetFileInfo(const char *pszPath, uint32_t dwFileAttributes, SHFILEINFO_HEAD *psfi, uint32_t cbFileInfo, uint32_t uFlags)
{
	static uintptr_t token = 0;
	GdiplusStartupInput input = { 1, NULL, 0, 0 };
	void *bitmap = NULL;
	void *icon = NULL;

	(void)pszPath; (void)dwFileAttributes; (void)cbFileInfo;
	if (psfi == NULL || !(uFlags & SHGFI_ICON))
		return NULL;
	if (token == 0 && GdiplusStartup(&token, &input, NULL) != 0)
		return NULL;
	if (GdipCreateBitmapFromScan0(16, 16, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
		return NULL;
	GdipCreateHICONFromBitmap(bitmap, &icon);
	GdipDisposeImage(bitmap);
	psfi->hIcon = icon;
	return icon;
}

int DestroyIcon(void *hIcon)
{
	return GdipDisposeImage(hIcon) == 0;
}
