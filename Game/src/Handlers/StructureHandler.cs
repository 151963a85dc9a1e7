using System;
using System.Collections.Generic;
using System.Xml;
using Game.BO;
using Game.General;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// The structures on the map. A structure's mesh is named "Structure:" + its template; it
    /// covers width by depth cells from its cell, and those cells are inaccessible.
    /// </summary>
    [Serializable]
    public class StructureHandler
    {
        private Dictionary<string, XmlNode> _templates = new Dictionary<string, XmlNode>();

        public List<StructureBO> StructureList = new List<StructureBO>();

        /// <summary>
        /// Reads the mod file's structure templates: name, model, and width and depth in cells.
        /// </summary>
        public void LoadTemplates(string gamePath, string modFile, Core core, MaterialHandler materialHandler)
        {
            _templates = Helper.LoadTemplates(gamePath, modFile, "structures/structure");
        }

        public void LoadStartStructures(string gamePath, MapBO map, Core core, MaterialHandler materialHandler, AIHandler aiHandler, GameSettingsBO gameSettings)
        {
            for (int i = 0; i < map.LstStartStructures.Count; i++)
            {
                XmlNode template = _templates[map.LstStartStructures[i].Template];
                int width = int.Parse(template.Attributes["width"].Value);
                int depth = int.Parse(template.Attributes["depth"].Value);
                TV_2DVECTOR cell = map.LstStartStructures[i].Position;

                StructureBO structure = new StructureBO();
                structure.Model = Helper.CreateModel(core.Scene, gamePath, "Structure:" + map.LstStartStructures[i].Template, template,
                    materialHandler.MaterialCollectionLandscape.LandscapeMaterial, StructureList.Count + 1);
                structure.Model.SetScale(width * Common.GridSize(), Common.GridSize(), depth * Common.GridSize());
                TV_3DVECTOR corner = Helper.ConvertGridPositionToPosition(cell, false);
                structure.Model.SetPosition(corner.x + width * Common.GridSize() * 0.5f, map.Altitude, corner.z + depth * Common.GridSize() * 0.5f);

                for (int x = 0; x < width; x++)
                    for (int y = 0; y < depth; y++)
                        aiHandler.MakeInaccessible(new TV_3DVECTOR(cell.x + x, 0, cell.y + y));
                StructureList.Add(structure);
            }
        }

        /// <summary>
        /// Structures do nothing from frame to frame yet.
        /// </summary>
        public void Update()
        {
        }

        public void Render()
        {
            for (int i = 0; i < StructureList.Count; i++)
                StructureList[i].Model.Render();
        }
    }
}
