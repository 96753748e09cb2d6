/*
 * Describes one played game, as saved locally and then pushed remotely by
 * StatisticManager.ProcessHistoryData. GameId identifies the game; the image comes either from the
 * remote ids or from LocalImageUri. UserId, InstallationId, CompletedOn and CancelledOn are
 * nullable and may stay unset.
 */
using System;
using Kernel.Persistence;

namespace Assets.scripts.Kernel.Stats
{
    public class PlayHistory 
    {
        public Guid GameId { get; set; }

        public int? UserId { get; set; }

        public Guid? InstallationId { get; set; }
        
        public string DeviceId { get; set; }
        
        public int? RemoteImageId { get; set; }

        public int? RemotePackId { get; set; }

        public string LocalImageUri { get; set; }

        public DateTime StartedOn { get; set; }

        public DateTime? CompletedOn { get; set; }

        public DateTime? CancelledOn { get; set; }

        public short NumberOfPieces { get; set; }

        public byte ShapeTypeofPieces { get; set; }

        public bool Rotation { get; set; }
    }
}
