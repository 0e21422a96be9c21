// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Taskbar), which NuGet does
// not serve: only what the UI uses. It shows nothing: progress and overlay calls are accepted and
// dropped.
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public class TaskbarManager
    {
        private static readonly TaskbarManager p_Instance = new TaskbarManager();

        public static TaskbarManager Instance
        {
            get
            {
                return p_Instance;
            }
        }

        private TaskbarManager()
        {
        }

        public void SetProgressState(TaskbarProgressBarState state)
        {
        }

        public void SetProgressValue(int currentValue, int maximumValue, IntPtr windowHandle)
        {
        }

        public void SetOverlayIcon(Icon icon, string accessibilityText)
        {
        }
    }
}
