/*
 * Three social network kinds, valued 0 to 2 in declaration order.
 */
namespace Assets.scripts.Kernel.Common
{
    public enum SocialType
    {
        Facebook,
        Twitter,
        Instagram
    }
}
