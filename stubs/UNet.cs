// Stand-in for Unity's old UNet networking (UnityEngine.Networking, UnityEngine.Networking.Match):
// the NetworkManager singleton and a matchmaker over one shared list of matches, answering on a
// later frame. Hosting or joining a match is said in the output.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public class NetworkIdentity : Component { }

    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public NetworkMatch matchMaker;

        void Awake() => singleton = this;

        public void StartMatchMaker() => matchMaker = gameObject.AddComponent<NetworkMatch>();

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            // Only a log line here; UNet's NetworkManager starts the host when the match is made.
            if (success) Debug.Log("UNet: hosting match " + matchInfo.networkId);
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            // Unity's NetworkManager also starts a client when the join succeeds.
            Debug.Log(success ? "UNet: joined match " + matchInfo.networkId : "UNet: could not join the match: " + extendedInfo);
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo { public ulong networkId; }

    public class MatchInfoSnapshot
    {
        public ulong networkId;
        public string name;
        public int currentSize, maxSize;
    }

    public class NetworkMatch : MonoBehaviour
    {
        internal static List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
        List<Action> pending = new List<Action>();

        void Update()
        {
            var now = pending;
            pending = new List<Action>();
            foreach (var answer in now) answer();
        }

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback) =>
            pending.Add(() => callback(true, "", matches.Where(m => m.name.Contains(matchNameFilter))
                .Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList()));

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback) =>
            pending.Add(() =>
            {
                // The password and matchAdvertise are not kept, so JoinMatch checks neither,
                // unlike UNet's matchmaker.
                var match = new MatchInfoSnapshot { networkId = (ulong)matches.Count + 1, name = matchName, currentSize = 1, maxSize = (int)matchSize };
                matches.Add(match);
                callback(true, "", new MatchInfo { networkId = match.networkId });
            });

        public void JoinMatch(ulong netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback) =>
            pending.Add(() =>
            {
                var match = matches.FirstOrDefault(m => m.networkId == netId);
                if (match == null || match.currentSize >= match.maxSize) { callback(false, "Match is full or gone", null); return; }
                match.currentSize++;
                callback(true, "", new MatchInfo { networkId = netId });
            });
    }
}
