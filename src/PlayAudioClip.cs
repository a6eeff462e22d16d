using UnityEngine;
/// <summary>
/// Plays one clip from soundClips by index. PlayClipAtPoint makes its own temporary source, so a
/// clip keeps playing after this object is destroyed.
/// </summary>
public class PlayAudioClip : MonoBehaviour
{
    public bool playAtOrigo;
    public AudioClip[] soundClips;
    private Vector3 targetPos;
    public float Volume = 1f;

    public void PlayClip(int clipIndex)
    {
        //how each audioclip should be played. True = played at (0,0,0)., False = played on current gameobject position.
        if (playAtOrigo)
        {
            targetPos = Vector3.zero;
        }
        else
        {
            targetPos = transform.position;
        }
        // An out-of-range index only logs a warning.
        try
        {
            AudioSource.PlayClipAtPoint(soundClips[clipIndex], targetPos, Volume);
        }
        catch (System.IndexOutOfRangeException)
        {
            Debug.LogWarning("Non-valid index for playing audio on PlayAudioClip", gameObject);
        }
    }
}
