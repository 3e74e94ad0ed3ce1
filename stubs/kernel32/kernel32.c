/* Stand-in for the four kernel32 global-memory calls the project makes (GlobalAlloc, GlobalLock,
 * GlobalUnlock, GlobalFree). Mono maps kernel32.dll imports to the process itself, so this library is preloaded.
 * Handles are small numbers, as moveable global memory is on Windows, so they fit a TWAIN uint item. */
#include <stdint.h>
#include <stdlib.h>
#include <pthread.h>

#define MAX_HANDLES 4096

static void *blocks[MAX_HANDLES + 1];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

void *GlobalAlloc(unsigned int flags, size_t bytes)
{
    void *block = calloc(1, bytes ? bytes : 1);
    intptr_t handle = 0;
    pthread_mutex_lock(&lock);
    for (intptr_t h = 1; block && !handle && h <= MAX_HANDLES; h++)
        if (!blocks[h]) blocks[handle = h] = block;
    pthread_mutex_unlock(&lock);
    if (!handle) free(block);
    return (void *)handle;
}

void *GlobalLock(void *handle)
{
    intptr_t h = (intptr_t)handle;
    return h > 0 && h <= MAX_HANDLES ? blocks[h] : NULL;
}

int GlobalUnlock(void *handle)
{
    return 0;
}

void *GlobalFree(void *handle)
{
    intptr_t h = (intptr_t)handle;
    if (h <= 0 || h > MAX_HANDLES) return handle;
    pthread_mutex_lock(&lock);
    free(blocks[h]);
    blocks[h] = NULL;
    pthread_mutex_unlock(&lock);
    return NULL;
}
