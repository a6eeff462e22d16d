/*
 * Collects Unity log messages into a capped list and sets a display flag when four fingers touch
 * the screen's four corners at once. Awake subscribes LogCallback to
 * Application.logMessageReceived and builds the corner rectangles from the screen size, and
 * OnDestroy unsubscribes it. Update runs the gesture check only while display is false, so once
 * the flag is set this component stops checking touches.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

namespace Acronym
{
    public class DebugDisplay : MonoBehaviour
    {
        public bool display;
        public KeyCode displayKey = KeyCode.Escape;
        [Range(0.0f, 1.0f)]
        public float gestureRectSize = 0.25f;
        [Range(0.0f, 0.1f)]
        public float relativeFontSize = 0.02f;
        public int maxMessages = 100;
        public bool allowError = true;
        public bool allowAssert = true;
        public bool allowWarning = true;
        public bool allowLog = true;
        public bool allowException = true;

        private List<LogMessage> logMessages = new List<LogMessage>();

        private List<Rect> gestureRects = new List<Rect>();
        private List<Rect> foundGestures = new List<Rect>();

        private void Awake()
        {
            Application.logMessageReceived += LogCallback;

            // Each corner rectangle takes this fraction of the screen on each axis; for example,
            // 1920x1080 with 0.25 gives 480x270 rects at all four corners.
            float xWidth = Screen.width * gestureRectSize;
            float yWidth = Screen.height * gestureRectSize;
            gestureRects.Add(new Rect(0.0f, 0.0f, xWidth, yWidth));
            gestureRects.Add(new Rect(Screen.width - xWidth, 0.0f, xWidth, yWidth));
            gestureRects.Add(new Rect(0.0f, Screen.height - yWidth, xWidth, yWidth));
            gestureRects.Add(new Rect(Screen.width - xWidth, Screen.height - yWidth, xWidth, yWidth));
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= LogCallback;
        }

        private void Update()
        {
            if (display == false)
            {
                display = CheckForGesture();
            }
        }

        private bool CheckForGesture()
        {
            if (Input.touchCount != 4)
            {
                return false;
            }

            // The check works on a fresh copy so the corner list itself stays intact. Each touch
            // removes at most the first rect that contains it, so the check passes only when the
            // four touches land in four different corners.
            foundGestures = new List<Rect>(gestureRects);

            Touch[] touches = Input.touches;
            for (int i = 0; i < touches.Length; ++i)
            {
                Touch t = touches[i];
                for (int j = 0; j < foundGestures.Count; ++j)
                {
                    Rect rect = foundGestures[j];
                    if (rect.Contains(t.position))
                    {
                        foundGestures.Remove(rect);
                        break;
                    }
                }
            }

            return foundGestures.Count == 0;
        }

        private void LogCallback(string condition, string stackTrace, LogType type)
        {
            if ((type == LogType.Error && allowError) ||
                (type == LogType.Assert && allowAssert) ||
                (type == LogType.Warning && allowWarning) ||
                (type == LogType.Log && allowLog) ||
                (type == LogType.Exception && allowException))
            {
                // The oldest entry is dropped once the count is above maxMessages, before the new
                // one is appended.
                if (logMessages.Count > maxMessages)
                {
                    logMessages.Remove(logMessages[0]);
                }

                logMessages.Add(new LogMessage(condition, stackTrace, type));
            }
        }

        private class LogMessage
        {
            public LogMessage(string message, string stack, LogType logType)
            {

            }
        }
    }
}
