/*
 * Packs equal-sized images into one 1024-pixel texture shared through a single material, reusing
 * cells by reference count. Init lays out the grid, and Load and Release count references and pick
 * cells. GetMaterial creates the texture lazily, and RebuildTexture copies dirty cells into it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 同じ大きさのサムネイルを一枚のテクスチャに並べて使い回すシート.
/// Load で参照を増やしてそのセルの UV を返し、Release で減らす。参照の無くなったセルは
/// 画像を残したまま空きになり、足りなくなったら古いものから別の画像に使われる。
/// 画像のシートへの書き込みは RebuildTexture (毎フレーム呼ばれる) でまとめて行う。
/// </summary>
public class FixedSizeTextureSheet
{
	const int kSheetSize = 1024;

	class Cell
	{
		public int id;			// 0 なら未使用
		public int refCount;
		public Texture2D texture;
		public bool dirty;
		public int x, y;
	}

	int m_width, m_height, m_padding;
	Func<int, Texture2D> m_loader;
	Action<Texture2D> m_unloader;
	Cell[] m_cells;
	List<Cell> m_free = new List<Cell>();		// 参照の無いセル(古い順)
	Texture2D m_texture;
	Material m_material;

	public void Init(int width, int height, int padding, Func<int, Texture2D> loader, Action<Texture2D> unloader)
	{
		m_width = width;
		m_height = height;
		m_padding = padding;
		m_loader = loader;
		m_unloader = unloader;

		int cols = kSheetSize / (width + padding * 2);
		int rows = kSheetSize / (height + padding * 2);
		m_cells = new Cell[cols * rows];
		for (int i = 0; i < m_cells.Length; ++i) {
			// Cells run left to right, then upward. For example, width 100 with padding 2 gives
			// 1024 / 104 = 9 columns, so cell 10 sits at (106, 106).
			m_cells[i] = new Cell { x = (i % cols) * (width + padding * 2) + padding, y = (i / cols) * (height + padding * 2) + padding };
			m_free.Add(m_cells[i]);
		}
	}

	public Material GetMaterial()
	{
		if (m_material == null) {
			m_texture = new Texture2D(kSheetSize, kSheetSize);
			m_material = new Material(Shader.Find("Unlit/Transparent"));
			m_material.mainTexture = m_texture;
			// A newly created texture is blank, so every cell that holds an image is marked for
			// redraw.
			foreach (var cell in m_cells)
				cell.dirty = cell.id != 0;
		}
		return m_material;
	}

	/// id の画像をシートに置いて UV を返す
	public Rect Load(int id)
	{
		// A cell that still holds this id keeps its image even while free, so loading it again
		// reuses it without calling the loader.
		var cell = (id != 0) ? Array.Find(m_cells, i => i.id == id) : null;
		if (cell == null) {
			if (id == 0 || m_free.Count == 0) {
				Debug.LogWarning("FixedSizeTextureSheet: no cell for " + id);
				return new Rect(0f, 0f, 0f, 0f);
			}
			// The oldest free cell is recycled: its old image goes to the unloader before the new
			// one is loaded.
			cell = m_free[0];
			Unload(cell);
			cell.id = id;
			cell.texture = m_loader(id);
			cell.dirty = true;
		}
		if (cell.refCount++ == 0)
			m_free.Remove(cell);
		// UVs are pixel offsets divided by 1024. In the example above, cell 10 returns about
		// (0.1035, 0.1035, 0.0977, 0.0977).
		return new Rect((float)cell.x / kSheetSize, (float)cell.y / kSheetSize, (float)m_width / kSheetSize, (float)m_height / kSheetSize);
	}

	public void Release(int id)
	{
		var cell = (id != 0) ? Array.Find(m_cells, i => i.id == id) : null;
		// Unknown IDs and cells already at zero references are ignored, so extra releases cannot
		// push the count below zero.
		if (cell == null || cell.refCount == 0)
			return;
		if (--cell.refCount == 0)
			m_free.Add(cell);
	}

	/// 置いたままの画像をシートに書き込む
	public void RebuildTexture()
	{
		// Nothing is drawn until GetMaterial has created the texture.
		if (m_texture == null)
			return;
		bool changed = false;
		foreach (var cell in m_cells) {
			if (!cell.dirty)
				continue;
			cell.dirty = false;
			if (cell.texture != null)
				for (int y = 0; y < m_height; ++y)
					for (int x = 0; x < m_width; ++x)
						m_texture.SetPixel(cell.x + x, cell.y + y, cell.texture.GetPixel(x, y));
			// A dirty cell without an image still counts as changed, but its old pixels are left
			// in the sheet.
			changed = true;
		}
		if (changed)
			m_texture.Apply();
	}

	/// 全部の画像を手放す
	public void Free()
	{
		if (m_cells == null)
			return;
		foreach (var cell in m_cells)
			Unload(cell);
		// After this, every cell is empty and free again in index order, and the next GetMaterial
		// creates a new texture.
		m_free = new List<Cell>(m_cells);
		if (m_texture != null)
			UnityEngine.Object.Destroy(m_texture);
		if (m_material != null)
			UnityEngine.Object.Destroy(m_material);
		m_texture = null;
		m_material = null;
	}

	void Unload(Cell cell)
	{
		if (cell.texture != null && m_unloader != null)
			m_unloader(cell.texture);
		cell.texture = null;
		cell.id = 0;
		cell.refCount = 0;
		cell.dirty = false;
	}
}
