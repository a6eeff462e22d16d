using UnityEngine;

namespace Acronym
{
    /// <summary>
    /// Something the page turn renders into a texture: the size of that texture and the camera that
    /// draws into it.
    /// </summary>
    public interface IRenderTextureClient
    {
        int Width { get; }
        int Height { get; }
        Camera Camera { get; }
    }
}
