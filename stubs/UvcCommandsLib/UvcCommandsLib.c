/*
 * Stand-in for the camera maker's native library UvcCommandsLib.dll, which src/UvcLib.cs calls.
 * The camera is a device and is not rebuilt here: this plain stand-in camera keeps what it is sent
 * and hands it back, so the program and the tests can run without one. Like the camera, it hands
 * the three white-balance gains back high byte first, the reverse of the order they are sent in.
 * It does not know the camera's password, so SetPassword refuses every password.
 */
#include <string.h>

#ifdef _WIN32
#include <windows.h>
#include <oleauto.h>
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

#define PROPERTY_COUNT 10          /* VideoProperty ids 0..9 */
#define EXTENDED_PROPERTY_COUNT 40 /* ExtendedVideoProperty ids 1..39 */
#define MAX_VALUES 4
#define REGISTER_COUNT 256

typedef struct
{
    double properties[PROPERTY_COUNT];
    double extended[EXTENDED_PROPERTY_COUNT][MAX_VALUES];
    int extendedLength[EXTENDED_PROPERTY_COUNT]; /* 0 until the property is first set */
} Settings;

static Settings current, saved;
static int registers[REGISTER_COUNT];

EXPORT int Initialize(void)
{
    return 1;
}

EXPORT void SetProperty(int id, double value)
{
    if (id >= 0 && id < PROPERTY_COUNT)
        current.properties[id] = value;
}

EXPORT double GetProperty(int id)
{
    return id >= 0 && id < PROPERTY_COUNT ? current.properties[id] : 0;
}

EXPORT void SaveSettings(void)
{
    saved = current;
}

EXPORT void ResetSettings(void)
{
    current = saved;
}

EXPORT int SetRegister(int address, int value)
{
    if (address >= 0 && address < REGISTER_COUNT)
        registers[address] = value;
    return 0;
}

EXPORT int SetPassword(const char *password)
{
    (void)password;
    return 0;
}

#ifdef _WIN32
/* Values a property holds before any set: the two regions hold X, Y, Width, Height; the three
   gains two bytes; the green ratios and the position two values; the rest one. */
static int DefaultLength(int id)
{
    switch (id)
    {
    case 20: /* BacklightCompensationRegion */
    case 21: /* WhiteBalanceRegion */
        return 4;
    case 23: /* RedGain */
    case 24: /* GreenGain */
    case 25: /* BlueGain */
    case 36: /* LensShadingGreenRatios */
    case 39: /* LensShadingPosition */
        return 2;
    default:
        return 1;
    }
}

EXPORT SAFEARRAY *GetPropertyExtended(int id)
{
    if (id < 1 || id >= EXTENDED_PROPERTY_COUNT)
        return SafeArrayCreateVector(VT_R8, 0, 0);
    int length = current.extendedLength[id] ? current.extendedLength[id] : DefaultLength(id);
    SAFEARRAY *array = SafeArrayCreateVector(VT_R8, 0, length);
    double *data;
    if (array != NULL && SUCCEEDED(SafeArrayAccessData(array, (void **)&data)))
    {
        if (id >= 23 && id <= 25) /* RedGain, GreenGain, BlueGain: the kept values, reversed */
            for (int i = 0; i < length; i++)
                data[i] = current.extended[id][length - 1 - i];
        else
            memcpy(data, current.extended[id], length * sizeof(double));
        SafeArrayUnaccessData(array);
    }
    return array;
}

EXPORT void SetPropertyExtended(int id, SAFEARRAY *value)
{
    LONG lower, upper;
    double *data;
    if (id < 1 || id >= EXTENDED_PROPERTY_COUNT || value == NULL)
        return;
    if (FAILED(SafeArrayGetLBound(value, 1, &lower)) || FAILED(SafeArrayGetUBound(value, 1, &upper)))
        return;
    int length = (int)(upper - lower + 1);
    if (length > MAX_VALUES)
        length = MAX_VALUES;
    if (FAILED(SafeArrayAccessData(value, (void **)&data)))
        return;
    memcpy(current.extended[id], data, length * sizeof(double));
    current.extendedLength[id] = length;
    SafeArrayUnaccessData(value);
}
#endif
