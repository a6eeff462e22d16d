// Stand-in for Unity's UnityEngine.Assertions namespace: ContentPlaybackRequest.cs names it in a
// using and calls none of its members, so only the class is declared. Not Unity's code.
namespace UnityEngine.Assertions
{
    public static partial class Assert
    {
    }
}
