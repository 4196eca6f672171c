// Stand-in for the Everyplay video replay service: keeps the recording state and metadata, and
// logs what the service would record and play. Recording is supported.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Everyplay
{
    private static readonly Dictionary<string, object> _metadata = new Dictionary<string, object>();
    private static bool _recording;
    private static bool _paused;
    private static string _lastRecording;

    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return _recording; }
    public static bool IsPaused() { return _paused; }

    public static void StartRecording()
    {
        _recording = true;
        _paused = false;
        Debug.Log("Everyplay: recording started");
    }

    /// <summary>The recording ends with the metadata set so far, and becomes the last recording.</summary>
    public static void StopRecording()
    {
        if (!_recording) return;
        _recording = false;
        _paused = false;
        _lastRecording = string.Join(", ", _metadata.Select(m => m.Key + "=" + m.Value));
        Debug.Log("Everyplay: recording stopped (" + _lastRecording + ")");
    }

    public static void PauseRecording()
    {
        if (_recording) _paused = true;
    }

    public static void ResumeRecording() { _paused = false; }

    public static void SetMetadata(string key, object val) { _metadata[key] = val; }

    public static void PlayLastRecording()
    {
        Debug.Log(_lastRecording == null ? "Everyplay: no recording to play" : "Everyplay: playing last recording (" + _lastRecording + ")");
    }
}
