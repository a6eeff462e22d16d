using UnityEngine;

/// <summary>
/// Marks a clothing piece for EffectsFur: its tile in the clothing atlas and the map of the body it
/// covers.
/// </summary>
public class EffectsCloth : MonoBehaviour
{
    /// <summary>
    /// Body map in the body's UV space; body vertices where its alpha is below 1 are under the
    /// cloth and get cut from the body.
    /// </summary>
    public Texture indicesSubtractMap;

    /// <summary>
    /// Atlas column of the piece, counted from 1 at the left.
    /// </summary>
    public int atlasX = 1;

    /// <summary>
    /// Atlas row of the piece, counted from 1 at the top.
    /// </summary>
    public int atlasY = 1;
}
