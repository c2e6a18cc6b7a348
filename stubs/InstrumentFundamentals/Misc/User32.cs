// Stand-in of the host framework: the user32 interop the instruments call.
using System;

namespace torneTec.Common.Interop.Win32Native
{
    public static class User32
    {
        // Under Mono an Icon owns no native user32 handle, so there is nothing to free.
        public static bool DestroyIcon(IntPtr hIcon)
        {
            return true;
        }
    }
}
