/* Camera stand-in (a device stand-in, for the tests and the example only): these machines have no
 * camera. OpenCvSharp.dll.config sends OpenCvSharp's two camera calls here; everything else goes
 * to the real OpenCvSharpExtern. Device N plays the image sequence named by the environment
 * variable ELTERIO_CAMERA_<N> (for example /path/a%d.jpg) and starts over at its end, like a live
 * camera. With the variable unset the capture opens nothing, like a missing camera. */
#include <stdio.h>
#include <stdlib.h>

int videoio_VideoCapture_new1(void **capture);
int videoio_VideoCapture_new2(const char *filename, int api, void **capture);
int videoio_VideoCapture_read_Mat(void *capture, void *mat, int *ok);
int videoio_VideoCapture_set(void *capture, int property, double value, int *ok);

enum { CAP_IMAGES = 2000, CAP_PROP_POS_FRAMES = 1 };

int elterio_camera_open(int device, int api, void **capture)
{
    char name[32];
    const char *sequence;
    (void)api;
    snprintf(name, sizeof name, "ELTERIO_CAMERA_%d", device);
    sequence = getenv(name);
    if (sequence == NULL)
        return videoio_VideoCapture_new1(capture);
    return videoio_VideoCapture_new2(sequence, CAP_IMAGES, capture);
}

int elterio_camera_read(void *capture, void *mat, int *ok)
{
    int status = videoio_VideoCapture_read_Mat(capture, mat, ok);
    if (status == 0 && !*ok) {
        int rewound = 0;
        status = videoio_VideoCapture_set(capture, CAP_PROP_POS_FRAMES, 0, &rewound);
        if (status == 0 && rewound)
            status = videoio_VideoCapture_read_Mat(capture, mat, ok);
    }
    return status;
}
