// The host's side of the render and audio stand-in (not engine API): what was sounded, drawn and
// read from the screen, kept for tests and the example, cleared by Host.Reset.
using System.Collections.Generic;
using UnityEngine;

namespace StandIn
{
    public static partial class Host
    {
        /// <summary>One Play or PlayOneShot: the source's volume then, and the one-shot's volume scale (1 for Play).</summary>
        public readonly record struct Sound(AudioSource Source, AudioClip Clip, float SourceVolume, float VolumeScale, bool OneShot, float Time);

        public static readonly List<Sound> Sounds = new List<Sound>();
        public static readonly List<(Rect position, Texture image, Color color, int depth)> GuiDraws = new();
        public static readonly List<(string shape, Vector3 center, Vector3 size, Color color)> GizmoDraws = new();
        public static readonly List<(Texture2D texture, Rect source, int destX, int destY)> ScreenReads = new();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterRenderReset() => OnReset += () =>
        {
            Sounds.Clear(); GuiDraws.Clear(); GizmoDraws.Clear(); ScreenReads.Clear();
        };
    }
}
