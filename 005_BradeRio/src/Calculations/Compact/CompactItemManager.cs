/*
 * Loads every row of the CompactCoilsList table into a list of CompactItem once, at construction,
 * and tracks one selected index into that list. The select methods take the first match and set
 * the index, or set -1 when nothing matches. The getters turn an out-of-range index into null or
 * the empty-model constant. The index starts at 0, so with a non-empty list the first item counts
 * as selected before any select call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio.Calculations.Compact
{
    public class CompactItemManager
    {
        private List<CompactItem> items;
        private int SelectedItemIndex;

        public CompactItemManager(Handler handler)
        {
            items = new List<CompactItem>();

            DatabaseManager database_manager = handler.DatabaseManager;
            database_manager.connectToDatabasePassword();
            System.Data.SQLite.SQLiteDataReader sql = database_manager.ExecuteSQLCommand("SELECT * FROM CompactCoilsList");
            while (sql.Read())
            {
                int length = Convert.ToInt32(sql["length"]);
                int height = Convert.ToInt32(sql["height"]);
                // A zero length or height means the row carries no inner geometry. Such rows use
                // the product/type constructor, and the item's inner size stays 0.
                if (length == 0 || height == 0)
                {
                    items.Add(new CompactItem(sql["model"].ToString(), sql["product"].ToString(), sql["type"].ToString(), handler.ModelHandler));
                }
                else
                {
                    items.Add(new CompactItem(sql["model"].ToString(), length, height, handler.ModelHandler));
                }
            }

        }

        public void SetSelectedItemIndex(int index)
        {
            SelectedItemIndex = index;
            // Only the upper bound is clamped: 7 on a five-item list becomes 4, while -1 passes
            // through and means no selection. On an empty list, 0 also becomes -1.
            if(SelectedItemIndex >= items.Count)
            {
                SelectedItemIndex = items.Count - 1;
            }
        }

        public bool SelectItem(CompactItem item_to_select)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].Equals(item_to_select))
                {
                    SetSelectedItemIndex(i);
                    return true;
                }
            }

            SetSelectedItemIndex(-1);
            return false;
        }

        public bool SelectItem(string model)
        {
            for (int i = 0; i < items.Count; ++i)
            {
                // When model codes repeat, the first item with this model wins.
                if(items[i].model == model)
                {
                    SetSelectedItemIndex(i);
                    return true;
                }
            }

            SetSelectedItemIndex(-1);
            return false;
        }

        public CompactItem GetCurrentlySelectedItem()
        {
            if(items.Count <= SelectedItemIndex || SelectedItemIndex <= -1)
            {
                return null;
            }

            return items[SelectedItemIndex];
        }

        public string GetCurrentlySelectedItemModel()
        {
            CompactItem selected_item = GetCurrentlySelectedItem();
            if (selected_item == null)
            {
                return Constants.EMPTY_MODEL_STRING;
            }
            return selected_item.model;
        }

        public int GetCurrentlySelectedItemIndex()
        {
            return SelectedItemIndex;
        }

        public List<CompactItem> GetItems()
        {
            // The stored list itself is returned, so a caller that changes it also changes the
            // manager's items.
            return items;
        }
    }
}
