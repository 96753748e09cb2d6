/*
 * Settings contract: a User, read-write audio, ads and rating flags, a solved-game counter and an
 * optional installation Guid.
 */
using System;

namespace Assets.scripts.Kernel.Common
{
    public interface IGameSettings
    {
        User User { get; set; }
        Boolean PlaysMusic { get; set; }
        Boolean PlaySounds { get; set; }
        Boolean DisplaysAds { get; set; }
        Int32 GameSolvedCount { get; set; }
        Nullable<Guid> InstallationId { get; set; }
        Boolean AppRated { get; set; }
    }
}
