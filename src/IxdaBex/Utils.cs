/*
 * Small helpers: culture-aware integer formatting, pausing and resuming time scale, activating
 * objects and copying RectTransform layouts.
 */
using UnityEngine;

namespace IxdaBex
{
    public static class Utils
    {
        public static string FormatInt(int value)
        {
            // Adds group separators with no decimals, e.g. 1234567 becomes 1,234,567 in an English
            // culture.
            return string.Format("{0:n0}", value);
        }

        public static void PauseTime()
        {
            Time.timeScale = 0f;
        }
        public static void ResumeTime()
        {
            // Always sets scale 1, so any custom slow-motion value is lost.
            Time.timeScale = 1f;
        }

        public static void Enable(this GameObject obj)
        {
            obj.SetActive(true);
        }

        public static void Disable(this GameObject obj)
        {
            obj.SetActive(false);
        }
    }

    public static class TransformUtils
    {
        /// <summary>
        /// Copies from the receiver to the argument: rect.CopyTo(other) changes other.
        /// </summary>
        public static void CopyTo(this RectTransform source, RectTransform target)
        {
            target.localScale = source.localScale;
            target.localPosition = source.localPosition;
            target.sizeDelta = source.sizeDelta;
            target.anchoredPosition = source.anchoredPosition;
            target.anchoredPosition3D = source.anchoredPosition3D;
            target.offsetMin = source.offsetMin;
            target.offsetMax = source.offsetMax;
            // Anchors are set after the offsets, so the offsets copied earlier can end up
            // different on the target when its old anchors differed.
            target.anchorMin = source.anchorMin;
            target.anchorMax = source.anchorMax;
        }
    }
}
