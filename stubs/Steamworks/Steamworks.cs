// Stand-in for Steamworks.NET (the Steam client is not here): user stats, achievements and
// leaderboards kept in memory for this process; results arrive through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public struct SteamAPICall_t
    {
        internal ulong m_SteamAPICall;
    }

    public struct CSteamID
    {
        internal ulong m_SteamID;
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;
    }

    public struct SteamLeaderboardEntries_t
    {
        internal ulong m_SteamLeaderboardEntries;
    }

    /// <summary>
    /// Empty here, while Steam's UserStatsReceived_t carries the game id, a result code and the
    /// user.
    /// </summary>
    public struct UserStatsReceived_t
    {
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    /// <summary>
    /// Lacks the detail count and UGC handle of Steamworks.NET's LeaderboardEntry_t; the score
    /// details are kept in a field of their own here.
    /// </summary>
    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        internal int[] details;
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2
    }

    // The client's memory: cleared when the engine stand-in resets.
    internal static class SteamClient
    {
        internal const ulong User = 76561197960265729;

        internal class Board
        {
            internal string name;
            internal List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
        }

        internal static readonly Dictionary<ulong, string> personas = new Dictionary<ulong, string>();
        internal static readonly HashSet<string> achieved = new HashSet<string>();
        internal static readonly List<Board> boards = new List<Board>();
        internal static readonly List<LeaderboardEntry_t[]> downloads = new List<LeaderboardEntry_t[]>();
        internal static readonly List<Action> queue = new List<Action>();
        internal static readonly Dictionary<ulong, Action<object>> waiting = new Dictionary<ulong, Action<object>>();
        internal static readonly List<Delegate> callbacks = new List<Delegate>();
        static ulong lastCall;

        static SteamClient()
        {
            UnityEngine.Engine.Resetting += Clear;
            Clear();
        }

        static void Clear()
        {
            personas.Clear();
            personas[User] = "Player";
            achieved.Clear();
            boards.Clear();
            downloads.Clear();
            queue.Clear();
            waiting.Clear();
            callbacks.Clear();
        }

        // An API call whose result the next RunCallbacks hands to the CallResult set on it, if any.
        internal static SteamAPICall_t Call(object result)
        {
            ulong id = ++lastCall;
            queue.Add(() =>
            {
                if (waiting.Remove(id, out Action<object> deliver))
                {
                    deliver(result);
                }
            });
            return new SteamAPICall_t { m_SteamAPICall = id };
        }

        internal static void Post<T>(T data)
        {
            queue.Add(() =>
            {
                foreach (Callback<T>.DispatchDelegate func in callbacks.OfType<Callback<T>.DispatchDelegate>().ToList())
                {
                    func(data);
                }
            });
        }

        internal static Board Find(string name)
        {
            Board board = boards.Find(b => b.name == name);
            if (board == null)
            {
                board = new Board { name = name };
                boards.Add(board);
            }
            return board;
        }

        internal static Board Get(SteamLeaderboard_t handle)
        {
            int index = (int)handle.m_SteamLeaderboard - 1;
            return index >= 0 && index < boards.Count ? boards[index] : null;
        }

        internal static SteamLeaderboard_t Handle(Board board)
        {
            return new SteamLeaderboard_t { m_SteamLeaderboard = (ulong)boards.IndexOf(board) + 1 };
        }

        // Keeps one entry per user, best first (ties in the order they were reached).
        internal static void Score(Board board, ulong user, int score, int[] details, bool keepBest)
        {
            int index = board.entries.FindIndex(e => e.m_steamIDUser.m_SteamID == user);
            if (index >= 0)
            {
                if (keepBest && board.entries[index].m_nScore >= score)
                {
                    return;
                }
                board.entries.RemoveAt(index);
            }
            LeaderboardEntry_t entry = new LeaderboardEntry_t
            {
                m_steamIDUser = new CSteamID { m_SteamID = user },
                m_nScore = score,
                details = details
            };
            int place = board.entries.FindIndex(e => e.m_nScore < score);
            board.entries.Insert(place < 0 ? board.entries.Count : place, entry);
        }
    }

    public static class SteamAPI
    {
        public static void RunCallbacks()
        {
            List<Action> ready = SteamClient.queue.ToList();
            SteamClient.queue.Clear();
            ready.ForEach(deliver => deliver());
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        APIDispatchDelegate m_Func;
        ulong m_hAPICall;

        public CallResult(APIDispatchDelegate func = null)
        {
            m_Func = func;
        }

        // A new call replaces the one this result was waiting on.
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                m_Func = func;
            }
            SteamClient.waiting.Remove(m_hAPICall);
            m_hAPICall = hAPICall.m_SteamAPICall;
            SteamClient.waiting[m_hAPICall] = result =>
            {
                m_hAPICall = 0;
                m_Func?.Invoke((T)result, false);
            };
        }
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        public static Callback<T> Create(DispatchDelegate func)
        {
            // The function is added for good here, while Steamworks.NET's Callback can be
            // unregistered or disposed to stop it being called.
            SteamClient.callbacks.Add(func);
            return new Callback<T>();
        }
    }

    public static class SteamFriends
    {
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return SteamClient.personas.TryGetValue(steamIDFriend.m_SteamID, out string name) ? name : "";
        }
    }

    public static class SteamUserStats
    {
        /// <summary>
        /// Always returns true and posts the stats at the next RunCallbacks, unlike Steam, which
        /// returns false when no user is logged in.
        /// </summary>
        public static bool RequestCurrentStats()
        {
            SteamClient.Post(new UserStatsReceived_t());
            return true;
        }

        /// <summary>
        /// Any name is stored and true returned, unlike Steam, which returns false for a name the
        /// app does not define or before RequestCurrentStats has answered.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            SteamClient.achieved.Add(pchName);
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamClient.achieved.Contains(pchName);
            return true;
        }

        /// <summary>
        /// Stores nothing and posts no callback here, while Steam uploads the changed stats and
        /// then sends UserStatsStored_t.
        /// </summary>
        public static bool StoreStats()
        {
            return true;
        }

        // Finds the board, or makes it when the name is new.
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            SteamClient.Board board = SteamClient.Find(pchLeaderboardName);
            // The found flag is always 1 here; Steam's FindLeaderboard sets it to 0 for an unknown
            // name, and only FindOrCreateLeaderboard makes a board.
            return SteamClient.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = SteamClient.Handle(board), m_bLeaderboardFound = 1 });
        }

        public static string GetLeaderboardName(SteamLeaderboard_t hSteamLeaderboard)
        {
            SteamClient.Board board = SteamClient.Get(hSteamLeaderboard);
            return board == null ? "" : board.name;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            SteamClient.Board board = SteamClient.Get(hSteamLeaderboard);
            if (board != null)
            {
                int[] details = (pScoreDetails ?? new int[0]).Take(cScoreDetailsCount).ToArray();
                bool keepBest = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
                SteamClient.Score(board, SteamClient.User, nScore, details, keepBest);
            }
            // The result delivered here is null, where Steam delivers a
            // LeaderboardScoreUploaded_t.
            return SteamClient.Call(null);
        }

        // Global: ranks nRangeStart..nRangeEnd (1-based). Around the user: ranks relative to the
        // user's own, none when the user has no score on the board.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            SteamClient.Board board = SteamClient.Get(hSteamLeaderboard);
            List<LeaderboardEntry_t> ranked = board == null ? new List<LeaderboardEntry_t>() : board.entries;
            int first = nRangeStart;
            int last = nRangeEnd;
            if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
            {
                int rank = ranked.FindIndex(e => e.m_steamIDUser.m_SteamID == SteamClient.User) + 1;
                first = rank == 0 ? 1 : rank + nRangeStart;
                last = rank == 0 ? 0 : rank + nRangeEnd;
            }
            first = Math.Max(first, 1);
            last = Math.Min(last, ranked.Count);
            LeaderboardEntry_t[] entries = new LeaderboardEntry_t[Math.Max(last - first + 1, 0)];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = ranked[first - 1 + i];
                entries[i].m_nGlobalRank = first + i;
            }
            SteamClient.downloads.Add(entries);
            return SteamClient.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = board == null ? default : hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t { m_SteamLeaderboardEntries = (ulong)SteamClient.downloads.Count },
                m_cEntryCount = entries.Length
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            LeaderboardEntry_t[] entries = SteamClient.downloads[(int)hSteamLeaderboardEntries.m_SteamLeaderboardEntries - 1];
            if (index < 0 || index >= entries.Length)
            {
                pLeaderboardEntry = default;
                return false;
            }
            pLeaderboardEntry = entries[index];
            if (pDetails != null)
            {
                Array.Copy(pLeaderboardEntry.details, pDetails, Math.Min(Math.Min(cDetailsMax, pDetails.Length), pLeaderboardEntry.details.Length));
            }
            return true;
        }

        // Stand-in-only: another user's score on a board (made when new); the user is known by
        // persona name, and "Player" is the user of this process.
        public static void AddEntry(string board, string persona, int score)
        {
            ulong user = SteamClient.personas.FirstOrDefault(p => p.Value == persona).Key;
            if (user == 0)
            {
                user = SteamClient.User + (ulong)SteamClient.personas.Count;
                SteamClient.personas[user] = persona;
            }
            SteamClient.Score(SteamClient.Find(board), user, score, new int[0], false);
        }
    }
}
