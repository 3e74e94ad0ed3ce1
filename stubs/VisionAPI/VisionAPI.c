/* Stand-in for the Panini Vision API library (VisionAPI.dll): one simulated sorter over the folder
 * SCANNER_FEEDER/VisionAPI/, each cheque <stem>.front.tif, its <stem>.rear.tif (a sorter images both sides)
 * and optional <stem>.micr, fed in name order. Events are posted as WM_PANINI messages into the window given to
 * StartUp, through Mono's System.Windows.Forms.XplatUI.PostMessage called with the Mono embedding API. */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <time.h>

enum { EV_SORTER_CONNECTED = 0, EV_DOCUMENT_ACQUIRED = 2, EV_CODELINE_SCANNED = 3, EV_DEVICE_EXCEPTION = 6,
       EV_IMAGES_READY = 7, EV_DOCUMENT_COMPLETE = 9, EV_SORTER_ON_STANDBY = 10, EV_SORTER_WARNING = 12 };
enum { STATE_SHUTDOWN = 0, STATE_STARTING_UP = 1, STATE_ONLINE = 5, STATE_FEEDING = 8 };
enum { DEVICE_ERR_FEEDER_EMPTY = 30, IMAGE_FRONT = 0, IMAGE_REAR = 2, IMAGE_COUNT = 5, MAX_CHEQUES = 256 };

typedef struct { void *Buffer; int32_t Length; } CompressedImage;
typedef struct { uint32_t DocNumber; CompressedImage *Images; int32_t SnippetFront; } ImagesStruct;
typedef struct { uint32_t Format, Paging, Resolution, ColorDepth, Threshold; } ImageProperties;
typedef struct { int32_t Enable, Front; uint32_t X, Y, Width, Height, Orientation, Color, Compression; int32_t Millimeters; } SnippetProperties;
typedef struct {
    int32_t bMICREnable; uint32_t nMICRFont; int32_t bMICRSaveSamples; uint32_t nMICRSpaces; char nRejectSymbol;
    uint32_t nReserved; int32_t bReserved; ImageProperties Front1, Front2, Rear1, Rear2; SnippetProperties Snippets[10];
    int32_t bPrintEnable, bOneDoc; uint32_t nFeedingMode;
} DeviceParameters;
typedef struct { int32_t height, width, escapement, orientation, weight; uint8_t flags[8]; char faceName[32]; } LogFont;

#define LOW_MEMORY_START 0x10000000u
#define LOW_MEMORY_END 0x7FFF0000u

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t taken = PTHREAD_COND_INITIALIZER;
static uint32_t images_taken;
static pthread_t feeder;
static int feeding, stop_feeding;
static unsigned int device_id, next_device_id = 1, state, device_error, api_error, engine;
static int micr_enabled = 1;
static void *window;
static int window_message;
static char *codelines[MAX_CHEQUES];
static int codeline_in, codeline_out;

static const char *folder(char *path, size_t size)
{
    const char *root = getenv("SCANNER_FEEDER");
    snprintf(path, size, "%s/VisionAPI", root ? root : "");
    return path;
}

static int compare_names(const void *a, const void *b) { return strcmp(*(char *const *)a, *(char *const *)b); }

/* The cheques' front image file names, sorted; returns how many. */
static int cheques(char **names, int max)
{
    char path[4096];
    DIR *dir = opendir(folder(path, sizeof path));
    int count = 0;
    struct dirent *entry;
    if (!dir) return -1;
    while ((entry = readdir(dir)) && count < max)
        if (strstr(entry->d_name, ".front.tif")) names[count++] = strdup(entry->d_name);
    closedir(dir);
    qsort(names, count, sizeof *names, compare_names);
    return count;
}

static char *read_file(const char *name, long *length)
{
    char path[4096], feeder[2048];
    char *data = NULL;
    FILE *f;
    snprintf(path, sizeof path, "%s/%s", folder(feeder, sizeof feeder), name);
    *length = 0;
    if (!(f = fopen(path, "rb"))) return NULL;
    fseek(f, 0, SEEK_END);
    *length = ftell(f);
    fseek(f, 0, SEEK_SET);
    data = malloc(*length + 1);
    *length = fread(data, 1, *length, f);
    data[*length] = 0;
    fclose(f);
    return data;
}

