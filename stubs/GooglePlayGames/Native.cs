// Stand-in for the Google Play Games plugin's native layer (the C wrapper the PInvoke classes call):
// responses are managed objects behind handles, so the wrappers build and run without the library.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        public enum ResponseStatus
        {
            VALID = 1,
            VALID_BUT_STALE = 2,
            ERROR_INTERNAL = -2,
            ERROR_NOT_AUTHORIZED = -3,
            ERROR_TIMEOUT = -5
        }
    }

    public static class VideoManager
    {
        private static readonly Dictionary<IntPtr, KeyValuePair<CommonErrorStatus.ResponseStatus, IntPtr>> _responses =
            new Dictionary<IntPtr, KeyValuePair<CommonErrorStatus.ResponseStatus, IntPtr>>();
        private static long _nextHandle = 1;

        /// <summary>Makes a capture-capabilities response, as the native video manager would answer.</summary>
        public static IntPtr VideoManager_GetCaptureCapabilities(CommonErrorStatus.ResponseStatus status, IntPtr capabilities)
        {
            var handle = new IntPtr(_nextHandle++);
            _responses[handle] = new KeyValuePair<CommonErrorStatus.ResponseStatus, IntPtr>(status, capabilities);
            return handle;
        }

        public static void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self) { _responses.Remove(self.Handle); }

        public static CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self)
        {
            return _responses[self.Handle].Key;
        }

        public static IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self)
        {
            return _responses[self.Handle].Value;
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public abstract class BaseReferenceHolder : IDisposable
    {
        private HandleRef _self;

        protected BaseReferenceHolder(IntPtr pointer) { _self = new HandleRef(this, pointer); }

        protected abstract void CallDispose(HandleRef selfPointer);

        protected HandleRef SelfPtr()
        {
            if (_self.Handle == IntPtr.Zero) throw new InvalidOperationException("Attempted to use a disposed object.");
            return _self;
        }

        public void Dispose()
        {
            if (_self.Handle == IntPtr.Zero) return;
            CallDispose(_self);
            _self = new HandleRef(this, IntPtr.Zero);
        }
    }

    public class NativeVideoCapabilities
    {
        public IntPtr Pointer { get; private set; }

        /// <summary>Null for a zero pointer.</summary>
        public static NativeVideoCapabilities FromPointer(IntPtr pointer)
        {
            return pointer == IntPtr.Zero ? null : new NativeVideoCapabilities { Pointer = pointer };
        }
    }
}
