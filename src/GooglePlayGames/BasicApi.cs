/*
 * Declares the internal hooks a platform client must supply: platform configuration, a token
 * client, player stats fetched asynchronously, and popup placement. It also declares public enums
 * and delegates shared across the games API.
 */
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.OurUtils;
using System;
using UnityEngine;

namespace GooglePlayGames {
    /// <summary>
    /// Reports progress toward an id, and the callback receives a success flag.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

    interface IClientImpl {
        Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration(BasicApi.PlayGamesClientConfiguration clientConfig);

        TokenClient CreateTokenClient(bool reset);

        /// <summary>
        /// Results arrive through the callback as a status code plus the stats, not as a return
        /// value.
        /// </summary>
        void GetPlayerStats(IntPtr apiClientPtr, System.Action<BasicApi.CommonStatusCodes, BasicApi.PlayerStats> callback);

        void SetGravityForPopups(IntPtr apiClient, BasicApi.Gravity gravity);
    }
}

namespace GooglePlayGames.BasicApi {
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);

    /// <summary>
    /// Chooses whether a read may be served from cache or must go to the network.
    /// </summary>
    public enum DataSource {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum Gravity {
        TOP = 0x30,
        BOTTOM = 0x50,
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1
    }

    public enum LeaderboardCollection {
        Public = 1,
        Social = 2
    }

    public enum LeaderboardStart {
        TopScores = 1,
        PlayerCentered = 2
    }

    public enum LeaderboardTimeSpan {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }

    public enum VideoCaptureMode {
        /// <summary>
        /// Here and in the two enums below, -1 marks an unknown value, kept apart from the defined
        /// states.
        /// </summary>
        Unknown = -1,
        File = 0,
        Stream = 1
    }

    public enum VideoCaptureOverlayState {
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }

    public enum VideoQualityLevel {
        Unknown = -1,
        SD = 0,
        HD = 1,
        XHD = 2,
        FullHD = 3
    }
}
