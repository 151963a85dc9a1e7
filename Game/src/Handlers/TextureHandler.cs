/*
 * Loads textures through one texture factory. The constructor reads every file in the interface
 * folder plus the fixed sky sphere, planet and moon images. LoadLandscapeTextures adds the ground
 * texture named by the map. The interface and sky sphere lists each start with the one collection
 * built here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.BO;
using MTV3D65;

namespace Game.Handlers
{
    /// <summary>
    /// Loads the textures: every interface image, named by its file name without extension, the
    /// sky sphere and the menu scenery at once, the landscape's when a map is loaded.
    /// </summary>
    [Serializable]
    public class TextureHandler
    {
        private string _gamePath;
        private TVTextureFactory _texFactory = new TVTextureFactory();
        private TextureCollection_Scenery _textureCollectionScenery = new TextureCollection_Scenery();
        private TextureCollection_Landscape _textureCollectionLandscape = new TextureCollection_Landscape();

        public List<TextureCollection_Interface> LstTextureCollectionInterface = new List<TextureCollection_Interface>();
        public List<TextureCollection_Skysphere> LstTextureCollectionSkysphere = new List<TextureCollection_Skysphere>();

        public TextureHandler(string gamePath)
        {
            _gamePath = gamePath;

            TextureCollection_Interface interfaceTextures = new TextureCollection_Interface("Interface");
            // Every file in the folder is loaded, whatever its type. A missing folder makes
            // Directory.GetFiles throw, so the handler is never created.
            foreach (string file in Directory.GetFiles(gamePath + "\\Textures\\Interface"))
            {
                // Backslashes become slashes before the extension is stripped, so a file such as
                // Textures\Interface\button.png gets the name button even where backslash is not a
                // path separator.
                string name = Path.GetFileNameWithoutExtension(file.Replace('\\', '/'));
                // The texture is registered under the same name the TextureBO stores. Two files
                // that differ only in extension therefore produce the same name twice.
                interfaceTextures.LstInterfaceTextures.Add(new TextureBO(name, _texFactory.LoadTexture(file, name)));
            }
            LstTextureCollectionInterface.Add(interfaceTextures);

            TextureCollection_Skysphere skysphere = new TextureCollection_Skysphere();
            skysphere.Skysphere = _texFactory.LoadTexture(gamePath + "\\Textures\\Skysphere\\Skysphere.png", "Skysphere");
            LstTextureCollectionSkysphere.Add(skysphere);

            _textureCollectionScenery.Planet = _texFactory.LoadTexture(gamePath + "\\Textures\\Scenery\\Planet.png", "Planet");
            _textureCollectionScenery.Moon = _texFactory.LoadTexture(gamePath + "\\Textures\\Scenery\\Moon.png", "Moon");
        }

        public void LoadLandscapeTextures(string gamePath, MapBO map)
        {
            // The file name comes from the map as written, and the texture is registered as Ground
            // each time. Loading a second map loads another texture under that name and replaces
            // the collection's reference.
            _textureCollectionLandscape.Ground = _texFactory.LoadTexture(gamePath + "\\Textures\\Landscape\\" + map.GroundTexture, "Ground");
        }

        public TVTextureFactory TexFactory { get { return _texFactory; } }
        public TextureCollection_Scenery TextureCollectionScenery { get { return _textureCollectionScenery; } }
        public TextureCollection_Landscape TextureCollectionLandscape { get { return _textureCollectionLandscape; } }
    }
}
