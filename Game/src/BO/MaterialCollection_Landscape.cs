/*
 * Stores one integer landscape material value behind a plain get/set property with no checks, and
 * carries the Serializable attribute so the standard .NET serializers accept instances of it.
 */
using System;


namespace Game.BO
{
    /// <summary>
    /// material types for landscape
    /// </summary>
    [Serializable]
    public class MaterialCollection_Landscape
    {
        #region private variables
        private int _landscapeMaterial;
        #endregion

        #region methods
        #endregion

        #region properties

        /// <summary>
        /// landscape
        /// </summary>
        public int LandscapeMaterial
        {
            get { return _landscapeMaterial; }
            set { _landscapeMaterial = value; }
        }
        #endregion

        #region fields
        #endregion

        #region constructor
        #endregion
    }
}
