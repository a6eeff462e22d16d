// Stand-in for Unity's Animator.speed: the playback speed the animator keeps (1 is normal; 0 holds the
// state's first frame). Not Unity's code.
namespace UnityEngine
{
    public partial class Animator
    {
        public float speed { get; set; } = 1f;
    }
}