static void post(int event, intptr_t lparam)
{
    void *(*root_domain)(void) = dlsym(RTLD_DEFAULT, "mono_get_root_domain");
    void *(*thread_attach)(void *) = dlsym(RTLD_DEFAULT, "mono_thread_attach");
    void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
    void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*method_from_name)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    void *(*runtime_invoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    void *image, *method, *exception = NULL;
    intptr_t wparam = event;
    void *args[4] = { &window, &window_message, &wparam, &lparam };

    if (!root_domain || !window) return;
    thread_attach(root_domain());
    image = image_loaded("System.Windows.Forms");
    method = image ? method_from_name(class_from_name(image, "System.Windows.Forms", "XplatUI"), "PostMessage", 4) : NULL;
    if (method) runtime_invoke(method, NULL, args, &exception);
}

/* One block below 2 GB for each cheque: the ImagesStruct, its image array and the image bytes. */
static ImagesStruct *images_buffer(uint32_t doc, char *front, long front_length, char *rear, long rear_length)
{
    size_t header = sizeof(size_t) + sizeof(ImagesStruct) + IMAGE_COUNT * sizeof(CompressedImage);
    size_t size = header + front_length + rear_length;
    static uintptr_t hint = LOW_MEMORY_START;
    char *block = MAP_FAILED;
    ImagesStruct *images;
    size = (size + 0xFFFF) & ~(size_t)0xFFFF;
    /* PaniniWindow reads the pointer as a 32-bit int, as the real 32-bit driver gives it. */
    for (int tries = 0; block == MAP_FAILED && tries < 4096; tries++) {
        if (hint + size >= LOW_MEMORY_END) hint = LOW_MEMORY_START;
        block = mmap((void *)hint, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, -1, 0);
        hint += size;
    }
    if (block == MAP_FAILED) return NULL;
    *(size_t *)block = size;
    images = (ImagesStruct *)(block + sizeof(size_t));
    images->DocNumber = doc;
    images->Images = (CompressedImage *)(images + 1);
    images->Images[IMAGE_FRONT].Buffer = block + header;
    images->Images[IMAGE_FRONT].Length = front_length;
    memcpy(block + header, front, front_length);
    images->Images[IMAGE_REAR].Buffer = block + header + front_length;
    images->Images[IMAGE_REAR].Length = rear_length;
    if (rear_length) memcpy(block + header + front_length, rear, rear_length);
    return images;
}

static void *feed(void *unused)
{
    char *names[MAX_CHEQUES];
    int count = cheques(names, MAX_CHEQUES);
    uint32_t doc;
    struct timespec deadline;
    images_taken = 0;
    for (int i = 0; i < count; i++) {
        char stem[1024], file[1100], *front, *rear, *micr;
        long front_length, rear_length, micr_length;
        if (!stop_feeding) {
            doc = i + 1;
            snprintf(stem, sizeof stem, "%.*s", (int)(strstr(names[i], ".front.tif") - names[i]), names[i]);
            post(EV_DOCUMENT_ACQUIRED, doc);
            if (micr_enabled) {
                snprintf(file, sizeof file, "%s.micr", stem);
                micr = read_file(file, &micr_length);
                if (micr) micr[strcspn(micr, "\r\n")] = 0;
                pthread_mutex_lock(&lock);
                codelines[codeline_in++ % MAX_CHEQUES] = micr ? micr : strdup("");
                pthread_mutex_unlock(&lock);
                post(EV_CODELINE_SCANNED, doc);
            }
            post(EV_SORTER_WARNING, doc);
            front = read_file(names[i], &front_length);
            snprintf(file, sizeof file, "%s.rear.tif", stem);
            rear = read_file(file, &rear_length);
            post(EV_IMAGES_READY, (intptr_t)images_buffer(doc, front, front_length, rear, rear_length));
            free(front); free(rear);
            post(EV_DOCUMENT_COMPLETE, doc);
            /* The next cheque once the window has taken this one's images (a second at most): Mono's queue of
             * posted messages keeps their order only while it stays short. */
            clock_gettime(CLOCK_REALTIME, &deadline);
            deadline.tv_sec++;
            pthread_mutex_lock(&lock);
            while (!stop_feeding && images_taken != doc && pthread_cond_timedwait(&taken, &lock, &deadline) != ETIMEDOUT) ;
            pthread_mutex_unlock(&lock);
        }
        free(names[i]);
    }
    state = STATE_ONLINE;
    post(EV_SORTER_ON_STANDBY, 0);
    return NULL;
}

