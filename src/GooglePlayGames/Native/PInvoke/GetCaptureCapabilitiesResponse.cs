using System;
using System.Runtime.InteropServices;
using GooglePlayGames.Native.Cwrapper;

namespace GooglePlayGames.Native.PInvoke
{
    /// <summary>
    /// A refernce to a native GetCaptureCapabilitiesResponse.
    /// </summary>
    internal class GetCaptureCapabilitiesResponse : BaseReferenceHolder
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="GooglePlayGames.Native.PInvoke.GetCaptureCapabilitiesResponse"/> class.
        /// </summary>
        /// <param name="selfPointer">Self pointer.</param>
        internal GetCaptureCapabilitiesResponse(IntPtr selfPointer) :
            base(selfPointer)
        {
        }

        /// <summary>
        /// Calls dispose shim for GetCaptureCapabilitiesResponse.
        /// 
        /// https://developers.google.com/games/services/cpp/api/structgoogle__play__games_1_1_video_manager_1_1_get_capture_capabilities_response#a929b9ac7b080cc359382c928d4b98a59
        /// </summary>
        /// <param name="selfPointer">Self pointer.</param>
        protected override void CallDispose(HandleRef selfPointer)
        {
            Cwrapper.VideoManager.
                VideoManager_GetCaptureCapabilitiesResponse_Dispose(SelfPtr());
        }

        /// <summary>
        /// Gets the status of the response.
        /// 
        /// https://developers.google.com/games/services/cpp/api/structgoogle__play__games_1_1_video_manager_1_1_get_capture_capabilities_response#aadf87ea0f99f98979d20434ef5994d42
        /// </summary>
        /// <returns>The status.</returns>
        internal CommonErrorStatus.ResponseStatus GetStatus()
        {
            return Cwrapper.VideoManager.
                VideoManager_GetCaptureCapabilitiesResponse_GetStatus(SelfPtr());
        }

        /// <summary>
        /// Determines if the request succeeds.
        /// </summary>
        /// <returns><c>true</c>, if validation succeeded, <c>false</c> otherwise.</returns>
        internal bool RequestSucceeded()
        {
            // Only positive status values count as success; zero and every negative value are
            // treated as failure.
            return GetStatus() > 0;
        }

        /// <summary>
        /// Gets the capture capabilities.
        /// 
        /// https://developers.google.com/games/services/cpp/api/structgoogle__play__games_1_1_video_manager_1_1_get_capture_capabilities_response#a56c8c46f28907c6efb8535bdefea338d
        /// </summary>
        /// <returns>The data.</returns>
        internal NativeVideoCapabilities GetData()
        {
            // The native response is queried again on each call; this wrapper caches nothing.
            return NativeVideoCapabilities.FromPointer(Cwrapper.VideoManager.
                    VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(SelfPtr()));
        }

        /// <summary>
        /// Froms the pointer.
        /// </summary>
        /// <returns>The pointer.</returns>
        /// <param name="pointer">Pointer.</param>
        internal static GetCaptureCapabilitiesResponse FromPointer(IntPtr pointer)
        {
            // A zero pointer yields null rather than an empty wrapper, so callers must null-check
            // the result.
            if (pointer.Equals(IntPtr.Zero))
            {
                return null;
            }

            // Disposing the returned wrapper calls the native dispose shim, so the pointer should
            // not also be released elsewhere.
            return new GetCaptureCapabilitiesResponse(pointer);
        }
    }
}
