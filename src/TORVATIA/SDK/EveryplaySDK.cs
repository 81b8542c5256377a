using UnityEngine;

namespace TORVATIA.SDK
{
    /// <summary>
    /// Replay recording of a run. The video buffer holds a recording from StartRecording until
    /// StopRecording; a paused recording keeps its buffer. Recording starts only while
    /// CoreDataOptions.EveryplayActive is set (the tournament mode clears it).
    /// </summary>
    public static class EveryplaySDK
    {
        private enum RecordingState
        {
            stopped,
            recording,
            paused
        }

        private static RecordingState state = RecordingState.stopped;

        public static bool VideoBufferIsActive
        {
            get { return state != RecordingState.stopped; }
        }

        /// <summary>
        /// A recording already in the buffer is kept; callers stop it first to start a new one.
        /// </summary>
        public static void StartRecording()
        {
            if (!CoreDataOptions.EveryplayActive || VideoBufferIsActive)
            {
                if (UI.SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("EveryplaySDK.StartRecording : not started, active " + CoreDataOptions.EveryplayActive + ", state " + state);
                }
                return;
            }
            setState(RecordingState.recording);
        }

        public static void PauseRecording()
        {
            if (state == RecordingState.recording)
            {
                setState(RecordingState.paused);
            }
        }

        public static void StopRecording()
        {
            if (VideoBufferIsActive)
            {
                setState(RecordingState.stopped);
            }
        }

        private static void setState(RecordingState newState)
        {
            if (UI.SplashDevMenu.isLogDebugInfo)
            {
                Debug.Log("EveryplaySDK.setState : " + state + " -> " + newState);
            }
            state = newState;
        }
    }
}
