using System;

namespace Assets.scripts.Kernel.Common
{
    /// <summary>
    /// The signed-in player. UserId is the puzzle service's id; the avatar is kept as JPG bytes.
    /// </summary>
    public class User
    {
        public int UserId { get; set; }

        public string SocialId { get; set; }

        public SocialType SocialType { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public DateTime? Birthday { get; set; }

        public byte[] AvatarData { get; set; }
    }
}
