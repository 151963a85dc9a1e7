using System;
using System.Collections.Generic;

namespace Game.BO
{
    /// <summary>
    /// The missions of one colony, read from the mod file.
    /// </summary>
    [Serializable]
    public class CampaignBO
    {
        private int _colony;
        private string _name;

        public List<MissionBO> LstMissions = new List<MissionBO>();

        /// <summary>
        /// The mission with that number, or null.
        /// </summary>
        public MissionBO GetMissionByNr(int nr)
        {
            for (int i = 0; i < LstMissions.Count; i++)
            {
                if (LstMissions[i].Nr == nr)
                {
                    return LstMissions[i];
                }
            }
            return null;
        }

        public int Colony { get { return _colony; } set { _colony = value; } }
        public string Name { get { return _name; } set { _name = value; } }
    }
}
