using System;

namespace Game.BO
{
    /// <summary>
    /// What the player has chosen in the menus. The first colony and its first mission are chosen
    /// until the player picks others.
    /// </summary>
    [Serializable]
    public class GameInfoBO
    {
        private string _selectedMap = "";
        private int _selectedColonyID = 1;
        private int _currentMissionNr = 1;
        private string _difficultyLevel = "";

        /// <summary>
        /// Keys are exact lowercase strings; any other key yields the text "not found".
        /// </summary>
        public string GetVariableByName(string name)
        {
            switch (name)
            {
                case "selectedmap":
                    return _selectedMap;
                case "selectedcolony":
                    return _selectedColonyID.ToString();
                case "currentmissionnr":
                    return _currentMissionNr.ToString();
                case "difficultylevel":
                    return _difficultyLevel;
                default:
                    return "not found";
            }
        }

        public string SelectedMap { get { return _selectedMap; } set { _selectedMap = value; } }
        public int SelectedColonyID { get { return _selectedColonyID; } set { _selectedColonyID = value; } }
        public int CurrentMissionNr { get { return _currentMissionNr; } set { _currentMissionNr = value; } }
        public string DifficultyLevel { get { return _difficultyLevel; } set { _difficultyLevel = value; } }
    }
}
