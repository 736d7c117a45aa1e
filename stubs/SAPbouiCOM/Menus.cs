// Stand-in for the SAP Business One UI API: menus and menu items.
using System.Collections;
using System.Collections.Generic;

namespace SAPbouiCOM
{
    public class MenuItem
    {
        internal MenuItem(string uid, string caption)
        {
            UID = uid;
            String = caption;
            SubMenus = new Menus();
        }

        public string UID { get; private set; }

        public string String { get; set; }

        public Menus SubMenus { get; private set; }
    }

    public class Menus : IEnumerable<MenuItem>
    {
        private readonly List<MenuItem> m_items = new List<MenuItem>();

        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// The item with the UID, or null.
        /// </summary>
        public MenuItem Item(string uid)
        {
            // An unknown UID gives null in this stub, unlike the SAP Business One UI API, where
            // Item throws for a menu that does not exist.
            return m_items.Find(item => item.UID == uid);
        }

        public bool Exists(string uid)
        {
            return Item(uid) != null;
        }

        public MenuItem Add(string uid, string caption)
        {
            var item = new MenuItem(uid, caption);
            m_items.Add(item);
            return item;
        }

        public IEnumerator<MenuItem> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
