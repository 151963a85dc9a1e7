using System;
using System.Collections.Generic;
using System.Xml;
using MTV3D65;

namespace Game.General
{
    /// <summary>
    /// Conversions between world positions and map cells, shared by the map, the AI, units and
    /// structures. Cell (x, y) covers world x from x * GridSize and world z from y * GridSize.
    /// </summary>
    public static class Helper
    {
        public static TV_3DVECTOR ConvertGridPositionToPosition(TV_2DVECTOR gridPosition, bool centered)
        {
            float offset = centered ? 0.5f : 0.0f;
            return new TV_3DVECTOR((gridPosition.x + offset) * Common.GridSize(), 0, (gridPosition.y + offset) * Common.GridSize());
        }

        /// <summary>
        /// Snaps a position to the cell it lies in: in cell units when toGrid, else in world units;
        /// at the cell's centre when centered, else at its corner. y is kept.
        /// </summary>
        public static TV_3DVECTOR NormalizePosition(TV_3DVECTOR position, bool toGrid, bool centered)
        {
            float offset = centered ? 0.5f : 0.0f;
            float scale = toGrid ? 1.0f : Common.GridSize();
            return new TV_3DVECTOR(((float)Math.Floor(position.x / Common.GridSize()) + offset) * scale,
                                   position.y,
                                   ((float)Math.Floor(position.z / Common.GridSize()) + offset) * scale);
        }

        public static TV_3DVECTOR GetCenterPosition(List<TV_3DVECTOR> positions)
        {
            TV_3DVECTOR sum = new TV_3DVECTOR();
            for (int i = 0; i < positions.Count; i++)
                sum += positions[i];
            return sum / positions.Count;
        }

        /// <summary>
        /// The mod file; a null resolver stops external DTDs and entities from being fetched.
        /// </summary>
        public static XmlDocument LoadModFile(string gamePath, string modFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(gamePath + "\\Mods\\" + modFile);
            return doc;
        }

        /// <summary>
        /// The mod file's templates under the given path (such as "units/unit"), by their name.
        /// </summary>
        public static Dictionary<string, XmlNode> LoadTemplates(string gamePath, string modFile, string path)
        {
            Dictionary<string, XmlNode> templates = new Dictionary<string, XmlNode>();
            foreach (XmlNode node in LoadModFile(gamePath, modFile).DocumentElement.SelectNodes("/op3Dmodfile/" + path))
                templates[node.Attributes["name"].Value] = node;
            return templates;
        }

        /// <summary>
        /// A mesh named name for a template's model, with the given material, tagged with its
        /// 1-based index in its handler's list.
        /// </summary>
        public static TVMesh CreateModel(TVScene scene, string gamePath, string name, XmlNode template, int material, int tag)
        {
            TVMesh model = scene.CreateMeshBuilder(name);
            model.LoadTVM(gamePath + "\\Models\\" + template.Attributes["model"].Value, false);
            model.SetMaterial(material);
            model.SetTag(tag.ToString());
            return model;
        }

        public static float ReadFloat(XmlNode node, string attribute)
        {
            return float.Parse(node.Attributes[attribute].Value);
        }

        /// <summary>
        /// A colour from the r, g and b attributes of a node, with a of 1 when it is left out.
        /// </summary>
        public static TV_COLOR ReadColor(XmlNode node)
        {
            float a = node.Attributes["a"] != null ? ReadFloat(node, "a") : 1.0f;
            return new TV_COLOR(ReadFloat(node, "r"), ReadFloat(node, "g"), ReadFloat(node, "b"), a);
        }

        public static TV_2DVECTOR ReadCell(XmlNode node)
        {
            return new TV_2DVECTOR(ReadFloat(node, "x"), ReadFloat(node, "y"));
        }
    }
}
