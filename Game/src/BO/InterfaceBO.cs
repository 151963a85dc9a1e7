using System;
using System.Collections.Generic;

namespace Game.BO
{
    /// <summary>
    /// One interface window (a &lt;script&gt; of a .gis file) and its components.
    /// </summary>
    [Serializable]
    public class InterfaceBO
    {
        #region private variables
        private string _id;
        private string _name;
        private string _group;
        private bool _visible;
        #endregion

        #region methods
        /// <summary>
        /// The component of this interface with the given ID, or null.
        /// </summary>
        public InterfaceComponentBO GetComponentParent(string parentPanelID)
        {
            for (int i = 0; i < LstComponents.Count; i++)
            {
                if (LstComponents[i].ID == parentPanelID)
                {
                    return LstComponents[i];
                }
            }
            return null;
        }

        /// <summary>
        /// "0" or "" (no parent) is visible; otherwise the parent must be visible, and so must
        /// every parent up its chain.
        /// </summary>
        public bool GetComponentParentVisibility(string parentPanelID)
        {
            if (parentPanelID == "0" || parentPanelID == "")
            {
                return true;
            }
            InterfaceComponentBO parent = GetComponentParent(parentPanelID);
            return parent.Visible && GetComponentParentVisibility(parent.ParentPanelID);
        }
        #endregion

        #region properties
        public string ID { get { return _id; } set { _id = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string Group { get { return _group; } set { _group = value; } }
        public bool Visible { get { return _visible; } set { _visible = value; } }
        #endregion

        #region fields
        public List<InterfaceComponentBO> LstComponents = new List<InterfaceComponentBO>();
        #endregion
    }
}
