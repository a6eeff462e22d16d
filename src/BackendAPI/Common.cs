using System;
using System.Security.Cryptography;

namespace BackendAPI
{
    /// <summary>
    /// Shared is 0, so a default value means the asset applies to every platform.
    /// </summary>
    public enum AssetPlatform
    {
        Shared = 0,

        Android,
        iOS,
        Standalone
    }

    public enum ContentVersionState
    {
        Unpublished = 0,
        Alpha,
        Beta,
        Released,
    }

    // Do not change the values
    public enum ContentType
    {
        Video = 0,
        Audio,
        Image,
        Document,
        AssetBundle
    }

    // Do not change the values
    public enum ContentPlatform
    {
        PlatformIndependent = 0,

        Standalone,
        Web,
        Android,
        iOS,
        tvOS,
    }

    // Do not change the values
    [Flags]
    public enum ContentFlags
    {
        None = 0,
        Free = (1 << 0),
    }

    // Do not change the values
    public enum ContentMediaType
    {
        None = 0,

        Song,
        Storybook,
        Activity,
        Exam,
    }
}
