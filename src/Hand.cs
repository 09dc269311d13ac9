/*
 * Keeps a player's hand of up to Max cards, one held card taken out of the hand, and a pool of
 * cards waiting to be drawn, in one of two modes. Local mode, set by SetLocalMode, owns a Deck and
 * a Graveyard and refills the hand from the deck. Server mode has neither; Import rebuilds the
 * pool from server rows and Draw then moves pool cards into the hand. Discarded cards reach the
 * graveyard only in local mode. The clear, draw and drop events tell listeners about resets,
 * successful draws and discards.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カードように加工しただけのインスタンス
/// </summary>
public class Hand : IEnumerable<Card> {
  /// <summary>
  /// Hand size that Draw fills up to.
  /// </summary>
  public const int Max = 4;

  List<Card> m_hand = new List<Card>();
  /// <summary>
  /// Cards supplied by the server that have not yet moved into the hand.
  /// </summary>
  List<Card> m_pool = new List<Card>();
  Card m_hold;

  Deck m_deck;
  Graveyard m_graveyard;

  /// <summary>
  /// Delegates behind the public events; each is null with no subscriber, so every call site checks
  /// it first.
  /// </summary>
  System.Action m_draw;
  System.Action<Card> m_drop;
  System.Action<bool> m_clear;

  /// <summary>クリア通知</summary>
  public event System.Action<bool> clear {
    add { m_clear += value; }
    remove { m_clear -= value; }
  }

  /// <summary>ドロー通知</summary>
  public event System.Action draw {
    add { m_draw += value; }
    remove { m_draw -= value; }
  }

  /// <summary>カードを捨てたときの通知</summary>
  public event System.Action<Card> drop {
    add { m_drop += value; }
    remove { m_drop -= value; }
  }

  System.Collections.IEnumerator IEnumerable.GetEnumerator() {
    return m_hand.GetEnumerator();
  }

  /// <summary>
  /// Builds a fresh deck and graveyard, shuffles the deck through SetDeck, empties the hand and the
  /// held card, then raises clear(true); the pool is left as it was.
  /// </summary>
  public void SetLocalMode(List<Card> deck) {
    m_deck = new Deck();
    m_graveyard = new Graveyard();
    m_deck.SetDeck(deck);
    m_hand.Clear();
    m_hold = null;
    if (m_clear != null) m_clear(true);
  }

  /// <summary>
  /// Does nothing unless the hand is in local mode, so calling it twice raises clear only once.
  /// </summary>
  public void SetServerMode() {
    if (isLocalMode) {
      m_deck = null;
      m_graveyard = null;
      m_hand.Clear();
      m_hold = null;
      if (m_clear != null) m_clear(true);
    }
  }

  /// <summary>
  /// With init false the held card survives, which Import relies on; the deck keeps its contents
  /// and only its draw order is reshuffled.
  /// </summary>
  public void Clear(bool init = true) {
    // Deckはクリアせずに初期化
    if (m_deck != null) m_deck.Init();
    // Graveyardをクリア
    if (m_graveyard != null) m_graveyard.Clear();
    // 手札とプールをクリア
    m_hand.Clear();
    m_pool.Clear();
    // 所持カードをクリア
    if (init) m_hold = null;
    // 初期化関連の通知
    if (m_clear != null) m_clear(init);
  }

  /// <summary>
  /// 手札が上限枚数になるまでカードを引く
  /// </summary>
  public void Draw() {
    List<Card> add = null;
    // Number of free slots, e.g. 1 card in hand gives 3 requested.
    int count = Hand.Max - m_hand.Count;

    if (count > 0) {
      if (isLocalMode) {
        add = m_deck.Draw(count, m_graveyard);
      } else {
        if (m_pool.Count > 0) {
          // Server mode takes from the front of the pool, e.g. pool 5 and count 3 moves 3 cards
          // and leaves 2.
          count = UnityEngine.Mathf.Min(m_pool.Count, count);
          add = m_pool.GetRange(0, count);
          m_pool.RemoveRange(0, count);
        }
      }
    }

    // The draw event fires only when at least one card was actually added.
    if (add != null && add.Count > 0) {
      m_hand.AddRange(add);
      if (m_draw != null) m_draw();
    }
  }

  /// <summary>
  /// カードを捨てる.
  /// </summary>
  public void Drop(Card card) {
    // Matches by reference, not by equipment.
    int index = m_hand.FindIndex(i=>i==card);
    if (index < 0) {
      // 手持ちカードにある場合
      if (m_hold == card) {
        if (m_graveyard != null) m_graveyard.Add(card);
        if (m_drop != null) m_drop(card);
        m_hold = null;
      }
      return;
    }
    // 手札
    Drop(index);
  }

  public void Drop(int index) {
    // インデックスエラー回避
    if (index >= m_hand.Count) {
      UnityEngine.Debug.LogWarning("hand index error.");
      return;
    }
    Card card = m_hand[index];
    m_hand.RemoveAt(index);
    if (m_graveyard != null) m_graveyard.Add(card);
    if (m_drop != null) m_drop(card);
  }

  public void Hold(Card card) {
    int index = m_hand.FindIndex(i=>i==card);
    if (index < 0) {
      UnityEngine.Debug.LogWarning("hand not found");
      return;
    }
    Hold(index);
  }

  public void Hold(int index) {
    // インデックスエラー回避
    if (index >= m_hand.Count) {
      UnityEngine.Debug.LogWarning("hand index error.");
      return;
    }
    // The card held before goes back to the end of the hand, so the count stays the same: 4 in
    // hand plus a hold, holding index 1, still leaves 4.
    if (m_hold != null) m_hand.Add(m_hold);
    m_hold = m_hand[index];
    m_hand.RemoveAt(index);
  }

  /// <summary>
  /// バフ情報のクリア
  /// </summary>
  public void ClearBuff() {
    foreach (var card in m_hand) {
      card.buff_id = 0;
    }
    foreach (var card in m_pool) {
      card.buff_id = 0;
    }
    if(m_hold != null) {
      m_hold.buff_id = 0;
    }
  }

  public void Inspect(Action<Card> func) {
    m_hand.ForEach(func);
  }

  public void InspectPool(Action<Card> func) {
    m_pool.ForEach(func);
  }

  public void InspectHold(Action<Card> func) {
    if (m_hold != null) func.Invoke(m_hold);
  }

  /// <summary>
  /// カード情報更新(自分だけ)
  /// </summary>
  public void Import(CommandResult[] handParam) {
    // Server rows are ignored in local mode because the deck owns the cards.
    if (isLocalMode) {
      // ローカルモードタイプはサーバからなにかされてもなにもしない
      //
      // なにもする必要がない。
      return;
    }

    // Empties hand and pool but keeps the held card.
    this.Clear(false);

    foreach (var r in handParam) {
      if (r == null) continue;
      // 補充するカードを探す
      int deckPos = r.GetInt("pos", 0);
      // Since hand and pool were just emptied, this finds nothing, and the pool search below only
      // matches a card added earlier in this loop with the same pos; so each distinct pos yields
      // one new pool card and a repeated pos re-imports it.
      Card card = m_hand.Find(i => i.equip.pos == deckPos);
      if (card == null) {
        // 確認できなかったので、次の補充を検討
        card = m_pool.Find(i => i.equip.pos == deckPos);
        if (card == null) {
          card = new Card();
          m_pool.Add(card);
        }
      }
      card.Import(r);
    }
  }

  /// <summary>
  /// 防具を装備したときの、ステータス割り込みスキルの返却
  /// </summary>
  /// <param name="result">防具ストックの戻り</param>
  public void ImportProtectStockCommand(CommandResult result) {
    // Only the first equip_protector child is read, and only while a card is held.
    if (result != null) {
      // 装備中の防具がある
      CommandResult[] data = result.GetChildren("equip_protector");

      // テンションの更新
      int remainingTension = 0;
      if (data != null && m_hold != null && data[0].TryGetInt("remaining_tension", ref remainingTension)) {
        // 消費済みになるので、加工して突っ込む
        m_hold.totaltension = m_hold.equip.tension - remainingTension;
      }

      // バフの更新
      if (data != null && m_hold != null) {
        m_hold.buff_id = data[0].GetInt("buff_id", 0);
      }
    }
  }

  /// <summary>
  /// 武器を装備したときの、ステータス割り込みスキルの返却
  /// </summary>
  /// <param name="result">武器ストックの戻り</param>
  public void ImportArmsStockCommand(CommandResult result) {
    if (result != null) {
      // 装備中の武器がある
      CommandResult[] data = result.GetChildren("equip_arms");

      // バフの更新
      if (data != null && m_hold != null) {
        // Same buff update as for protectors, using the first equip_arms child.
        m_hold.buff_id = data[0].GetInt("buff_id", 0);
      }
    }
  }

  /// <summary>非同期コマンド応無視</summary>
  public bool isLocalMode { get { return m_deck != null && m_graveyard != null; } }

  /// <summary>インデクサ(only getter)</summary>
  public Card this [int index] {
    get {
      // 範囲外の添え字
      if (index >= m_hand.Count) {
        // Indexes at or past Count return null with a warning instead of throwing.
        UnityEngine.Debug.LogWarning("HandOver");
        return null;
      }
      return m_hand[index];
    }
  }

  /// <summary>持っているカード</summary>
  public Card holdCard { get { return m_hold; } }

  /// <summary>持っているカード枚数</summary>
  public int Count { get { return m_hand.Count; } }
  /// <summary>デッキ情報</summary>
  public Deck deck { get { return m_deck; } }
  /// <summary>空箱情報</summary>
  public Graveyard graveyard { get { return m_graveyard; } }
  /// <summary>次のドローでもらえる数</summary>
  public int poolCount { get { return m_pool.Count; } }

  /// <summary>手札の列挙</summary>
  public IEnumerator<Card> GetEnumerator() {
    // Enumerates only the hand, not the held card or the pool.
    return m_hand.GetEnumerator();
  }
}
