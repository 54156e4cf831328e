/* Stand-in for user32's device notification calls: RegisterDeviceNotification gives a
   handle, UnregisterDeviceNotification releases it. No WM_DEVICECHANGE is ever sent. */
#include <stdlib.h>

void *RegisterDeviceNotification(void *recipient, void *filter, unsigned int flags) { return malloc(1); }

int UnregisterDeviceNotification(void *handle) { free(handle); return 1; }
