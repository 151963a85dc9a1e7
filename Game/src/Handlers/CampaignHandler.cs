/*
 * Reads the campaigns from a mod file into LstCampaigns and looks one up by colony. Load walks
 * each campaign element, builds its missions in document order with their briefing text, image and
 * objectives, then appends the campaign. Calling Load again appends further copies, because the
 * list is never cleared.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Game.BO;
using Game.General;

namespace Game.Handlers
{
    /// <summary>
    /// Each colony's campaign and its missions, read from the mod file.
    /// </summary>
    [Serializable]
    public class CampaignHandler
    {
        public List<CampaignBO> LstCampaigns = new List<CampaignBO>();

        public void Load(string gamePath, string modFile)
        {
            // The XPath is absolute, so it matches campaigns under a root op3Dmodfile element
            // whatever node it runs on. A file with a different root yields no campaigns.
            foreach (XmlNode nodeCampaign in Helper.LoadModFile(gamePath, modFile).DocumentElement.SelectNodes("/op3Dmodfile/campaigns/campaign"))
            {
                CampaignBO campaign = new CampaignBO();
                // Every attribute read here is required. A missing one makes Attributes[...] null
                // and the .Value access throw, and a non-integer colony or nr makes int.Parse
                // throw. Either way the load stops partway, with the campaigns already added kept.
                campaign.Colony = int.Parse(nodeCampaign.Attributes["colony"].Value);
                campaign.Name = nodeCampaign.Attributes["name"].Value;
                foreach (XmlNode nodeMission in nodeCampaign.SelectNodes("mission"))
                {
                    MissionBO mission = new MissionBO();
                    mission.Nr = int.Parse(nodeMission.Attributes["nr"].Value);
                    mission.MissionName = nodeMission.Attributes["name"].Value;
                    mission.FileName = nodeMission.Attributes["filename"].Value;
                    mission.BriefingDescription = nodeMission.Attributes["briefingdescription"].Value;
                    mission.BriefingImage = nodeMission.Attributes["briefingimage"].Value;
                    mission.LoadObjectives(nodeMission.SelectNodes("objective"));
                    campaign.LstMissions.Add(mission);
                }
                LstCampaigns.Add(campaign);
            }
        }

        /// <summary>
        /// The campaign of that colony, or null.
        /// </summary>
        public CampaignBO GetCampaignByColony(int colonyID)
        {
            // A linear scan that returns the first match, so if two campaigns share a colony the
            // later one is never found.
            for (int i = 0; i < LstCampaigns.Count; i++)
            {
                if (LstCampaigns[i].Colony == colonyID)
                {
                    return LstCampaigns[i];
                }
            }
            return null;
        }
    }
}
