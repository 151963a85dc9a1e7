/*
 * Parses one map XML file into a new MapBO: the landscape's size, altitude and texture, the start
 * cell, fog, material, light, blocked cells, and the starting structures and units. A missing
 * landscape element or required attribute throws. Because _currentMap is replaced only at the end,
 * a failed load leaves the previous map and IsMapLoaded unchanged.
 */
using System;
using System.Xml;
using Game.BO;
using Game.General;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// Reads a map file (root &lt;op3Dmap&gt;) into a MapBO.
    /// </summary>
    [Serializable]
    public class MapHandler
    {
        private MapBO _currentMap;
        private bool _isMapLoaded;

        public void LoadMap(string file)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that the file
            // references.
            doc.XmlResolver = null;
            doc.Load(file);
            XmlNode root = doc.DocumentElement;

            MapBO map = new MapBO();
            map.Name = root.Attributes["name"].Value;

            XmlNode landscape = root.SelectSingleNode("landscape");
            map.LandscapeWidth = int.Parse(landscape.Attributes["width"].Value);
            map.LandscapeHeight = int.Parse(landscape.Attributes["height"].Value);
            map.Altitude = Helper.ReadFloat(landscape, "altitude");
            map.GroundTexture = landscape.Attributes["texture"].Value;

            // ReadCell turns an element into a grid cell. The same helper reads the blocked cells
            // and the object positions below.
            map.StartUpPosition = Helper.ReadCell(root.SelectSingleNode("startup"));

            XmlNode fog = root.SelectSingleNode("fog");
            map.FogParameters.Color = Helper.ReadColor(fog);
            map.FogParameters.Start = Helper.ReadFloat(fog, "start");
            map.FogParameters.End = Helper.ReadFloat(fog, "end");

            XmlNode material = root.SelectSingleNode("material");
            map.MaterialParameters.AmbientColor = Helper.ReadColor(material.SelectSingleNode("ambient"));
            map.MaterialParameters.DiffuseColor = Helper.ReadColor(material.SelectSingleNode("diffuse"));
            map.MaterialParameters.SpecularColor = Helper.ReadColor(material.SelectSingleNode("specular"));
            map.MaterialParameters.EmissiveColor = Helper.ReadColor(material.SelectSingleNode("emissive"));
            map.MaterialParameters.Power = Helper.ReadFloat(material, "power");

            XmlNode light = root.SelectSingleNode("light");
            map.LightDirection = new TV_3DVECTOR(Helper.ReadFloat(light, "x"), Helper.ReadFloat(light, "y"), Helper.ReadFloat(light, "z"));
            map.LightColor = Helper.ReadColor(light);

            // These three sections are optional. A map without blocked, structures or units
            // elements adds nothing to those lists, and entries keep their file order.
            foreach (XmlNode cell in root.SelectNodes("blocked/cell"))
                map.LstBlockedCells.Add(Helper.ReadCell(cell));
            foreach (XmlNode node in root.SelectNodes("structures/structure"))
                map.LstStartStructures.Add(ReadMapObject(node));
            foreach (XmlNode node in root.SelectNodes("units/unit"))
                map.LstStartUnits.Add(ReadMapObject(node));

            // The map is published only after every section has parsed, so GetCurrentMap never
            // returns a half-filled map.
            _currentMap = map;
            _isMapLoaded = true;
        }

        /// <summary>
        /// StructureHandler and UnitHandler look Template up in their template dictionaries, so an
        /// unknown name throws only when the start objects are loaded.
        /// </summary>
        private static MapObjectBO ReadMapObject(XmlNode node)
        {
            MapObjectBO mapObject = new MapObjectBO();
            mapObject.Template = node.Attributes["template"].Value;
            mapObject.Position = Helper.ReadCell(node);
            return mapObject;
        }

        public MapBO GetCurrentMap()
        {
            return _currentMap;
        }

        public bool IsMapLoaded { get { return _isMapLoaded; } }
    }
}
