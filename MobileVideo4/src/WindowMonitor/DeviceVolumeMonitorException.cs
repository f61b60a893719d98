using System;
using System.Runtime.InteropServices;

using System.Windows.Forms;

namespace WindowMonitor {
  /// <summary>
  /// Rethrow of exception
  /// </summary>
  public class DeviceVolumeMonitorException : ApplicationException {
    public DeviceVolumeMonitorException(string aMessage)
      : base(aMessage)
    {
    }
  }

 
    /// <summary>
    /// Subclasses a native window handle so its messages can be seen before the monitor is told of
    /// them.
    /// </summary>
    internal class _DeviceVolumeMonitor : NativeWindow {
        // WndProc message constants
        private const int WM_DEVICECHANGE = 0x0219;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDBLCLK = 0x0206;
        private DeviceVolumeMonitor fMonitor;

        
	    public _DeviceVolumeMonitor(DeviceVolumeMonitor aMonitor) {
        this.fMonitor = aMonitor;
      }

      private object lockObject = new object();
      /// <summary>
      /// While the monitor is enabled, a volume's arrival or removal raises its event with the
      /// volume's drive mask, and a left double click raises one with an empty mask.
      /// </summary>
      protected override void WndProc(ref System.Windows.Forms.Message aMessage) {
        lock (lockObject)
        {
          // The default handling runs first, so the window processes the message before the
          // monitor events are raised.
          base.WndProc(ref aMessage);

          // Left button double click
          if (aMessage.Msg == WM_LBUTTONDBLCLK && fMonitor.Enabled)
          {
            fMonitor.TriggerEvents(true, 0);
          }

          // Volume arrival or removal
          if (aMessage.Msg == WM_DEVICECHANGE && fMonitor.Enabled)
          {
            DeviceEvent lEvent = (DeviceEvent)aMessage.WParam.ToInt32();
            if (lEvent == DeviceEvent.Arrival || lEvent == DeviceEvent.RemoveComplete)
            {
              BroadcastHeader lHeader = (BroadcastHeader)Marshal.PtrToStructure(aMessage.LParam, typeof(BroadcastHeader));
              if (lHeader.Type == DeviceType.Volume)
              {
                Volume lVolume = (Volume)Marshal.PtrToStructure(aMessage.LParam, typeof(Volume));
                fMonitor.TriggerEvents(lEvent == DeviceEvent.Arrival, lVolume.Mask);
              }
            }
          }
        }
      }

   



	    /// <summary>
	    /// The field order and int sizes follow the native broadcast header layout, so this struct
	    /// can be read straight from a message pointer.
	    /// </summary>
	    public struct BroadcastHeader {
        public int Size;
        public DeviceType Type;
        private int Reserved;
      }
	 


      /// <summary>
      /// Device types
      /// </summary>
      public enum DeviceType {
          OEM = 0x00000000,
          DeviceNode = 0x00000001,
          Volume = 0x00000002,
          Port = 0x00000003,
          Net = 0x00000004
      }

      /// <summary>
      /// Volume
      /// </summary>
      public struct Volume {
        /// <summary>
        /// Begins with the same three fields as BroadcastHeader, so the same pointer can be read as
        /// either one.
        /// </summary>
        public int Size;
        public DeviceType Type;
        private int Reserved;
        public int Mask;
        public int Flags;
      }

      /// <summary>
      /// Volume flags
      /// </summary>
      public enum VolumeFlags {
        Media = 0x0001,
        Net = 0x0002
      }

      /// <summary>
      /// Device events
      /// </summary>
      public enum DeviceEvent {
        Arrival = 0x8000,
        QueryRemove = 0x8001,
        QueryRemoveFailed = 0x8002,
        RemovePending = 0x8003,
        RemoveComplete = 0x8004,
        Specific = 0x8005,
        Custom = 0x8006
      }
    }
}
