/*
 * A list component holding its items, its own events and a multi-select flag.
 */
using System;
using System.Collections.Generic;

namespace Game.BO
{
    [Serializable]
    public class ListBO : InterfaceComponentBO
    {
        private bool _multiSelect;

        public List<ListItemBO> LstItems = new List<ListItemBO>();
        public List<EventBO> LstEvents = new List<EventBO>();

        public bool MultiSelect { get { return _multiSelect; } set { _multiSelect = value; } }

        /// <summary>
        /// The Value of the first selected item, or "" when none is selected.
        /// </summary>
        public string GetSelectedValue()
        {
            // Items are scanned in list order, so with MultiSelect only the earliest selected
            // item's value is returned.
            for (int i = 0; i < LstItems.Count; i++)
            {
                if (LstItems[i].Selected)
                {
                    // Can be null when the item was built with the one-argument ListItemBO
                    // constructor.
                    return LstItems[i].Value;
                }
            }
            return "";
        }
    }
}
