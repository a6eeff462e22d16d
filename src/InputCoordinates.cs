/*
 * Holds editor-set integer areas given by start and end corners and converts them once in Awake
 * into Rects. It answers which area contains a point. If the areas change after Awake,
 * RecalculateRects must run before the lookups see the change.
 */
using System;
using UnityEngine;

public class InputCoordinates : MonoBehaviour
{
    [SerializeField]
    private InputCoordinateRect[] inputCoordinateAreas;

    private Rect[] inputCoordinateRects;

    private void Awake()
    {
        RecalculateRects();
    }

    public void RecalculateRects()
    {
        inputCoordinateRects = new Rect[inputCoordinateAreas.Length];
        for (int i = 0; i < inputCoordinateAreas.Length; ++i)
        {
            float startX = inputCoordinateAreas[i].startX;
            float startY = inputCoordinateAreas[i].startY;
            // Size is end minus start: startX 10 and endX 30 give x 10 with width 20. An area
            // whose end is below its start gets a negative size, and Contains never matches it.
            float width = inputCoordinateAreas[i].endX - inputCoordinateAreas[i].startX;
            float height = inputCoordinateAreas[i].endY - inputCoordinateAreas[i].startY;

            inputCoordinateRects[i] = new Rect(startX, startY, width, height);
        }
    }

    /// <summary>
    /// Returns the first area in array order that contains the point, with min edges inclusive and
    /// max edges exclusive. When none does, or before Awake, it returns (0, 0, 1, 1), a value that
    /// HasRectForPoint lets callers tell apart from a real match.
    /// </summary>
    public Rect GetRectForPoint(Vector2 point)
    {
        // no matching rectangle
        Rect resultRect = new Rect(0, 0, 1, 1);
        if (inputCoordinateRects != null)
        {
            for (int i = 0; i < inputCoordinateRects.Length; ++i)
            {
                if (inputCoordinateRects[i].Contains(point))
                {
                    resultRect = inputCoordinateRects[i];
                    break;
                }
            }
        }

        return resultRect;
    }

    public bool HasRectForPoint(Vector2 point)
    {
        bool found = false;
        if (inputCoordinateRects != null)
        {
            for (int i = 0; i < inputCoordinateRects.Length; ++i)
            {
                if (inputCoordinateRects[i].Contains(point))
                {
                    found = true;
                    break;
                }
            }
        }

        return found;
    }

    [Serializable]
    public class InputCoordinateRect
    {
        public int startX;
        public int endX;
        public int startY;
        public int endY;
    }
}
