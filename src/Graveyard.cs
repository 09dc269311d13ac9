using System;
using System.Collections.Generic;

/// <summary>
/// カードデッキの墓場.
/// 
/// 使用済み or 使用していないが不要になったものが収容されす。
/// 収容数に上限はない。
/// </summary>
public class Graveyard : List<Card> {
	/// <summary>
	/// 墓場のカードそれぞれに処理を行う.
	/// </summary>
	public void Inspect(Action<Card> func) {
		// Visits the cards in the order they were added.
		this.ForEach(func);
	}
}
