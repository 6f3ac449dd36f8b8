// Stands in for the engine's TextAlignment enum (how a line of text is aligned).
namespace UnityEngine
{
    public enum TextAlignment { Left, Center, Right }
}
