/*
 * Creates and configures TV3D materials through one TVMaterialFactory and stores the results in a
 * scenery collection and a landscape collection. The constructor builds the factory and both
 * collections, then loads the scenery (planet) material straight away. The landscape material
 * exists only after LoadLandscapeMaterials is called with a map, because its colours come from
 * that map's MaterialParameters. The factory is read-only, but both collections can be replaced
 * through their setters.
 */
using System;
using Game.BO;
using MTV3D65;

namespace Game.Handlers
{
	[Serializable]
	public class MaterialHandler
	{
		#region Instantiation

		public MaterialHandler(string gamePath)
		{
			_gamePath = gamePath;
			_materialFactory = new TVMaterialFactory();
			_materialCollectionScenery = new MaterialCollection_Scenery();
			_materialCollectionLandscape = new MaterialCollection_Landscape();

			// Must come last, because loading uses _gamePath, the factory and the scenery
			// collection assigned just above.
			LoadAllMaterials();
		}

		#endregion

		private string _gamePath;
		private TVMaterialFactory _materialFactory;
		private MaterialCollection_Scenery _materialCollectionScenery;
		private MaterialCollection_Landscape _materialCollectionLandscape;

		#region MethodsFunctions

		public void LoadAllMaterials()
		{
			// Loads only the scenery set; the landscape set needs a map and is loaded separately.
			LoadSceneryMaterials(_gamePath);
		}

		/// <summary>
		/// Builds the planet material from fixed values: ambient 0.1, diffuse and specular 0.8,
		/// specular power 20, and black emissive. Diffuse alpha is 0.8, while the other colours use
		/// alpha 1. Each call creates a new material and overwrites the stored one.
		/// </summary>
		public void LoadSceneryMaterials(string path)
		{
			_materialCollectionScenery.PlanetMaterial = _materialFactory.CreateMaterial("PlanetMat");
			_materialFactory.SetAmbient(_materialCollectionScenery.PlanetMaterial, 0.1f, 0.1f, 0.1f, 1);
			_materialFactory.SetDiffuse(_materialCollectionScenery.PlanetMaterial, 0.8f, 0.8f, 0.8f, 0.8f);
			_materialFactory.SetSpecular(_materialCollectionScenery.PlanetMaterial, 0.8f, 0.8f, 0.8f, 1);
			_materialFactory.SetPower(_materialCollectionScenery.PlanetMaterial, 20);
			_materialFactory.SetEmissive(_materialCollectionScenery.PlanetMaterial, 0, 0, 0, 1);
		}

		/// <summary>
		/// Takes the r, g and b of each colour from map.MaterialParameters and sets alpha to 1, so
		/// any alpha in the map has no effect. The map and its MaterialParameters must be non-null.
		/// Calling this again creates another material and replaces the stored one.
		/// </summary>
		public void LoadLandscapeMaterials(string path, MapBO map)
		{
			_materialCollectionLandscape.LandscapeMaterial = _materialFactory.CreateMaterial("LandscapeMat");
			_materialFactory.SetAmbient(_materialCollectionLandscape.LandscapeMaterial, map.MaterialParameters.AmbientColor.r, map.MaterialParameters.AmbientColor.g, map.MaterialParameters.AmbientColor.b, 1);
			_materialFactory.SetDiffuse(_materialCollectionLandscape.LandscapeMaterial, map.MaterialParameters.DiffuseColor.r, map.MaterialParameters.DiffuseColor.g, map.MaterialParameters.DiffuseColor.b, 1);
			_materialFactory.SetSpecular(_materialCollectionLandscape.LandscapeMaterial, map.MaterialParameters.SpecularColor.r, map.MaterialParameters.SpecularColor.g, map.MaterialParameters.SpecularColor.b, 1);
			_materialFactory.SetPower(_materialCollectionLandscape.LandscapeMaterial, map.MaterialParameters.Power);
			_materialFactory.SetEmissive(_materialCollectionLandscape.LandscapeMaterial, map.MaterialParameters.EmissiveColor.r, map.MaterialParameters.EmissiveColor.g, map.MaterialParameters.EmissiveColor.b, 1);
		}

		#endregion

		#region AccessorsMutators

		/// <summary>
		/// Has no setter, so the factory that made the stored materials stays in place for the
		/// handler's lifetime.
		/// </summary>
		public TVMaterialFactory MaterialFactory
		{
			get { return _materialFactory; }
		}

		public MaterialCollection_Scenery MaterialCollectionScenery
		{
			get { return _materialCollectionScenery; }
			set { _materialCollectionScenery = value; }
		}

		public MaterialCollection_Landscape MaterialCollectionLandscape
		{
			get { return _materialCollectionLandscape; }
			set { _materialCollectionLandscape = value; }
		}

		#endregion
	}
}
