/* DirectShow stand-in (for the tests and the example only): Windows' ole32 and its System Device
 * Enumerator are not on these machines. Mono finds this libole32.so through LD_LIBRARY_PATH. Its
 * CoCreateInstance serves the System Device Enumerator alone, which lists one video input device
 * for each consecutive environment variable ELTERIO_CAMERA_<N> that is set (N from 0), named after
 * the frames that stand-in camera shows; each device's IPropertyBag answers "FriendlyName". */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;
typedef struct Object Object;
typedef HRESULT (*Method)();
struct Object { Method *vtable; int refs; int device; int position; };

enum { S_OK = 0, S_FALSE = 1 };
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)

#define COM_GUID(a, b, c) { a, b, c, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } }
static const GUID IID_IUnknown = COM_GUID(0x00000000, 0, 0);
static const GUID IID_IEnumMoniker = COM_GUID(0x00000102, 0, 0);
static const GUID IID_IMoniker = COM_GUID(0x0000000F, 0, 0);
static const GUID IID_ICreateDevEnum = { 0x29840822, 0x5B84, 0x11D0, { 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86 } };
static const GUID CLSID_SystemDeviceEnum = { 0x62BE5D10, 0x60EB, 0x11D0, { 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86 } };
static const GUID CLSID_VideoInputDeviceCategory = { 0x860BB310, 0x5D01, 0x11D0, { 0xBD, 0x3B, 0x00, 0xA0, 0xC9, 0x11, 0xCE, 0x86 } };
static const GUID IID_IPropertyBag = { 0x55272A00, 0x42CB, 0x11CE, { 0x81, 0x35, 0x00, 0xAA, 0x00, 0x4B, 0xB8, 0x51 } };

static Method DevEnumVtable[4], EnumMonikerVtable[7], MonikerVtable[23], PropertyBagVtable[5];

static int Same(const GUID *x, const GUID *y) { return memcmp(x, y, sizeof(GUID)) == 0; }

static const char *CameraFrames(int device)
{
    char name[32];
    snprintf(name, sizeof name, "ELTERIO_CAMERA_%d", device);
    return getenv(name);
}

static Object *New(Method *vtable, int device)
{
    Object *object = calloc(1, sizeof(Object));
    object->vtable = vtable;
    object->refs = 1;
    object->device = device;
    return object;
}

static HRESULT AddRef(Object *self) { return ++self->refs; }

static HRESULT Release(Object *self)
{
    int refs = --self->refs;
    if (refs == 0)
        free(self);
    return refs;
}

/* Each object answers IUnknown and its own interface, the two that Mono asks for. */
static HRESULT QueryInterface(Object *self, const GUID *iid, void **result)
{
    const GUID *own = self->vtable == DevEnumVtable ? &IID_ICreateDevEnum
                    : self->vtable == EnumMonikerVtable ? &IID_IEnumMoniker
                    : self->vtable == MonikerVtable ? &IID_IMoniker : &IID_IPropertyBag;
    if (!Same(iid, &IID_IUnknown) && !Same(iid, own)) {
        *result = NULL;
        return E_NOINTERFACE;
    }
    AddRef(self);
    *result = self;
    return S_OK;
}

static HRESULT NotImplemented(void) { return E_NOTIMPL; }

/* ICreateDevEnum::CreateClassEnumerator: an empty category gives S_FALSE and no enumerator. */
static HRESULT CreateClassEnumerator(Object *self, const GUID *category, Object **result, uint32_t flags)
{
    (void)self; (void)flags;
    *result = NULL;
    if (!Same(category, &CLSID_VideoInputDeviceCategory) || CameraFrames(0) == NULL)
        return S_FALSE;
    *result = New(EnumMonikerVtable, 0);
    return S_OK;
}

/* IEnumMoniker::Next hands out one moniker per stand-in camera, in device order. */
static HRESULT Next(Object *self, uint32_t count, Object **monikers, uint32_t *fetched)
{
    uint32_t n = 0;
    while (n < count && CameraFrames(self->position) != NULL)
        monikers[n++] = New(MonikerVtable, self->position++);
    if (fetched != NULL)
        *fetched = n;
    return n == count ? S_OK : S_FALSE;
}

/* IMoniker::BindToStorage gives the device's property bag. */
static HRESULT BindToStorage(Object *self, void *context, void *left, const GUID *iid, void **result)
{
    (void)context; (void)left;
    *result = NULL;
    if (!Same(iid, &IID_IPropertyBag))
        return E_NOINTERFACE;
    *result = New(PropertyBagVtable, self->device);
    return S_OK;
}

/* IPropertyBag::Read fills the VARIANT with a BSTR in Mono's layout: one malloc block of the byte
 * length, the UTF-16 characters and a terminating 0, pointed at the characters. */
static HRESULT Read(Object *self, const uint16_t *property, uint8_t *variant, void *log)
{
    static const char friendly_name[] = "FriendlyName";
    char name[512];
    const char *frames = CameraFrames(self->device), *file;
    uint32_t *bstr;
    size_t i, length;
    (void)log;
    for (i = 0; friendly_name[i] != 0 && property[i] == (uint16_t)friendly_name[i]; i++)
        ;
    if (friendly_name[i] != 0 || property[i] != 0)
        return E_INVALIDARG;
    if (frames == NULL)
        return E_INVALIDARG;
    file = strrchr(frames, '/');
    length = (size_t)snprintf(name, sizeof name, "Stand-in camera %d (%s)", self->device, file ? file + 1 : frames);
    if (length >= sizeof name)
        length = sizeof name - 1;
    bstr = malloc(4 + 2 * length + 2);
    bstr[0] = (uint32_t)(2 * length);
    for (i = 0; i <= length; i++)
        ((uint16_t *)(bstr + 1))[i] = (uint8_t)name[i];
    *(uint16_t *)variant = 8; /* VT_BSTR */
    *(void **)(variant + 8) = bstr + 1;
    return S_OK;
}

static void Fill(Method *vtable, int size)
{
    int i;
    vtable[0] = (Method)QueryInterface;
    vtable[1] = (Method)AddRef;
    vtable[2] = (Method)Release;
    for (i = 3; i < size; i++)
        vtable[i] = (Method)NotImplemented;
}

HRESULT CoCreateInstance(const GUID *clsid, void *outer, uint32_t context, const GUID *iid, void **result)
{
    Object *devEnum;
    HRESULT status;
    (void)context;
    *result = NULL;
    if (!Same(clsid, &CLSID_SystemDeviceEnum))
        return REGDB_E_CLASSNOTREG;
    if (outer != NULL)
        return CLASS_E_NOAGGREGATION;
    Fill(DevEnumVtable, 4);
    Fill(EnumMonikerVtable, 7);
    Fill(MonikerVtable, 23);
    Fill(PropertyBagVtable, 5);
    DevEnumVtable[3] = (Method)CreateClassEnumerator;
    EnumMonikerVtable[3] = (Method)Next;
    MonikerVtable[9] = (Method)BindToStorage;
    PropertyBagVtable[3] = (Method)Read;
    devEnum = New(DevEnumVtable, 0);
    status = QueryInterface(devEnum, iid, result);
    Release(devEnum);
    return status;
}
