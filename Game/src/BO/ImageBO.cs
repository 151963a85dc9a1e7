/*
 * An interface component that adds only an image name to the shared layout.
 */
using System;

namespace Game.BO
{
    [Serializable]
    public class ImageBO : InterfaceComponentBO
    {
        private string _imageName;

        public string ImageName { get { return _imageName; } set { _imageName = value; } }
    }
}