static void end_feeding(void)
{
    if (!feeding) return;
    pthread_mutex_lock(&lock);
    stop_feeding = 1;
    pthread_cond_signal(&taken);
    pthread_mutex_unlock(&lock);
    pthread_join(feeder, NULL);
    feeding = 0;
}

int VApiSetDeviceEngine(unsigned int new_engine) { engine = new_engine; return 1; }

unsigned int StartUp(void *hwnd, int message)
{
    char path[4096];
    DIR *dir = opendir(folder(path, sizeof path));
    if (!dir) { api_error = 1; return 0; }
    closedir(dir);
    end_feeding();
    window = hwnd;
    window_message = message;
    device_id = next_device_id++;
    state = STATE_STARTING_UP;
    device_error = 0;
    post(EV_SORTER_CONNECTED, 0);
    return device_id;
}

int ShutDown(unsigned int id)
{
    if (id != device_id) return 0;
    end_feeding();
    device_id = 0;
    state = STATE_SHUTDOWN;
    return 1;
}

int GetDeviceState(unsigned int id, unsigned int *device_state)
{
    *device_state = id && id == device_id ? state : STATE_SHUTDOWN;
    return 1;
}

int GetSerialNumber(unsigned int id, char *buffer, int size)
{
    long length;
    char *serial = id == device_id ? read_file("serial", &length) : NULL;
    snprintf(buffer, size, "%s", serial ? serial : "");
    buffer[strcspn(buffer, "\r\n")] = 0;
    free(serial);
    return serial != NULL;
}

int SetDeviceParameters(unsigned int id, DeviceParameters parameters)
{
    if (id != device_id) return 0;
    micr_enabled = parameters.bMICREnable;
    return 1;
}

int SendPrinterData(unsigned int id, int font, LogFont log_font, char *text, int lines, void *bitmap, int x, int y)
{
    return id == device_id;
}

int OnLine(unsigned int id)
{
    if (id != device_id) return 0;
    state = STATE_ONLINE;
    return 1;
}

int IsFeederEmpty(unsigned int id, int *empty)
{
    char *names[MAX_CHEQUES];
    int count = cheques(names, MAX_CHEQUES);
    for (int i = 0; i < count; i++) free(names[i]);
    *empty = count <= 0;
    return 1;
}

int StartFeeding(unsigned int id)
{
    int empty;
    if (id != device_id || state != STATE_ONLINE) { api_error = 2; return 0; }
    end_feeding();
    IsFeederEmpty(id, &empty);
    if (empty) {
        device_error = DEVICE_ERR_FEEDER_EMPTY;
        post(EV_DEVICE_EXCEPTION, id);
        return 1;
    }
    device_error = 0;
    state = STATE_FEEDING;
    stop_feeding = 0;
    feeding = 1;
    pthread_create(&feeder, NULL, feed, NULL);
    return 1;
}

int StopFeeding(unsigned int id)
{
    if (id != device_id) return 0;
    end_feeding();
    state = STATE_ONLINE;
    return 1;
}

int GetDeviceError(unsigned int id, unsigned int *error) { *error = id == device_id ? device_error : 0; return 1; }

int GetApiError(unsigned int *error) { *error = api_error; return 1; }

int GetApiErrorString(char *buffer, int size)
{
    snprintf(buffer, size, "%s", api_error == 1 ? "No device" : api_error == 2 ? "Device not online" : "");
    return 1;
}

int GetMICRCodeline(unsigned int id, char *buffer, unsigned int size)
{
    char *codeline = NULL;
    pthread_mutex_lock(&lock);
    if (codeline_out < codeline_in) codeline = codelines[codeline_out++ % MAX_CHEQUES];
    pthread_mutex_unlock(&lock);
    snprintf(buffer, size, "%s", codeline ? codeline : "");
    free(codeline);
    return codeline != NULL;
}

int SetPocket(unsigned int id, unsigned int document, int pocket) { return id == device_id; }

int FreeTrack(unsigned int id, int direction) { return id == device_id; }

int FreeImagesBuffer(ImagesStruct *images)
{
    char *block = (char *)images->Images - sizeof(ImagesStruct) - sizeof(size_t);
    pthread_mutex_lock(&lock);
    images_taken = images->DocNumber;
    pthread_cond_signal(&taken);
    pthread_mutex_unlock(&lock);
    munmap(block, *(size_t *)block);
    return 1;
}
