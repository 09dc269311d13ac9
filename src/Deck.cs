/*
 * Keeps a deck's full card list and a shuffled draw queue, and refills the queue from a Graveyard
 * as set by the Reclaim mode. SetDeck copies the list and Init shuffles a copy into the queue.
 * Draw takes cards from the front, after possibly calling Collection, which resets graveyard
 * cards, shuffles them, appends them to the queue and empties the graveyard.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ペナルティ回収モード.
/// </summary>
public enum Reclaim {
  /// <summary>カードがなくなったら回収する.</summary>
  OnEmpty,
  /// <summary>ドローするときに回収する.</summary>
  OnDraw,
}

/// <summary>
/// カードデッキ情報.
/// </summary>
public class Deck {
  /// <summary>
  /// m_deck is the full list and is never drawn from; m_order is the remaining draw queue.
  /// </summary>
  List<Card> m_deck = new List<Card>();
  List<Card> m_order = new List<Card>();
  Reclaim m_reclaim;

  public Deck() {
  }

  /// <summary>
  /// カードデッキの情報をクリアする.
  /// </summary>
  public void Clear() {
    m_deck.Clear();
    m_order.Clear();
  }


  /// <summary>
  /// カードデッキの情報を登録する.
  /// </summary>
  /// <param name="deck">カードデッキ情報.</param>
  public void SetDeck(List<Card> deck) {
    m_deck.Clear();
    m_deck.AddRange(deck);
    Init();
  }

  /// <summary>
  /// ドローするカード順を初期化する。
  /// </summary>
  public void Init() {
    m_order.Clear();
    m_order.AddRange(m_deck);
    Shuffle(m_order);
  }

  /// <summary>
  /// ドロー順のカードそれぞれに処理を行う.
  /// </summary>
  public void Inspect(Action<Card> func) {
    m_order.ForEach(func);
  }

  // リストの中をシャッフルする(Fisher–Yatesシャッフル)
  private static void Shuffle(List<Card> list) {
    // Fisher–Yates: each i swaps with a random index from i to Count-1, because the int Range
    // excludes its maximum; lists of 0 or 1 cards stay unchanged.
    for (int i = 0; i < list.Count - 1; i++) {
      int rnd = UnityEngine.Random.Range(i, list.Count);
      Card tmp = list[rnd];
      list[rnd] = list[i];
      list[i] = tmp;
    }
  }

  /// <summary>
  /// カードの取り出し.
  /// </summary>
  /// <returns>The draw.</returns>
  /// <param name="count">Count.</param>
  /// <param name="graveyard">Graveyard.</param>
  public List<Card> Draw(int count, Graveyard graveyard) {
    switch (m_reclaim) {
    case Reclaim.OnEmpty:
      // OnEmpty reclaims only when the request exceeds what is left, e.g. 3 left and 4 requested;
      // it can still come up short if the graveyard is small.
      if (count > m_order.Count) {
        Collection(graveyard);
      }
      break;
    case Reclaim.OnDraw:
      // ペナルティ回収
      Collection(graveyard);
      break;
    }
    // 不足する場合あり
    count = UnityEngine.Mathf.Min(count, m_order.Count);
    // count was capped above, so the result may hold fewer cards than asked, or none.
    List<Card> result = m_order.GetRange(0, count);
    m_order.RemoveRange(0, count);
    return result;
  }

  private void Collection(Graveyard graveyard) {
    graveyard.ForEach( i => {
      // Card.Clear resets each card's tension, buff and equipment reference before it returns to
      // the queue.
      i.Clear();
    });
    Shuffle(graveyard);
    m_order.AddRange(graveyard);
    graveyard.Clear();
  }

  /// <summary>
  /// ドローしたカードをリストに戻すタイミングの設定.
  /// </summary>
  /// <value>The reclaim.</value>
  public Reclaim reclaim {
    get { return m_reclaim; }
    // Starts as OnEmpty, the enum's zero value.
    set { m_reclaim = value; }
  }
}
