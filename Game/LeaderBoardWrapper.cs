/*
 * Queues score uploads and leaderboard downloads on Steam through Steamworks.NET and runs them one
 * at a time. The static queues and flags are shared by all instances. Update on an active instance
 * starts the head item only when nothing is in flight, and the CallResult handlers dequeue it and
 * clear the flag. A submission finds its board by name and uploads. A request finds its board,
 * downloads a range of entries and passes them to the caller as formatted strings, or as a single
 * error message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class LeaderBoardWrapper : MonoBehaviour
{
    public enum RequestType
    {
        AroundUser,
        GlobalBest
    };
    public enum ScoreMethod
    {
        Override,
        BestOnly
    };
    /// <summary>
    /// Receives one line per downloaded entry, or a one-element array holding an error message.
    /// </summary>
    public delegate void LeaderboardEventHandler(string[] leaderBoardEntries);

    private class LeaderboardSubmission
    {
        public string SubmissionBoardName;
        public int SubmissionScore;
        public ScoreMethod SubmissionScoreMethod;
    }

    /// <summary>
    /// The head stays queued while its board lookup is pending, and OnFindBoardSubmit removes it.
    /// </summary>
    private static Queue<LeaderboardSubmission> LeaderboardSubmissions = new Queue<LeaderboardSubmission>();
    private static CallResult<LeaderboardFindResult_t> LeaderboardSubmissionResult = new CallResult<LeaderboardFindResult_t>();
    /// <summary>
    /// Set from MakeSubmission until OnFindBoardSubmit runs; it also keeps requests from starting.
    /// </summary>
    private static bool WaitingOnSubmission = false;

    private class LeaderboardRequest
    {
        public string RequestBoardName;
        public LeaderboardEventHandler OnFindBoard;
        public RequestType TypeOfRequest;
        public int RequestStartIndex;
        public int RequestEndIndex;
    }

    /// <summary>
    /// The head stays queued through both the board lookup and the entry download.
    /// </summary>
    private static Queue<LeaderboardRequest> LeaderboardRequests = new Queue<LeaderboardRequest>();
    private static CallResult<LeaderboardFindResult_t> LeaderboardRequestResult = new CallResult<LeaderboardFindResult_t>();
    private static CallResult<LeaderboardScoresDownloaded_t> LeaderboardScoresResult = new CallResult<LeaderboardScoresDownloaded_t>();
    /// <summary>
    /// Stays true across both Steam calls of a request, until an error path or
    /// OnRecieveLeaderboardScores clears it.
    /// </summary>
    private static bool WaitingOnRequest = false;

    public static void AddLeaderboardScoreNumeric(string boardName, int score, ScoreMethod scoreMethod = ScoreMethod.BestOnly)
    {
        // Scores of zero or less are dropped without a message.
        if (score <= 0)
            return;
        LeaderboardSubmission submission = new LeaderboardSubmission();
        submission.SubmissionBoardName = boardName;
        submission.SubmissionScore = score;
        submission.SubmissionScoreMethod = scoreMethod;
        LeaderboardSubmissions.Enqueue(submission);
    }

    /// <summary>
    /// For AroundUser the indices are relative to the user's position, so the defaults cover five
    /// places above through four below.
    /// </summary>
    public static void RequestLeaderboardResults(string boardName, LeaderboardEventHandler onFindBoard, int startIndex = -5, int endIndex = 4, RequestType requestType = RequestType.AroundUser)
    {
        LeaderboardRequest request = new LeaderboardRequest();
        request.RequestBoardName = boardName;
        request.OnFindBoard = onFindBoard;
        request.TypeOfRequest = requestType;
        request.RequestStartIndex = startIndex;
        request.RequestEndIndex = endIndex;
        LeaderboardRequests.Enqueue(request);
    }

    private void Update()
    {
        // Both tests check both flags, so after MakeSubmission sets its flag the request test
        // fails and at most one call chain starts per frame. Work queued while no instance runs
        // Update is never sent.
        if(LeaderboardSubmissions.Count > 0 && !WaitingOnSubmission && !WaitingOnRequest)
        {
            MakeSubmission();
        }
        if(LeaderboardRequests.Count > 0 && !WaitingOnRequest && !WaitingOnSubmission)
        {
            MakeRequest();
        }
    }

    private static void MakeSubmission()
    {
        // Peek leaves the submission at the head until the lookup answers.
        SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard(LeaderboardSubmissions.Peek().SubmissionBoardName);
        LeaderboardSubmissionResult.Set(hSteamAPICall, OnFindBoardSubmit);
        WaitingOnSubmission = true;
    }

    private static void MakeRequest()
    {
        SteamAPICall_t hSteamAPICall = SteamUserStats.FindLeaderboard(LeaderboardRequests.Peek().RequestBoardName);
        LeaderboardRequestResult.Set(hSteamAPICall, OnFindBoardRequest);
        WaitingOnRequest = true;
    }

    private static void OnFindBoardSubmit(LeaderboardFindResult_t pCallback, bool failure)
    {
        // Removed from the queue and unflagged before any check, so a failed lookup discards the
        // submission with no retry and the next item can start.
        LeaderboardSubmission submission = LeaderboardSubmissions.Dequeue();
        WaitingOnSubmission = false;
        if (failure)
        {
            Debug.LogError("Warning: failed to connect to Steam leaderboards");
            return;
        }
        if (pCallback.m_bLeaderboardFound == 0)
        {
            Debug.LogError("Warning: no corresponding leaderboard found");
            return;
        }
        // Stops a lookup result for a different board name from being applied to this submission.
        if (SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard) != submission.SubmissionBoardName)
        {
            Debug.LogError("Warning: found leaderboard does not match one submitted");
            return;
        }
        ELeaderboardUploadScoreMethod scoreMethod;
        // ForceUpdate replaces the stored score; KeepBest keeps the better of the stored and new
        // scores.
        if (submission.SubmissionScoreMethod == ScoreMethod.Override)
            scoreMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;
        else
            scoreMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
        // The upload's own result is not awaited, so the next queued item may start while it is
        // still under way.
        SteamUserStats.UploadLeaderboardScore(pCallback.m_hSteamLeaderboard, scoreMethod, submission.SubmissionScore, null, 0);
    }

    private static void OnFindBoardRequest(LeaderboardFindResult_t pCallback, bool failure)
    {
        // Peek rather than Dequeue, because on success the request must stay at the head until
        // OnRecieveLeaderboardScores reads its handler.
        LeaderboardRequest request = LeaderboardRequests.Peek();
        if (failure)
        {
            Debug.LogError("Warning: failed to connect to Steam leaderboards");
            if(request.OnFindBoard != null)
                request.OnFindBoard(new string[] { "Failure to connect to leaderboard servers" });
            // Each error path reports through the same handler, dequeues the request and clears
            // the flag so later requests can run.
            LeaderboardRequests.Dequeue();
            WaitingOnRequest = false;
            return;
        }
        if (pCallback.m_bLeaderboardFound == 0)
        {
            Debug.LogError("Warning: no corresponding leaderboard found");
            if (request.OnFindBoard != null)
                request.OnFindBoard(new string[] { "Failure to find leaderboard" });
            LeaderboardRequests.Dequeue();
            WaitingOnRequest = false;
            return;
        }
        if (SteamUserStats.GetLeaderboardName(pCallback.m_hSteamLeaderboard) != request.RequestBoardName)
        {
            Debug.LogError("Warning: found leaderboard does not match one request");
            if (request.OnFindBoard != null)
                request.OnFindBoard(new string[] { "Leaderboard error" });
            LeaderboardRequests.Dequeue();
            WaitingOnRequest = false;
            return;
        }
        ELeaderboardDataRequest leaderboardDataRequest;
        if (request.TypeOfRequest == RequestType.AroundUser)
            leaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
        else
            leaderboardDataRequest = ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
        // WaitingOnRequest stays set during the download, which holds back submissions and other
        // requests.
        SteamAPICall_t hSteamAPICall = SteamUserStats.DownloadLeaderboardEntries(pCallback.m_hSteamLeaderboard, leaderboardDataRequest, request.RequestStartIndex, request.RequestEndIndex);
        LeaderboardScoresResult.Set(hSteamAPICall, OnRecieveLeaderboardScores);
    }

    private static void OnRecieveLeaderboardScores(LeaderboardScoresDownloaded_t pCallback, bool failure)
    {
        // Removed from the queue and unflagged first, so every outcome below frees the queue for
        // the next item.
        LeaderboardRequest request = LeaderboardRequests.Dequeue();
        WaitingOnRequest = false;
        if (failure)
        {
            Debug.LogError("Warning: failed to recieve leaderboard results");
            if (request.OnFindBoard != null)
                request.OnFindBoard(new string[] { "Failure to connect to leaderboard servers" });
            return;
        }
        // A zero board handle in the download result is treated as a missing board.
        if (pCallback.m_hSteamLeaderboard.m_SteamLeaderboard == 0)
        {
            Debug.LogError("Warning: no corresponding leaderboard found");
            if (request.OnFindBoard != null)
                request.OnFindBoard(new string[] { "Failure to find leaderboard" });
            return;
        }
        if (request.OnFindBoard != null)
        {
            // An entry count of zero passes an empty array to the handler; the five-int details
            // buffer is filled but not used in the output.
            string[] boardEntries = new string[pCallback.m_cEntryCount];
            for (int i = 0; i < pCallback.m_cEntryCount; i++)
            {
                LeaderboardEntry_t leaderboardEntry = new LeaderboardEntry_t();
                int[] details = new int[5];
                SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out leaderboardEntry, details, 5);
                string personaName = SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser).Trim();
                // Each line reads rank, a dot, the trimmed persona name, then the score, e.g.
                // "3.Name - 1200 pts".
                boardEntries[i] = leaderboardEntry.m_nGlobalRank + "." + personaName + " - " + leaderboardEntry.m_nScore + " pts";
            }
            request.OnFindBoard(boardEntries);
        }
    }
}
