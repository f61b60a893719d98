using System;

namespace WindowMonitor
{
    public delegate void DeviceVolumeAction(bool aEvent, int aMask);

    /// <summary>
    /// Watches a native window through a _DeviceVolumeMonitor attached to its handle; while
    /// Enabled, what the window reports is raised as OnVolumeEvent.
    /// </summary>
    public class DeviceVolumeMonitor
    {
        private _DeviceVolumeMonitor fInternal;
        private bool fEnabled = true;

        public event DeviceVolumeAction OnVolumeEvent;

        public DeviceVolumeMonitor(IntPtr aHandle)
        {
            fInternal = new _DeviceVolumeMonitor(this);
            fInternal.AssignHandle(aHandle);
        }

        public bool Enabled
        {
            get { return fEnabled; }
            set { fEnabled = value; }
        }

        public void TriggerEvents(bool aEvent, int aMask)
        {
            if (OnVolumeEvent != null)
            {
                OnVolumeEvent(aEvent, aMask);
            }
        }
    }
}
