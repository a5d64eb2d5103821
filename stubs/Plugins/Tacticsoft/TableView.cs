// Stand-in for Tacticsoft.TableView (Unity asset "TableView"): a virtualised vertical list over a ScrollRect that asks its data source for rows and shows the cells in the visible range.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tacticsoft
{
    [RequireComponent(typeof(ScrollRect))]
    public class TableView : MonoBehaviour
    {
        [Serializable] public class CellVisibilityChangeEvent : UnityEvent<int, bool> { }

        public CellVisibilityChangeEvent onCellVisibilityChanged = new CellVisibilityChangeEvent();
        // Raised when scrolling reaches the bottom of the content.
        public UnityEvent onScrollEnd = new UnityEvent();

        ITableViewDataSource m_DataSource;
        ScrollRect m_ScrollRect;
        Transform m_ReusableContainer;
        float[] m_RowTops = new float[0], m_RowHeights = new float[0];
        readonly Dictionary<int, TableViewCell> m_VisibleCells = new Dictionary<int, TableViewCell>();
        readonly Dictionary<string, LinkedList<TableViewCell>> m_ReusableCells = new Dictionary<string, LinkedList<TableViewCell>>();
        float m_ScrollY;
        bool m_AtEnd, m_Reloading, m_RequiresReload;

        public ITableViewDataSource dataSource
        {
            get => m_DataSource;
            set { m_DataSource = value; m_RequiresReload = true; }
        }

        public float scrollableHeight => Init() ? Mathf.Max(0f, ContentHeight - ViewHeight) : 0f;

        public float scrollY
        {
            get => m_ScrollY;
            set
            {
                if (!Init()) return;
                var ap = m_ScrollRect.content.anchoredPosition;
                ap.y = Mathf.Clamp(value, 0f, scrollableHeight);
                m_ScrollRect.content.anchoredPosition = ap;
                ScrollChanged();
            }
        }

        void Awake() => Init();

        bool Init()
        {
            if (m_ScrollRect != null) return m_ScrollRect.content != null;
            m_ScrollRect = GetComponent<ScrollRect>();
            if (m_ScrollRect == null || m_ScrollRect.content == null) return false;
            var content = m_ScrollRect.content;
            // Cells are placed here by row offset, so a layout group on the content must not move them.
            foreach (var g in content.GetComponents<LayoutGroup>()) g.enabled = false;
            content.anchorMin = new Vector2(0f, 1f);
            content.anchorMax = new Vector2(1f, 1f);
            content.pivot = new Vector2(0.5f, 1f);
            content.sizeDelta = new Vector2(0f, 0f);
            content.anchoredPosition = Vector2.zero;
            var pool = new GameObject("ReusableCells");
            pool.transform.SetParent(transform, false);
            pool.SetActive(false);
            m_ReusableContainer = pool.transform;
            m_ScrollRect.onValueChanged.AddListener(_ => ScrollChanged());
            return true;
        }

        void Update()
        {
            if (!Init()) return;
            if (m_RequiresReload && m_DataSource != null) ReloadData();
            else if (!Mathf.Approximately(m_ScrollRect.content.anchoredPosition.y, m_ScrollY)) ScrollChanged();
        }

        float ViewHeight
        {
            get
            {
                var view = m_ScrollRect.viewport != null ? m_ScrollRect.viewport : transform as RectTransform;
                float h = view != null ? view.rect.height : 0f;
                return h > 0f ? h : Screen.height;
            }
        }

        float ContentHeight => m_RowTops.Length == 0 ? 0f : m_RowTops[m_RowTops.Length - 1] + m_RowHeights[m_RowHeights.Length - 1];

        public void ReloadData()
        {
            if (!Init() || m_DataSource == null || m_Reloading) return;
            m_Reloading = true;
            try
            {
                m_RequiresReload = false;
                ClearAllRows();
                int rows = m_DataSource.GetNumberOfRowsForTableView(this);
                float spacing = 0f;
                // Only the spacing of a VerticalLayoutGroup is read here, to space the row
                // offsets, and the group itself stays disabled; the real TableView instead lets
                // that group lay out the cells between a top and a bottom padding element.
                var group = m_ScrollRect.content.GetComponent<VerticalLayoutGroup>();
                if (group != null) spacing = group.spacing;
                m_RowTops = new float[rows];
                m_RowHeights = new float[rows];
                float y = 0f;
                for (int i = 0; i < rows; i++)
                {
                    if (i > 0) y += spacing;
                    m_RowTops[i] = y;
                    m_RowHeights[i] = Mathf.Max(0f, m_DataSource.GetHeightForRowInTableView(this, i));
                    y += m_RowHeights[i];
                }
                var content = m_ScrollRect.content;
                content.sizeDelta = new Vector2(content.sizeDelta.x, y);
                var ap = content.anchoredPosition;
                ap.y = Mathf.Clamp(ap.y, 0f, scrollableHeight);
                content.anchoredPosition = ap;
                m_ScrollY = ap.y;
                m_AtEnd = scrollableHeight > 0f && m_ScrollY >= scrollableHeight - 0.5f;
                RefreshVisibleRows();
            }
            finally { m_Reloading = false; }
        }

        public TableViewCell GetCellAtRow(int row) => m_VisibleCells.TryGetValue(row, out var c) ? c : null;

        public TableViewCell GetReusableCell(string reuseIdentifier)
        {
            if (!m_ReusableCells.TryGetValue(reuseIdentifier, out var cells) || cells.Count == 0) return null;
            var cell = cells.First.Value;
            cells.RemoveFirst();
            return cell;
        }

        void ScrollChanged()
        {
            if (m_ScrollRect == null || m_ScrollRect.content == null) return;
            m_ScrollY = m_ScrollRect.content.anchoredPosition.y;
            if (!m_Reloading) RefreshVisibleRows();
            float end = scrollableHeight;
            bool atEnd = end > 0f && m_ScrollY >= end - 0.5f;
            if (atEnd && !m_AtEnd) { m_AtEnd = true; onScrollEnd.Invoke(); }
            else if (!atEnd) m_AtEnd = false;
        }

        bool IsRowVisible(int row, float top, float bottom)
        {
            float t = m_RowTops[row], h = m_RowHeights[row];
            return h > 0f ? t < bottom && t + h > top : t >= top && t <= bottom;
        }

        void RefreshVisibleRows()
        {
            float top = m_ScrollY, bottom = m_ScrollY + ViewHeight;
            var hide = new List<int>();
            foreach (var row in m_VisibleCells.Keys)
                if (row >= m_RowTops.Length || !IsRowVisible(row, top, bottom)) hide.Add(row);
            foreach (var row in hide) HideRow(row);
            for (int row = 0; row < m_RowTops.Length; row++)
                if (!m_VisibleCells.ContainsKey(row) && IsRowVisible(row, top, bottom)) ShowRow(row);
        }

        void ShowRow(int row)
        {
            var cell = m_DataSource.GetCellForRowInTableView(this, row);
            if (cell == null) return;
            cell.transform.SetParent(m_ScrollRect.content, false);
            if (cell.transform is RectTransform rt)
            {
                rt.anchorMin = new Vector2(0f, 1f);
                rt.anchorMax = new Vector2(1f, 1f);
                rt.pivot = new Vector2(0.5f, 1f);
                rt.sizeDelta = new Vector2(0f, m_RowHeights[row]);
                rt.anchoredPosition = new Vector2(0f, -m_RowTops[row]);
            }
            // Keep the content's children in row order.
            int index = 0;
            foreach (var kv in m_VisibleCells) if (kv.Key < row) index++;
            cell.transform.SetSiblingIndex(index);
            m_VisibleCells[row] = cell;
            onCellVisibilityChanged.Invoke(row, true);
        }

        // Unity's layout keeps placing the rows: a cell that moves itself (e.g. in its Start) goes back to its row.
        void LateUpdate()
        {
            foreach (var kv in m_VisibleCells)
                if (kv.Value != null && kv.Value.transform is RectTransform rt) { rt.sizeDelta = new Vector2(0f, m_RowHeights[kv.Key]); rt.anchoredPosition = new Vector2(0f, -m_RowTops[kv.Key]); }
        }

        void HideRow(int row)
        {
            var cell = m_VisibleCells[row];
            m_VisibleCells.Remove(row);
            if (cell != null)
            {
                cell.transform.SetParent(m_ReusableContainer, false);
                if (!m_ReusableCells.TryGetValue(cell.reuseIdentifier, out var list))
                    m_ReusableCells[cell.reuseIdentifier] = list = new LinkedList<TableViewCell>();
                list.AddLast(cell);
            }
            onCellVisibilityChanged.Invoke(row, false);
        }

        void ClearAllRows()
        {
            foreach (var row in new List<int>(m_VisibleCells.Keys)) HideRow(row);
        }
    }
}
