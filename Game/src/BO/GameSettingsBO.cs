/*
 * Holds the game's settings in memory and saves them to a Settings.xml file in the start-up
 * directory given to the constructor. Load reads three sections, Core, User and Mod, into private
 * fields. Save writes every saved field back in the same layout, so a Load after a Save restores
 * the same values, and the element names used by the two methods must stay in step. Between those
 * calls the rest of the game reads and changes values through the properties, or fetches some user
 * options as text by key through GetVariableByName. ScreenSize is held only in memory and is
 * neither read nor written.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Xml;
using MTV3D65;

namespace Game.BO
{
    /// <summary>
    /// Marked serializable so an instance, including its start-up path, can also go through .NET
    /// serialization, apart from the XML file.
    /// </summary>
    [Serializable]
    public class GameSettingsBO
    {
        #region Class variables

        /// <summary>
        /// Directory holding Settings.xml; Load and Save append a backslash and the file name to
        /// it.
        /// </summary>
        private string _startUpPath;
        private TV_2DVECTOR _screenSize;
        private string _angleSystem;
        private string _watermarkPosition;
        private string _renderMode;
        /// <summary>
        /// After Load this is at least 1250, but the property setter can store any value, and Save
        /// writes whatever is held.
        /// </summary>
        private int _lodSwitchDistance;
        private bool _windowedMode;
        private int _antialiasing;
        private int _gameSpeed;
        private int _scrollSpeed;
        private int _volume;
        private bool _playMusic;
        private bool _playSoundEffects;
        private bool _ambientAnimations;
        private bool _computerOverlay;
        private bool _unitShadows;
        private bool _structureShadows;
        private bool _playIntroAviAtStartup;
        private bool _showCompletedObjectives;
        private string _startUpModFile;

        #endregion

        #region Constructors

        /// <summary>
        /// Only records the path; every other field keeps its default (zero, false or null) until
        /// Load succeeds or a property is set.
        /// </summary>
        public GameSettingsBO(string startUpPath)
        {
            _startUpPath = startUpPath;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns a user option as text for a lowercase key, matched exactly and case-sensitively;
        /// booleans come back as "True" or "False" and integers in decimal. Core and Mod values,
        /// antialiasing and windowed mode have no key, and the intro option answers only to
        /// "playintroaviatstarup" as written here.
        /// </summary>
        public string GetVariableByName(string name)
        {
            switch(name)
            {
                case "gamespeed":
                    return _gameSpeed.ToString();
                case "scrollspeed":
                    return _scrollSpeed.ToString();
                case "volume":
                    return _volume.ToString();
                case "playmusic":
                    return _playMusic.ToString();
                case "playsoundeffects":
                    return _playSoundEffects.ToString();
                case "ambientanimations":
                    return _ambientAnimations.ToString();
                case "computeroverlay":
                    return _computerOverlay.ToString();
                case "unitshadows":
                    return _unitShadows.ToString();
                case "structureshadows":
                    return _structureShadows.ToString();
                case "playintroaviatstarup":
                    return _playIntroAviAtStartup.ToString();
                case "showcompletedobjectives":
                    return _showCompletedObjectives.ToString();
                // Any other key, including one in different case, yields this sentinel text rather
                // than an exception, so callers must compare against it.
                default:
                    return "not found";

            }
        }

        /// <summary>
        /// Returns true only if the whole file was read; a missing file, malformed XML, a missing
        /// element or an unparsable value lands in the catch and returns false. Fields assigned
        /// before the failing step keep their new values, so a failed Load can leave a mix of old
        /// and new settings.
        /// </summary>
        public bool Load()
        {
            XmlDocument xmlDoc;
            // Stays 0, so each lookup takes the first matching element.
            int i = 0;

            try
            {
                xmlDoc = new XmlDocument();
                // Throws when the file is absent, which the catch turns into false.
                xmlDoc.Load(_startUpPath + "\\Settings.xml");

                string xmlPath = "/Settings/Core";

                // With no Core element the loop body never runs and the Core fields keep their
                // previous values; the same holds for the User and Mod sections below.
                XmlNodeList nodeList = xmlDoc.DocumentElement.SelectNodes(xmlPath);

                foreach (XmlNode node in nodeList)
                {
                    // The inner path starts with a slash, so it is evaluated from the document
                    // root rather than from node; with several Core sections each pass reads the
                    // first one's values again. A missing element makes Item return null, and the
                    // InnerText access then throws.
                    _angleSystem = node.SelectNodes(xmlPath + "/AngleSystem").Item(i).InnerText;
                    _watermarkPosition = node.SelectNodes(xmlPath + "/WatermarkPosition").Item(i).InnerText;
                    _renderMode = node.SelectNodes(xmlPath + "/RenderMode").Item(i).InnerText;
                    _lodSwitchDistance = int.Parse(node.SelectNodes(xmlPath + "/LODSwitchDistace").Item(i).InnerText);
                    // Values below 1250 are raised to it; for example, a stored 800 loads as 1250,
                    // while 2000 stays 2000.
                    if (_lodSwitchDistance < 1250) _lodSwitchDistance = 1250;
                }

                xmlPath = "/Settings/User";
                nodeList = xmlDoc.DocumentElement.SelectNodes(xmlPath);

                foreach (XmlNode node in nodeList)
                {
                    // bool.Parse accepts "True" or "False" in any casing, which matches what Save
                    // writes; other text such as "1" or "yes" throws and makes Load return false.
                    _windowedMode = bool.Parse(node.SelectNodes(xmlPath + "/WindowedMode").Item(i).InnerText);
                    _antialiasing = int.Parse(node.SelectNodes(xmlPath + "/Antialiasing").Item(i).InnerText);
                    _gameSpeed = int.Parse(node.SelectNodes(xmlPath + "/GameSpeed").Item(i).InnerText);
                    _scrollSpeed = int.Parse(node.SelectNodes(xmlPath + "/ScrollSpeed").Item(i).InnerText);
                    _volume = int.Parse(node.SelectNodes(xmlPath + "/Volume").Item(i).InnerText);
                    _playMusic = bool.Parse(node.SelectNodes(xmlPath + "/PlayMusic").Item(i).InnerText);
                    _playSoundEffects = bool.Parse(node.SelectNodes(xmlPath + "/PlaySoundEffects").Item(i).InnerText);
                    _ambientAnimations = bool.Parse(node.SelectNodes(xmlPath + "/AmbientAnimations").Item(i).InnerText);
                    _computerOverlay = bool.Parse(node.SelectNodes(xmlPath + "/ComputerOverlay").Item(i).InnerText);
                    _unitShadows = bool.Parse(node.SelectNodes(xmlPath + "/UnitShadows").Item(i).InnerText);
                    _structureShadows = bool.Parse(node.SelectNodes(xmlPath + "/StructureShadows").Item(i).InnerText);
                    _playIntroAviAtStartup = bool.Parse(node.SelectNodes(xmlPath + "/PlayIntroAviAtStarup").Item(i).InnerText);
                    _showCompletedObjectives = bool.Parse(node.SelectNodes(xmlPath + "/ShowCompletedObjectives").Item(i).InnerText);
                }

                // Read last, so a failure in Core or User means the mod file name is never
                // updated.
                xmlPath = "/Settings/Mod";
                nodeList = xmlDoc.DocumentElement.SelectNodes(xmlPath);

                foreach (XmlNode node in nodeList)
                {
                    _startUpModFile = node.SelectNodes(xmlPath + "/StartUpModFile").Item(i).InnerText;
                }

                return true;
            }
            catch (Exception)
            {
                // The exception details are discarded; callers only learn that loading failed.
                return false;
            }

        }

        /// <summary>
        /// Rebuilds Settings.xml from scratch with hand-written lines and overwrites any existing
        /// file; errors are not caught, so a path that cannot be written throws to the caller.
        /// </summary>
        public void Save()
        {
            // StreamWriter writes UTF-8 by default, which agrees with the declaration on the next
            // line.
            TextWriter tw = new StreamWriter(_startUpPath + "\\Settings.xml");

            tw.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>");
            tw.WriteLine("<!--This a xml based settings file for the 3D remake of the game Outpost 2.");
            tw.WriteLine("Please use the game itself to manipulate this file, any wrong values or incorrect");
            tw.WriteLine("syntax can stop the game from running correct.-->");
            tw.WriteLine("<Settings>");
            tw.WriteLine("\t<Core>");
            // String values are escaped, so characters such as < or & read back unchanged.
            tw.WriteLine("\t\t<AngleSystem>" + System.Security.SecurityElement.Escape(_angleSystem) + "</AngleSystem>");
            tw.WriteLine("\t\t<WatermarkPosition>" + System.Security.SecurityElement.Escape(_watermarkPosition) + "</WatermarkPosition>");
            tw.WriteLine("\t\t<!-- Solid or Line-->");
            tw.WriteLine("\t\t<RenderMode>" + System.Security.SecurityElement.Escape(_renderMode) + "</RenderMode>");
            tw.WriteLine("\t\t<!-- minimum 1250 -->");
            // Written as held; the 1250 minimum is applied again on the next Load, not here.
            tw.WriteLine("\t\t<LODSwitchDistace>" + _lodSwitchDistance + "</LODSwitchDistace>");
            tw.WriteLine("\t</Core>");
            tw.WriteLine("\t<User>");
            // Concatenating a bool gives "True" or "False", the form bool.Parse in Load reads
            // back.
            tw.WriteLine("\t\t<WindowedMode>" + _windowedMode + "</WindowedMode>");
            tw.WriteLine("\t\t<Antialiasing>" + _antialiasing + "</Antialiasing>");
            tw.WriteLine("\t\t<GameSpeed>" + _gameSpeed + "</GameSpeed>");
            tw.WriteLine("\t\t<ScrollSpeed>" + _scrollSpeed + "</ScrollSpeed>");
            tw.WriteLine("\t\t<Volume>" + _volume + "</Volume>");
            tw.WriteLine("\t\t<PlayMusic>" + _playMusic + "</PlayMusic>");
            tw.WriteLine("\t\t<PlaySoundEffects>" + _playSoundEffects + "</PlaySoundEffects>");
            tw.WriteLine("\t\t<AmbientAnimations>" + _ambientAnimations + "</AmbientAnimations>");
            tw.WriteLine("\t\t<ComputerOverlay>" + _computerOverlay + "</ComputerOverlay>");
            tw.WriteLine("\t\t<UnitShadows>" + _unitShadows + "</UnitShadows>");
            tw.WriteLine("\t\t<StructureShadows>" + _structureShadows + "</StructureShadows>");
            // This element name must match the one Load selects, or the next Load fails on a null
            // lookup.
            tw.WriteLine("\t\t<PlayIntroAviAtStarup>" + _playIntroAviAtStartup + "</PlayIntroAviAtStarup>");
            tw.WriteLine("\t\t<ShowCompletedObjectives>" + _showCompletedObjectives + "</ShowCompletedObjectives>");
            tw.WriteLine("\t</User>");
            tw.WriteLine("\t<Mod>");
            tw.WriteLine("\t\t<StartUpModFile>" + System.Security.SecurityElement.Escape(_startUpModFile) + "</StartUpModFile>");
            tw.WriteLine("\t</Mod>");
            tw.WriteLine("</Settings>");
            // Closing flushes buffered text to disk; without it the file could be left empty or
            // cut short.
            tw.Close();
        }

        #endregion

        #region Class properties

        public int Volume
        {
            get
            {
                return _volume;
            }
            set
            {
                _volume = value;
            }
        }

        /// <summary>
        /// No clamping here; only Load enforces the 1250 minimum.
        /// </summary>
        public int LODSwitchDistance
        {
            get
            {
                return _lodSwitchDistance;
            }
            set
            {
                _lodSwitchDistance = value;
            }
        }

        public int ScrollSpeed
        {
            get
            {
                return _scrollSpeed;
            }
            set
            {
                _scrollSpeed = value;
            }
        }

        public int GameSpeed
        {
            get
            {
                return _gameSpeed;
            }
            set
            {
                _gameSpeed = value;
            }
        }

        public string StartUpModFile
        {
            get
            {
                return _startUpModFile;
            }
            set
            {
                _startUpModFile = value;
            }
        }

        public string WatermarkPosition
        {
            get
            {
                return _watermarkPosition;
            }
            set
            {
                _watermarkPosition = value;
            }
        }

        public string RenderMode
        {
            get
            {
                return _renderMode;
            }
            set
            {
                _renderMode = value;
            }
        }

        public string AngleSystem
        {
            get
            {
                return _angleSystem;
            }
            set
            {
                _angleSystem = value;
            }
        }

        public bool WindowedMode
        {
            get
            {
                return _windowedMode;
            }
            set
            {
                _windowedMode = value;
            }
        }

        public int Antialiasing
        {
            get
            {
                return _antialiasing;
            }
            set
            {
                _antialiasing = value;
            }
        }

        /// <summary>
        /// Not stored in Settings.xml, so the caller must set it after each construction.
        /// </summary>
        public TV_2DVECTOR ScreenSize
        {
            get
            {
                return _screenSize;
            }
            set
            {
                _screenSize = value;
            }
        }

        public bool PlayMusic
        {
            get
            {
                return _playMusic;
            }
            set
            {
                _playMusic = value;
            }
        }

        public bool PlaySoundEffects
        {
            get
            {
                return _playSoundEffects;
            }
            set
            {
                _playSoundEffects = value;
            }
        }

        public bool AmbientAnimations
        {
            get
            {
                return _ambientAnimations;
            }
            set
            {
                _ambientAnimations = value;
            }
        }

        public bool ComputerOverlay
        {
            get
            {
                return _computerOverlay;
            }
            set
            {
                _computerOverlay = value;
            }
        }

        public bool UnitShadows
        {
            get
            {
                return _unitShadows;
            }
            set
            {
                _unitShadows = value;
            }
        }

        public bool StructureShadows
        {
            get
            {
                return _structureShadows;
            }
            set
            {
                _structureShadows = value;
            }
        }

        public bool PlayIntroAviAtStartup
        {
            get
            {
                return _playIntroAviAtStartup;
            }
            set
            {
                _playIntroAviAtStartup = value;
            }
        }

        public bool ShowCompletedObjectives
        {
            get
            {
                return _showCompletedObjectives;
            }
            set
            {
                _showCompletedObjectives = value;
            }
        }

        #endregion
    }
}
