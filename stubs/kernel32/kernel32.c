/* Stand-in for Windows' kernel32 under Mono on Linux: the five calls Form1 makes, on POSIX shared memory. */
#include <fcntl.h>
#include <stdio.h>
#include <sys/mman.h>
#include <unistd.h>

/* A handle is the descriptor plus one, so that 0 stays "no handle". */
void *OpenFileMapping(int access, int inherit, const char *name)
{
    char path[256];
    snprintf(path, sizeof path, "/%s", name);
    int fd = shm_open(path, O_RDWR, 0);
    return fd < 0 ? NULL : (void *)(long)(fd + 1);
}

void *MapViewOfFile(void *handle, unsigned access, unsigned offsetHigh, unsigned offsetLow, unsigned size)
{
    void *view = mmap(NULL, size, PROT_READ | PROT_WRITE, MAP_SHARED, (int)(long)handle - 1, 0);
    return view == MAP_FAILED ? NULL : view;
}

int UnmapViewOfFile(void *view)
{
    return munmap(view, 1) == 0;
}

int CloseHandle(void *handle)
{
    return close((int)(long)handle - 1) == 0;
}

void Sleep(int milliseconds)
{
    usleep((useconds_t)milliseconds * 1000);
}
