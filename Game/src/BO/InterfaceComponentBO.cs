/*
 * Panels, buttons, images and lists inherit their shared layout data from this class, so
 * InterfaceBO can keep them all in one list and find any of them by ID. Components form a tree
 * through ParentPanelID, which names another component's ID in the same interface.
 * InterfaceBO.GetComponentParentVisibility walks that chain upward until it meets "0" or "".
 */
using System;
using MTV3D65;

namespace Game.BO
{
    /// <summary>
    /// The layout every interface component shares, as InterfaceHandler reads it from a .gis file.
    /// A Width or Height of -1 stands for the full size (see GISS).
    /// </summary>
    [Serializable]
    public abstract class InterfaceComponentBO
    {
        #region private variables
        /// <summary>
        /// Matched by exact string in InterfaceBO.GetComponentParent; if two components share an
        /// ID, the one earlier in LstComponents is returned.
        /// </summary>
        private string _id;
        /// <summary>
        /// Must be "0", "" or the ID of a component in the same InterfaceBO.
        /// GetComponentParentVisibility reads Visible on the lookup result, so an ID that matches
        /// nothing there throws NullReferenceException.
        /// </summary>
        private string _parentPanelID;
        private string _style;
        private string _styleHover;
        /// <summary>
        /// Only this component's own flag; the parents' flags are checked separately through
        /// ParentPanelID.
        /// </summary>
        private bool _visible;
        /// <summary>
        /// Two numbers, x and y, unlike the sizes and margins, which are single floats.
        /// </summary>
        private TV_2DVECTOR _position;
        private string _alignment;
        private string _horizontalAlignment;
        private string _verticalAlignment;
        /// <summary>
        /// Width and Height are floats, so any size other than the -1 full-size value may be
        /// fractional.
        /// </summary>
        private float _width;
        private float _height;
        /// <summary>
        /// Margins and paddings are kept per side, so each of the four sides can differ.
        /// </summary>
        private float _topMargin;
        private float _bottomMargin;
        private float _leftMargin;
        private float _rightMargin;
        private float _topPadding;
        private float _bottomPadding;
        private float _leftPadding;
        private float _rightPadding;
        private bool _borderVisible;
        /// <summary>
        /// Texture and repeat mode are names held as strings; nothing here checks them.
        /// </summary>
        private string _backgroundTextureName;
        private string _backgroundRepeat;
        #endregion

        #region properties
        public string ID { get { return _id; } set { _id = value; } }
        public string ParentPanelID { get { return _parentPanelID; } set { _parentPanelID = value; } }
        public string Style { get { return _style; } set { _style = value; } }
        public string StyleHover { get { return _styleHover; } set { _styleHover = value; } }
        public bool Visible { get { return _visible; } set { _visible = value; } }
        public TV_2DVECTOR Position { get { return _position; } set { _position = value; } }
        public string Alignment { get { return _alignment; } set { _alignment = value; } }
        public string HorizontalAlignment { get { return _horizontalAlignment; } set { _horizontalAlignment = value; } }
        public string VerticalAlignment { get { return _verticalAlignment; } set { _verticalAlignment = value; } }
        public float Width { get { return _width; } set { _width = value; } }
        public float Height { get { return _height; } set { _height = value; } }
        public float TopMargin { get { return _topMargin; } set { _topMargin = value; } }
        public float BottomMargin { get { return _bottomMargin; } set { _bottomMargin = value; } }
        public float LeftMargin { get { return _leftMargin; } set { _leftMargin = value; } }
        public float RightMargin { get { return _rightMargin; } set { _rightMargin = value; } }
        public float TopPadding { get { return _topPadding; } set { _topPadding = value; } }
        public float BottomPadding { get { return _bottomPadding; } set { _bottomPadding = value; } }
        public float LeftPadding { get { return _leftPadding; } set { _leftPadding = value; } }
        public float RightPadding { get { return _rightPadding; } set { _rightPadding = value; } }
        public bool BorderVisible { get { return _borderVisible; } set { _borderVisible = value; } }
        public string BackgroundTextureName { get { return _backgroundTextureName; } set { _backgroundTextureName = value; } }
        public string BackgroundRepeat { get { return _backgroundRepeat; } set { _backgroundRepeat = value; } }
        #endregion
    }
}
