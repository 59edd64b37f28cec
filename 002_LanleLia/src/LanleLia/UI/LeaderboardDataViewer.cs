/*
 * Shows a leaderboard as a virtual scroll list: the content rect is sized for every place, but
 * only rows within nine places of the place at the scroll centre exist at once. Reload fetches the
 * player's own entry and the highest place from ServerController, and bumps a generation counter
 * so replies from an earlier load are dropped. Each Update turns the scroll position into a
 * centred place, requests slices around it and destroys rows out of range. GetSlice splits a slice
 * into 100-place chunks that GetChunk fetches, patches with the own entry and caches, and
 * PlayersLoaded creates or updates the rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LanleLia.Core;
using JetBrains.Annotations;
using Newtonsoft.Json.Utilities;
using RSG;
using ZentaRia.Utility;
using UnityEngine;
using UnityEngine.UI;
using UniversalLib;
using Localization = ZentaRia.Localization.Localization;

namespace LanleLia.UI
{
  class LeaderboardDataViewer : MonoBehaviour, IScreenActivationListener
  {
    [SerializeField, UsedImplicitly] private ScrollRect _scroll;
    [SerializeField, UsedImplicitly] private bool _friendsOnly;
    [SerializeField, UsedImplicitly] private float _spacing;
    [SerializeField, UsedImplicitly] private GameObject _playerItemPrefab;

    /// <summary>
    /// Slice starts are snapped down to a multiple of this plus one: centred place 57 gives 57 - 17
    /// + 1 = 41, so small scrolls repeat the same slice.
    /// </summary>
    private const int LoadNewDataMargin = 20;
    /// <summary>
    /// Rows are kept only within this many places of the centre, so at most 19 exist at once.
    /// </summary>
    private const int RemovePlayerMargin = 9;
    private const int ChunkSize = 100;
    private const int MaxDisplayedPlayers = 7;

    /// <summary>
    /// Row pitch (template height plus spacing); static, so every instance shares the value
    /// measured by the first Awake that finds it zero.
    /// </summary>
    private static float _playerItemPrefabHeight;

    /// <summary>
    /// Captured by each chunk request; a reply whose captured value no longer matches was started
    /// before the latest Reload and is discarded uncached.
    /// </summary>
    private int _leaderboardGeneration;

    /// <summary>
    /// Zero means the highest place is not known yet, which keeps Update idle.
    /// </summary>
    private int _maxPlace;
    private int _prevCenteredPlace;
    private int _centeredPlace;

    private readonly SortedList<int, PlayerHighscoreItem> _displayedPlayers = new SortedList<int, PlayerHighscoreItem>();
    /// <summary>
    /// Chunk index to its patched player array, positions already shifted around the own entry.
    /// </summary>
    private readonly Dictionary<int, LeaderboardPlayerData[]> _chunkCache = new Dictionary<int, LeaderboardPlayerData[]>();
    /// <summary>
    /// Slices in flight; an identical request made meanwhile resolves empty instead of fetching
    /// again.
    /// </summary>
    private readonly HashSet<SliceLoadingInfo> _loadingSlices = new HashSet<SliceLoadingInfo>();
    private readonly HashSet<int> _loadingChunks = new HashSet<int>();
    private bool _reloadOnEnable;

    public LeaderboardPlayerData Me { get; private set; }
    public WorkingState State { get; private set; }

    /// <summary>
    /// Own position from the previous load; a change empties the chunk cache because cached
    /// positions were shifted relative to it.
    /// </summary>
    private int _prevMyPos;

    /// <summary>
    /// Resets all loading state and starts two server requests: the own entry, scored by the sum of
    /// round scores of the best recorded game or 0 if none, and the highest place.
    /// </summary>
    public void Reload(bool clearCache)
    {
      _loadingSlices.Clear();
      _loadingChunks.Clear();
      ClearDisplayedPlayers();
      if (clearCache)
        _chunkCache.Clear();
      _leaderboardGeneration++;
      _maxPlace = 0;
      _prevCenteredPlace = int.MinValue;
      _centeredPlace = 0;
      State = WorkingState.Loading;
      Me = null;

      var bestGame = GameStatistics.GetBestGame();
      var score = bestGame == null ? 0 : bestGame.RoundInfos.Sum(r => r.Score);
      var type = _friendsOnly ? LeaderboardType.FriendAllTime : LeaderboardType.AllTime;

      ServerController.Instance.SetMyScore(score);
      var myData = ServerController.Instance.GetMyLeaderboardData(score, type);
      // A null entry marks the load Failed; otherwise an empty name becomes the localized "you"
      // label. Rows are cleared either way so Update requests them again.
      myData.Done(me =>
      {
        Me = me;
        if (Me == null)
        {
          State = WorkingState.Failed;
        }
        else
        {
          if (string.IsNullOrEmpty(Me.Name))
            Me.Name = Localization.Get("leaderboard_you");

          if (_prevMyPos != me.Position)
          {
            _chunkCache.Clear(); 
            _prevMyPos = me.Position;
          }
        }
        ClearDisplayedPlayers();
      });
      ServerController.Instance.GetMaxLeaderboardPlace(type).Done(mp => myData.Done(me =>
      {
        // Runs once my own data has arrived too, so the content height covers at least my own real
        // position even when the reported maximum is lower.
        _maxPlace = Mathf.Max(Me == null ? 0 : Me.RealPosition, mp);
        var rt = (RectTransform) transform;
        var sd = rt.sizeDelta;
        // Content height is one pitch per place: a pitch of 60 and 500 places give 30000.
        sd.y = _playerItemPrefabHeight * _maxPlace;
        rt.sizeDelta = sd;
      }));
    }

    private void Awake()
    {
      if (_playerItemPrefabHeight == 0)
      {
        _playerItemPrefabHeight = ((RectTransform) _playerItemPrefab.transform).sizeDelta.y + _spacing;
      }
      _playerItemPrefab.SetActive(false);
    }

    private void OnEnable()
    {
      if (_reloadOnEnable)
      {
        Reload(false);
        _reloadOnEnable = false;
      }
    }

    public void OnScreenActivated()
    {
      if (enabled)
        Reload(false);
      else
        _reloadOnEnable = true;
    }

    public void OnScreenDeactivated()
    {
      ClearDisplayedPlayers();
    }

    private void Update()
    {
      if (Me != null && _maxPlace != 0)
      {
        // A centring still waiting, or stopped by switching the object off, is done first so the
        // rows are loaded around its place.
        if (_pendingCentering != null)
          CenterOnPlace(_pendingCentering.Value);

        // verticalNormalizedPosition is 1 at the top: 1 maps to place 0, 0 maps to _maxPlace, and
        // 0.25 with 500 places gives place 375.
        _centeredPlace = Mathf.RoundToInt((1 - _scroll.verticalNormalizedPosition) * _maxPlace);

        if (_centeredPlace != _prevCenteredPlace)
        {
          _prevCenteredPlace = _centeredPlace;
          // Both requests share a start: one covers the 100 places from it onward, the other the
          // 100 before it once GetSlice flips the negative count.
          GetSlice(_centeredPlace - _centeredPlace % LoadNewDataMargin + 1, ChunkSize).Done(PlayersLoaded);
          GetSlice(_centeredPlace - _centeredPlace % LoadNewDataMargin + 1, -ChunkSize).Done(PlayersLoaded);

          // Walks backward so removing an entry does not shift the indices still to visit.
          for (var i = _displayedPlayers.Count - 1; i >= 0; i--)
          {
            var place = _displayedPlayers.Keys[i];
            var playerItem = _displayedPlayers.Values[i];
            if (!ShouldDisplayPlace(place))
            {
              Destroy(playerItem.gameObject);
              _displayedPlayers.Remove(place);
            }
          }
        }
      }
      else
      {
        _prevCenteredPlace = int.MinValue;
      }
    }

    /// <summary>
    /// Inclusive window around the centre: centre 250 keeps places 241 to 259.
    /// </summary>
    private bool ShouldDisplayPlace(int place)
    {
      var minPlaceToShow = _centeredPlace - RemovePlayerMargin;
      var maxPlaceToShow = _centeredPlace + RemovePlayerMargin;
      return place >= minPlaceToShow && place <= maxPlaceToShow;
    }

    /// <summary>
    /// Stops any earlier centring and records this one as pending. While the coroutine waits,
    /// Update calls this again each frame, restarting it until the data is there.
    /// </summary>
    public void CenterOnPlace(LeaderboardCentering centering)
    {
      if (_centeringCoroutine != null)
        StopCoroutine(_centeringCoroutine);
      _pendingCentering = centering;
      _centeringCoroutine = StartCoroutine(_CenterOnPlace(centering));
    }

    private Coroutine _centeringCoroutine;
    private LeaderboardCentering? _pendingCentering;

    private IEnumerator _CenterOnPlace(LeaderboardCentering centering)
    {
      // && binds tighter than ||, so centring on place 1 waits only for the highest place, while
      // centring on Me also waits for the own entry.
      while (Me == null && centering == LeaderboardCentering.Me || _maxPlace == 0)
        yield return null;
      _pendingCentering = null;

      var place = centering == LeaderboardCentering.Me ? Me.Position : 1;
      if (place > _maxPlace)
        place = _maxPlace;
      ClearDisplayedPlayers();
      State = WorkingState.Loading;
      GetSlice(place - 50, 100).Done(p =>
      {
        PlayersLoaded(p);
        var verticalInRect = (float) place / _maxPlace;
        var vn = 1 - verticalInRect;
        // The scroll position is the inverse of the place fraction plus a small offset: place 100
        // of 1000 gives 0.9 - 7 * (-0.4) / 1000 = 0.9028.
        _scroll.verticalNormalizedPosition = Mathf.Clamp01(vn - MaxDisplayedPlayers * (verticalInRect - .5f) / _maxPlace);
        _prevCenteredPlace = int.MinValue;
        _scroll.Rebuild(CanvasUpdate.Prelayout);
      });
    }

    private void ClearDisplayedPlayers()
    {
      foreach (var playerItem in _displayedPlayers.Values)
        Destroy(playerItem.gameObject);
      _displayedPlayers.Clear();
      // Also forces the next Update to request rows again, even if the centre has not moved.
      _prevCenteredPlace = int.MinValue;
    }

    private void PlayersLoaded(LeaderboardPlayerData[] newPlayers)
    {
      if (newPlayers == null)
        return;
      // The template is switched on only while cloning so the new rows start active.
      _playerItemPrefab.SetActive(true);
      foreach (var p in newPlayers)
      {
        if (!ShouldDisplayPlace(p.Position))
          continue;

        PlayerHighscoreItem playerItem;
        if (!_displayedPlayers.TryGetValue(p.Position, out playerItem))
        {
          var go = Instantiate(_playerItemPrefab);
          go.transform.SetParent(transform, false);
          playerItem = go.GetComponent<PlayerHighscoreItem>();
          _displayedPlayers[p.Position] = playerItem;
        }

        var pos = playerItem.transform.localPosition;
        // Rows sit one pitch apart below the content top, with an extra 0.6 pitch: place 3 with a
        // pitch of 60 lands at -120 - 36 = -156.
        pos.y = -_playerItemPrefabHeight * (p.Position - 1) - _playerItemPrefabHeight * .6f;
        playerItem.transform.localPosition = pos;
        long number;
        // Names that parse as a whole number get the localized player label in front.
        var playerName = long.TryParse(p.Name, out number) ? Localization.Get("leaderboard_player") + " " + p.Name : p.Name;
        var isMe = p.Id == Me.Id;
        playerItem.SetData(p.Score, p.Position, playerName, p.PictureURL, isMe, false);
      }

      _playerItemPrefab.SetActive(false);

      // On the first batch after loading, the state becomes Showing and the object is switched off
      // and back on two frames later; that re-enable reloads only if _reloadOnEnable is set.
      if (State != WorkingState.Showing)
      {
        State = WorkingState.Showing;
        gameObject.SetActive(false);
        PromiseCoroutine.WaitFrame().ThenWaitFrame().Done(() => gameObject.SetActive(true));
      }
    }

    struct SliceLoadingInfo : IEquatable<SliceLoadingInfo>
    {
      public int StartPlace;
      public int Count;

      public bool Equals(SliceLoadingInfo other)
      {
        return StartPlace == other.StartPlace && Count == other.Count;
      }

      public override bool Equals(object obj)
      {
        if (ReferenceEquals(null, obj)) return false;
        return obj is SliceLoadingInfo && Equals((SliceLoadingInfo) obj);
      }

      public override int GetHashCode()
      {
        unchecked
        {
          return (StartPlace*397) ^ Count;
        }
      }

      public static bool operator ==(SliceLoadingInfo left, SliceLoadingInfo right)
      {
        return left.Equals(right);
      }

      public static bool operator !=(SliceLoadingInfo left, SliceLoadingInfo right)
      {
        return !left.Equals(right);
      }
    }

    private IPromise<LeaderboardPlayerData[]> GetSlice(int startPlace, int count)
    {
      // A negative count means the slice ends at startPlace: (41, -100) becomes start -59, count
      // 100.
      if (count < 0)
      {
        startPlace += count;
        count = -count;
      }

      // Division truncates toward zero, so starts from -99 to 99 map to chunk 0. One extra chunk
      // covers a slice that crosses a chunk boundary, capped at 3: start 41, count 100 gives
      // chunks 0 and 1.
      var startChunk = startPlace / ChunkSize;
      var chunkCount = (count + ChunkSize - 1) / ChunkSize + 1;
      if (startChunk < 0)
        startChunk = 0;
      if (chunkCount > 3)
        chunkCount = 3;

      var sliceInfo = new SliceLoadingInfo {StartPlace = startPlace, Count = count};
      if (!_loadingSlices.Contains(sliceInfo))
      {
        _loadingSlices.Add(sliceInfo);

        return Promise<LeaderboardPlayerData[]>.All(Enumerable.Range(startChunk, chunkCount).Select(GetChunk))
          .Then(pres =>
          {
            _loadingSlices.Remove(sliceInfo);
            return pres.SelectMany(p => p).ToArray();
          });
      }
      return Promise<LeaderboardPlayerData[]>.Resolved(new LeaderboardPlayerData[0]);
    }

    private IPromise<LeaderboardPlayerData[]> GetChunk(int chunk)
    {
      var promise = new Promise<LeaderboardPlayerData[]>();
      // Without the own entry the chunk cannot be patched, so it resolves empty and is not cached.
      if (Me == null)
      {
        promise.Resolve(new LeaderboardPlayerData[0]);
        return promise;
      }

      if (_chunkCache.ContainsKey(chunk))
      {
        promise.Resolve(_chunkCache[chunk]);
        return promise;
      }

      // A chunk already requested elsewhere resolves empty here; the first request's callback
      // displays it.
      if (!_loadingChunks.Contains(chunk))
      {
        _loadingChunks.Add(chunk);

        var startPlace = chunk * ChunkSize;
        var count = ChunkSize;

        var curGeneration = _leaderboardGeneration;
        return ServerController.Instance.GetLeaderboardSlice(_friendsOnly ? LeaderboardType.FriendAllTime : LeaderboardType.AllTime, startPlace, count, 0).Then(players =>
        {
          if (_leaderboardGeneration != curGeneration)
            return new LeaderboardPlayerData[0];
          // A null reply is removed from the loading set so a later slice can request the chunk
          // again.
          if (players == null)
          {
            _loadingChunks.Remove(chunk);
            return new LeaderboardPlayerData[0];
          }

          var amIinRange = startPlace <= Me.RealPosition && Me.RealPosition < startPlace + count;
          if (amIinRange)
            players = players.Concat(new[] {Me}).ToArray();

          // check if i was inserted before someone in this chunk - shift it by 1
          if (Me.Position != Me.RealPosition)
            foreach (var p in players)
              if (p.Id != Me.Id && p.Position < Me.RealPosition && p.Position >= Me.Position)
                p.Position += 1;

          // After the shift, where for instance Position 5 and RealPosition 9 move others at 5 to
          // 8 to 6 to 9, any entry with the own Id is replaced by the local Me object.
          var myIndex = players.IndexOf(p => p.Id == Me.Id);
          if (myIndex != -1)
            players[myIndex] = Me;

          _chunkCache[chunk] = players;
          return players;
        });
      }
      return Promise<LeaderboardPlayerData[]>.Resolved(new LeaderboardPlayerData[0]);
    }

    /// <summary>
    /// Loading until the first rows arrive, Failed when the own entry comes back null, Showing
    /// after the first batch.
    /// </summary>
    public enum WorkingState
    {
      Loading,
      Failed,
      Showing
    }
  }
}
