/*
 * Byte-backed enums for room joining, matchmaking, property scope and event receivers; System is
 * imported for the Flags attribute.
 */
using System;

namespace ExitGames.Client.Photon
{
    public enum JoinMode : byte
    {
        Default = 0,
        CreateIfNotExists = 1,
        JoinOrRejoin = 2,
        RejoinOnly = 3,
    }

    public enum MatchmakingMode : byte
    {
        FillRoom = 0,
        SerialMatching = 1,
        RandomMatching = 2,
    }

    [Flags]
    public enum PropertyTypeFlag : byte
    {
        None = 0,
        Game = 1,
        Actor = 2,
        /// <summary>
        /// GameAndActor is Game | Actor (1 | 2 = 3), so it covers both property kinds.
        /// </summary>
        GameAndActor = 3,
    }

    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1,
        MasterClient = 2,
    }
}
